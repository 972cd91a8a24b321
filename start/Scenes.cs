// The root objects of each program's scene, as the scene held them, with the panels' widgets as
// child objects. Scenes, prefabs and levels are not written: only the objects that the programs'
// code finds at start.
using System;
using System.Collections.Generic;
using System.Reflection;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
	// The admin tool (the scene "Administration").
	public static void Administration() {
		Root<Events>("Events");
		Root<LocalTasksManager>("LocalTasksManager");
		Root<ServerTasksManager>("ServerTasksManager");
		Panel<AdminMainUIManager>("AdminMainUI");

		GameObject go = new GameObject("AdministrationManager");
		go.SetActive(false);
		var admin = go.AddComponent<AdministrationManager>();
		admin.adminSalesUI = Panel<AdminSalesUI>("AdminSalesUI");
		admin.adminUserManagerUI = Panel<AdminUserManagementUI>("AdminUserManagementUI");
		admin.referenceUI = Panel<ReferenceUI>("ReferenceUI");
		admin.adminSupressUserUI = Panel<AdminSupressUserUI>("AdminSupressUserUI");
		admin.cheaterUI = Panel<CheaterUI>("CheaterUI");
		new GameObject("BDDWrapper").transform.SetParent(go.transform);
		go.transform.Find("BDDWrapper").gameObject.AddComponent<BDDPompageManager>();
		go.SetActive(true);
	}

	// The game client's first scene: the managers that live across its levels. GameManager's Start
	// connects and loads the island once the player's data is in.
	public static void Game() {
		Root<Events>("Events");
		foreach (Type manager in new[] { typeof(Player), typeof(ServerManager), typeof(GUIManager), typeof(GUIContentManager),
			typeof(GameLocalization), typeof(TipPopupReceiver), typeof(TipPopupManager), typeof(SocialManager), typeof(AllianceManager),
			typeof(TutorialManager), typeof(ProfanityFilter), typeof(SoundManager), typeof(NotificationManager), typeof(QualityManager),
			typeof(EveryplayManager), typeof(HelpshiftManager), typeof(AssetBundleLoader), typeof(BoatsManager), typeof(BoatGridManager),
			typeof(BuildingsManager), typeof(ResearchesEffectManager), typeof(GlobalHUDManager), typeof(ObjectSoundManager), typeof(GameManager) }) {
			new GameObject(manager.Name).AddComponent(manager);
		}
		GameManager.instance.animLoading = new GameObject("AnimLoading");
		UnityEngine.Object.DontDestroyOnLoad(GameManager.instance.animLoading);
	}

	// Each level's own root objects, by name, as the host loads them.
	public static void RegisterLevels() {
		Level("Administration", Administration);
		Level("Splash", () => { });
		Level("Game", () => Root<KoaluManager>("KoaluManager"));
		Level("SelectOpponent", () => { });
		Level("SelectMission", () => { });
		Level("Battle", () => { });
		Level("IntroBattle", () => { });
	}

	static void Level(string name, Action build) {
		Application.levels.Add(new KeyValuePair<string, Action>(name, build));
	}

	// A player of the backend, as the game's server keeps one, and this device signed in as that
	// player: the host's data, since no server is rebuilt.
	public static void SeedPlayer(BigDB db, string userId, string password) {
		PlayerPrefs.SetString("deviceUser", userId);
		PlayerPrefs.SetString("devicePassword", password);
		db.Put("Users", userId, new DatabaseObject().Set("userDisplayName", userId).Set("tutoStep", 18).Set("playerRank", 1)
			.Set("lastConnection", DateTime.UtcNow));
		db.Put("References", "IslandProperties", new DatabaseObject()
			.Set("goldTransformationArray", Floats(0f, 1f, 2f, 3f)).Set("manaTransformationArray", Floats(0f, 1f, 2f, 3f))
			.Set("maxAffectablePeasants", Ints(0, 2, 3, 4)).Set("maxGoldByWarehouseLevel", Floats(1000f, 5000f, 20000f))
			.Set("maxManaByWarehouseLevel", Floats(1000f, 5000f, 20000f)).Set("maxBoatsByShipyardLevel", Ints(1, 3, 5))
			.Set("maxParkedBoatsByShipyardLevel", Ints(0, 2, 4)).Set("maxBoats", 10).Set("goldPerDiamond", 100f)
			.Set("manaPerDiamond", 100f).Set("percentRefundForCancel", 50f).Set("secondsToRepairBoat", 600f));
		foreach (string building in new[] { "townHall", "goldMine", "manaMine", "warehouse", "shipYard", "harbour" }) {
			db.Put("Researches", building, new DatabaseObject().Set("id", building).Set("building", building).Set("type", "buildingLevel")
				.Set("maxLevel", 10).Set("price", new DatabaseObject().Set("gold", Floats(100f, 500f, 2000f)).Set("mana", Floats(0f, 200f, 1000f))
				.Set("energy", Floats(60f, 600f, 3600f))));
		}
		db.Put("Islands", userId, new DatabaseObject()
			.Set("resources", new DatabaseObject().Set("gold", 500f).Set("mana", 200f).Set("diamond", 50f))
			.Set("researches", new DatabaseArray().Add(new DatabaseObject().Set("id", "townHall").Set("researchLevel", 1))
				.Add(new DatabaseObject().Set("id", "goldMine").Set("researchLevel", 1)))
			.Set("peasants", new DatabaseArray().Add(new DatabaseObject().Set("id", "p1").Set("energy", 100f).Set("affectation", "goldMine"))));
		db.Put("Boats", userId, new DatabaseObject().Set("ships", new DatabaseArray()
			.Add(new DatabaseObject().Set("id", "h0").Set("type", "hero").Set("level", 1).Set("position", 4))));
	}

	static DatabaseArray Floats(params float[] values) {
		var array = new DatabaseArray();
		foreach (float v in values) {
			array.Add(v);
		}
		return array;
	}

	static DatabaseArray Ints(params int[] values) {
		var array = new DatabaseArray();
		foreach (int v in values) {
			array.Add(v);
		}
		return array;
	}

	static T Root<T>(string name) where T : Component {
		return new GameObject(name).AddComponent<T>();
	}

	// A panel of the scene, or a prefab: its widget fields (Text, InputField, Image, GameObject,
	// Transform) hold child objects named after the fields.
	public static T Panel<T>(string name, bool prefab = false) where T : Component {
		GameObject go = prefab ? EngineLoop.Prefab(name) : new GameObject(name);
		go.SetActive(false);
		T panel = go.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			if (f.FieldType == typeof(GameObject) || f.FieldType == typeof(Transform) || f.FieldType == typeof(Text) || f.FieldType == typeof(InputField) || f.FieldType == typeof(Image)) {
				GameObject child = new GameObject(f.Name);
				child.transform.SetParent(go.transform);
				f.SetValue(panel, f.FieldType == typeof(GameObject) ? child : f.FieldType == typeof(Transform) ? child.transform : (object)child.AddComponent(f.FieldType));
			}
		}
		go.SetActive(true);
		return panel;
	}
}
