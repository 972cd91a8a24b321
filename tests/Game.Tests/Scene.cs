using System;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one static world: the tests run one at a time, each from a fresh start.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class Scene : IDisposable
{
	protected Scene() {
		EngineLoop.Reset();
		Debug.errors.Clear();
	}

	public void Dispose() {
		EngineLoop.Reset();
	}

	// An inactive object: its components are filled in as a scene would hold them, then it is
	// activated, which awakes them.
	protected static T Build<T>(string name, out GameObject go) where T : Component {
		go = new GameObject(name);
		go.SetActive(false);
		return go.AddComponent<T>();
	}

	// The game client's backend: a fresh BigDB holding the host's player, and the levels.
	protected static void SeedGame() {
		PlayerIO.SharedBigDB = new BigDB();
		Scenes.RegisterLevels();
		Scenes.SeedPlayer(PlayerIO.SharedBigDB, "player1", "secret");
	}

	// The game client started on that backend as its first scene starts it: signed in, the
	// player's data loaded and the island open.
	protected static void StartGame() {
		SeedGame();
		Scenes.Game();
		EngineLoop.Frames(12);
	}

	// The tip popups as the game's scene holds them: a prefab of each type, with its layout.
	protected static void BuildTips() {
		TipPopupManager tips = TipPopupManager.instance;
		foreach (TipPopupManager.TypeTip type in new[] { TipPopupManager.TypeTip.NOTIFICATION, TipPopupManager.TypeTip.HELP, TipPopupManager.TypeTip.SUCCESS }) {
			TipPopup prefab = Scenes.Panel<TipPopup>("Tip" + type, true);
			prefab.type = type;
			Transform layout = new GameObject("Layout" + type).transform;
			layout.SetParent(tips.transform);
			if (type == TipPopupManager.TypeTip.NOTIFICATION) {
				tips.tipNotifObject = prefab.gameObject;
				tips.layoutNotif = layout;
				tips.animatorNotif = layout.gameObject.AddComponent<Animator>();
			} else if (type == TipPopupManager.TypeTip.HELP) {
				tips.tipHelpObject = prefab.gameObject;
				tips.layoutHelp = layout;
				tips.animatorHelp = layout.gameObject.AddComponent<Animator>();
			} else {
				prefab.gameObject.AddComponent<Animation>();
				prefab.gameObject.AddComponent<SuccessPopupPanelAnim>().sound.Add(EngineLoop.Prefab("success"));
				tips.tipSuccessObject = prefab.gameObject;
				tips.layoutSuccess = layout;
			}
		}
	}

	protected static DateTime Now;

	// The backend's social tables (a player in that alliance, carol in a1, alice his friend in a2)
	// and the game client started on them.
	protected static void Start(BigDB db, string allianceId) {
		Now = DateTime.UtcNow;
		Scenes.RegisterLevels();
		Scenes.SeedPlayer(db, "player1", "secret");
		db.Put("Users", "player1", new DatabaseObject().Set("userDisplayName", "player1").Set("tutoStep", 18).Set("allianceId", allianceId));
		db.Put("Users", "u2", new DatabaseObject().Set("userDisplayName", "carol").Set("allianceId", "a1"));
		db.Put("Users", "f1", new DatabaseObject().Set("userDisplayName", "alice").Set("allianceId", "a2")
			.Set("lastConnection", Now.AddHours(-3)).Set("lastDisconnect", Now.AddHours(-2)));
		db.Put("Alliances", "a1", new DatabaseObject().Set("name", "Sharks").Set("colorHexa", "0000FF").Set("pictoIndex", 1)
			.Set("players", new DatabaseArray().Add("player1").Add("u2")));
		db.Put("Alliances", "a2", new DatabaseObject().Set("name", "Pirates").Set("colorHexa", "FF0000").Set("pictoIndex", 0));
		db.Put("Friendships", "fs1", new DatabaseObject().Set("playerId", "player1").Set("friendId", "f1").Set("friendDisplayName", "alice").Set("friendFacebookId", "fb7"));
		Scenes.Game();
		AllianceManager.instance.availableFlags = new[] { new Sprite { name = "flag0" }, new Sprite { name = "flag1" } };
		EngineLoop.Frames(12);
		GUIManager.instance.uiRoot = new GameObject("UIRoot").transform;
	}

	// Papy's dialog, as GUIManager shows it.
	protected static void Dialogs() {
		GameObject dialog = EngineLoop.Prefab("NPCDialogPopup");
		Fleet.Child(dialog, "Line").AddComponent<Text>();
		GUIManager.instance.uiElements.Add(dialog);
	}

	// A popup's prefab, as GUIManager's list holds it; its sliders have their handles.
	protected static T Prefab<T>(string name) where T : Component {
		T prefab = Scenes.Panel<T>(name, true);
		foreach (Slider slider in prefab.GetComponentsInChildren<Slider>(true)) {
			GameObject handle = new GameObject("Handle");
			handle.transform.SetParent(slider.transform);
			slider.handleRect = (RectTransform)handle.transform;
		}
		GUIManager.instance.uiElements.Add(prefab.gameObject);
		return prefab;
	}

	// What the game client sent to its room.
	protected static List<Message> Sent {
		get { return ServerManager.instance.pioconnection.Sent; }
	}

	// The values of the last message of that type, joined by commas.
	protected static string Last(string type) {
		Message m = Sent.Last(s => s.Type == type);
		return string.Join(",", Enumerable.Range(0, m.Count).Select(i => m.GetString(i)));
	}

	// A reply of the game's server, handled on the next frame.
	protected static void Deliver(string type, params object[] args) {
		ServerManager.instance.pioconnection.Deliver(type, args);
		EngineLoop.Frame();
	}
}
