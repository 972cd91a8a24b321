using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the player's data in step with the server after a change made on the device before the
/// server granted it (a lifeguard added at once): each such change waits for the server's message
/// that confirms it (a ServerMessage id). A refusing message, or no answer in time, means the
/// device is wrong: the game signs in again, which reloads the player's data from the server.
/// </summary>
public class ServerControlManager : MonoBehaviour
{
	public static ServerControlManager instance;

	public class VersionControl
	{
		public string id;
		public float deadline;
		public int confirmMessageId;
		public int[] refusalMessageIds;
	}

	public List<VersionControl> pending = new List<VersionControl>();

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start()
	{
		if (instance == this) {
			Events.instance.ServerMessageReceivedEvent += onServerMessage;
		}
	}

	void OnDestroy()
	{
		if (instance == this && Events.instance != null) {
			Events.instance.ServerMessageReceivedEvent -= onServerMessage;
		}
	}

	/// <summary>
	/// The change id waits timeoutSeconds for the message confirmMessageId; any of refusalMessageIds
	/// refuses it.
	/// </summary>
	public void AddVersionControl(string id, int timeoutSeconds, int confirmMessageId, int[] refusalMessageIds)
	{
		pending.Add(new VersionControl { id = id, deadline = Time.time + timeoutSeconds, confirmMessageId = confirmMessageId, refusalMessageIds = refusalMessageIds });
	}

	void Update()
	{
		VersionControl late = pending.Find(c => Time.time > c.deadline);
		if (late != null) {
			Debug.LogWarning("No answer from the server for " + late.id);
			resync();
		}
	}

	void onServerMessage(int messageId, string text)
	{
		VersionControl confirmed = pending.Find(c => c.confirmMessageId == messageId);
		if (confirmed != null) {
			pending.Remove(confirmed);
			return;
		}
		VersionControl refused = pending.Find(c => System.Array.IndexOf(c.refusalMessageIds, messageId) >= 0);
		if (refused != null) {
			Debug.LogWarning("The server refused " + refused.id + ": " + text);
			resync();
		}
	}

	void resync()
	{
		pending.Clear();
		ServerManager.instance.reconnect();
	}
}
