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
