using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the chat for the chat panel (ChatUI): the alliance chat's entries as they arrive, wherever
/// the player is, and the general chat's last messages. A chat panel that appears on the island is
/// filled from them once, and again when the player's alliance changes.
/// </summary>
public class ChatReceiver : MonoBehaviour
{
	// The alliance actions the server announces; it sends their names (case does not matter).
	public enum ChatActions { BoatLost, BuildingFinished, Jackpot, JoinAlliance, LeaveAlliance, KickAlliance, LevelUp, ResearchFinished, MissionComplete, MissionCompleteFirst, Revenge, RevengeFailed, AskRevenge, ItemBrought }

	public static ChatReceiver instance;

	// Alliance chat, oldest first: {"connected", name, date}, {"disconnected", name, date},
	// {"chat", name, message, date} or {"action", action, data, date}; dates are DateTime.ToBinary().
	public List<string[]> actions = new List<string[]>();
	// General chat as last received: {"chat", "name|flagId|colorHex|allianceName", message, date}.
	public List<string[]> actionGeneral = new List<string[]>();
	// Alliance messages and actions received away from the island.
	public int notifSinceNotOnGameScene;

	public string gameLevelName = "Game";

	private ChatUI chatFilled;

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start()
	{
		if (instance != this) {
			return;
		}
		Events.instance.ChatReceived += onChatReceived;
		Events.instance.ActionChatReceived += onActionChatReceived;
		Events.instance.UserConnected += onUserConnected;
		Events.instance.UserDisconnected += onUserDisconnected;
		Events.instance.AllianceChangedEvent += onAllianceChanged;
	}

	void OnDestroy()
	{
		if (instance != this || Events.instance == null) {
			return;
		}
		Events.instance.ChatReceived -= onChatReceived;
		Events.instance.ActionChatReceived -= onActionChatReceived;
		Events.instance.UserConnected -= onUserConnected;
		Events.instance.UserDisconnected -= onUserDisconnected;
		Events.instance.AllianceChangedEvent -= onAllianceChanged;
	}

	void Update()
	{
		if (ChatUI.instance != null && ChatUI.instance != chatFilled && Application.loadedLevelName == gameLevelName) {
			fillChat();
		}
	}

	void fillChat()
	{
		chatFilled = ChatUI.instance;
		chatFilled.init(AllianceManager.instance.playerHasAnAlliance());
		chatFilled.processGeneralSavedChat();
	}

	/// <summary>
	/// Another alliance's chat is not this one's: the saved entries go, and the panel starts again.
	/// </summary>
	void onAllianceChanged()
	{
		actions.Clear();
		notifSinceNotOnGameScene = 0;
		if (ChatUI.instance != null && ChatUI.instance == chatFilled) {
			ChatUI.instance.init(AllianceManager.instance.playerHasAnAlliance());
		}
	}

	void onChatReceived(string name, string message, string date)
	{
		actions.Add(new[] { "chat", name, message, date });
		countNotif();
	}

	void onActionChatReceived(string action, string data, string date)
	{
		actions.Add(new[] { "action", action, data, date });
		countNotif();
	}

	void onUserConnected(string name, string date)
	{
		actions.Add(new[] { "connected", name, date });
	}

	void onUserDisconnected(string name, string date)
	{
		actions.Add(new[] { "disconnected", name, date });
	}

	void countNotif()
	{
		if (Application.loadedLevelName != gameLevelName) {
			notifSinceNotOnGameScene++;
		}
	}

	/// <summary>
	/// The general chat's last messages (ServerManager, on the server's answer), shown by the panel.
	/// </summary>
	public void setGeneralChat(List<string[]> messages)
	{
		actionGeneral = messages;
		if (ChatUI.instance != null && ChatUI.instance == chatFilled) {
			ChatUI.instance.processGeneralSavedChat();
		}
	}

	/// <summary>
	/// Announces an action to the alliance. The data goes out after the player's name, as the
	/// server then sends the action to every member.
	/// </summary>
	public void sendAction(ChatActions action, string data)
	{
		ServerManager.instance.sendChatAction(action.ToString(), Player.instance.userData.userDisplayName + "|" + data);
	}

	/// <summary>
	/// Whether this action, with this data (the sender's name first), is among the saved entries.
	/// </summary>
	public bool isActionExisting(ChatActions action, string data)
	{
		return actions.Exists(a => a[0] == "action" && a[1] == action.ToString() && a[2] == data);
	}
}
