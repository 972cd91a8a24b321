using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// The push routine: every checkInterval seconds, while the admin connection is up and pushes are
/// enabled (AdministrationManager.pushEnabled), it reads the pending push messages that the game's
/// server left in the PushMessages table, oldest first, posts each to the push API and deletes the
/// ones that went through; a failed one stays for the next pass. PushUIManager shows its state.
/// </summary>
public class PlayhavenPushAPIPoster : MonoBehaviour
{
	static PlayhavenPushAPIPoster mInst;

	// The push API's address (a setting).
	public string pushApiUrl = "http://localhost/playhaven/push";
	public float checkInterval = 30f;

	bool running;
	float startTime;
	Coroutine routine;

	public static PlayhavenPushAPIPoster instance {
		get {
			return mInst;
		}
	}

	void Awake()
	{
		if (mInst == null) mInst = this;
		DontDestroyOnLoad(this);
	}

	public void startPushRoutine()
	{
		if (running)
		{
			return;
		}
		running = true;
		startTime = Time.time;
		routine = StartCoroutine(pushRoutine());
		if (PushUIManager.instance != null)
		{
			PushUIManager.instance.setPushMessageServiceStatut("Running", Color.green);
		}
	}

	public void stopPushRoutine()
	{
		running = false;
		StopCoroutine(routine);
		if (PushUIManager.instance != null)
		{
			PushUIManager.instance.setPushMessageServiceStatut("Stopped", Color.red);
			PushUIManager.instance.setPushMessageServiceTime(Time.time - startTime, Color.red);
		}
	}

	// Shows how long the routine has been running.
	void Update()
	{
		if (running && PushUIManager.instance != null)
		{
			PushUIManager.instance.setPushMessageServiceTime(Time.time - startTime, Color.green);
		}
	}

	IEnumerator pushRoutine()
	{
		while (true)
		{
			AdministrationManager admin = AdministrationManager.instance;
			if (admin.connected && admin.pioclient != null && admin.pushEnabled)
			{
				DatabaseObject[] pending = null;
				bool done = false;
				admin.pioclient.BigDB.LoadRange("PushMessages", "byDate", null, null, null, 1000, delegate(DatabaseObject[] results) {
					pending = results;
					done = true;
				}, delegate(PlayerIOError error) {
					Debug.LogError("Push messages not loaded : " + error.Message);
					done = true;
				});
				while (!done) yield return null;

				if (pending != null)
				{
					List<string> sent = new List<string>();
					PushMessages last = null;
					foreach (DatabaseObject dbo in pending)
					{
						PushMessages push = new PushMessages(dbo);
						bool ok = false;
						yield return StartCoroutine(send(push, result => ok = result));
						if (ok)
						{
							sent.Add(push.pushKey);
							last = push;
						}
					}
					if (sent.Count > 0)
					{
						admin.pioclient.BigDB.DeleteKeys("PushMessages", sent.ToArray(), null);
					}
					setConsole(sent.Count + "/" + pending.Length + " push sent" + (last != null ? ", last : " + last.ToString() : string.Empty));
				}
			}
			else
			{
				setConsole(admin.pushEnabled ? "Waiting for the connection" : "Push disabled");
			}
			yield return new WaitForSeconds(checkInterval);
		}
	}

	IEnumerator send(PushMessages push, System.Action<bool> result)
	{
		Dictionary<string, string> body = new Dictionary<string, string>();
		body["device"] = push.deviceId;
		body["platform"] = push.userOs;
		body["language"] = push.userLanguage;
		body["type"] = push.type.ToString();
		body["data"] = push.data;
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["Content-Type"] = "application/json";
		WWW www = new WWW(pushApiUrl, Encoding.UTF8.GetBytes(JsonSerializer.Serialize(body)), headers);
		yield return www;
		if (www.error != null)
		{
			Debug.LogWarning("Push to " + push.userId + " failed : " + www.error);
		}
		result(www.error == null);
	}

	void setConsole(string text)
	{
		if (PushUIManager.instance != null)
		{
			PushUIManager.instance.setPushMessageConsoleStatut(text);
		}
	}
}
