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

		// The analytics tool: its data and cohorts (the JSON tables read and the CSV export on the
		// same object; files under JSONBDDParser.fileDirectory and AnalyticsEngine.cohortDirectory),
		// the boards' controller with its loading overlay, and the acquisition chart's scale.
		GameObject analytics = new GameObject("AnalyticsEngine");
		analytics.AddComponent<AnalyticsEngine>();
		analytics.AddComponent<JSONBDDParser>();
		analytics.AddComponent<CSVBDDParser>().separator = ";";
		Root<AnalyticsBoardManager>("AnalyticsBoardManager").panelLoading = Panel<AnalyticsPanelLoading>("PanelLoading");
		AnalyticsBoardManager.instance.panelLoading.hideLoading();
		AnalyticsBoardManager.instance.panelMenu = Panel<AnalyticsPanelMenu>("PanelMenu");
		AnalyticsBoardManager.instance.panelMenu.tooltip.SetActive(false);
		// The boards' charts: their factory (the prefabs are the scene's, not written), texts, CSV
		// export and icons.
		Root<AnalyticsGraphEngine>("AnalyticsGraphEngine");
		Root<AnalytoolLocalization>("AnalytoolLocalization");
		Root<CSVManager>("CSVManager");
		Root<GUIContentManager>("GUIContentManager");
		// The game's texts: the research curves board names the researches with them.
		Root<GameLocalization>("GameLocalization");
		Root<UAManager>("UAManager");

		// The background tasks, off until their panel's button starts them, each on an object of its
		// own name (LocalTasksManager lists them by it), with the panels that start them and show
		// their state; the extraction reads BigDB through the BDDWrapper's readers into the analytics'
		// tables. The pollers wait 60 s between runs.
		BDDPompageManager2 pompage = go.transform.Find("BDDWrapper").gameObject.AddComponent<BDDPompageManager2>();
		pompage.files = analytics.GetComponent<JSONBDDParser>();
		ExtractionUIManager extraction = Panel<ExtractionUIManager>("ExtractionUI");
		extraction.startDate = Panel<DatePickerUI>("StartDate");
		extraction.startDate.transform.SetParent(extraction.transform);
		extraction.task = Task<TaskPompage>();
		extraction.task.sessionsPompe = extraction.task.islandsPompe = extraction.task.boatsPompe = extraction.task.combatsPompe = extraction.task.campainResultsPompe = extraction.task.randomCampainLevelsPompe = true;
		extraction.task.pompageManager = pompage;
		LocalizationUIManager localization = Panel<LocalizationUIManager>("LocalizationUI");
		localization.task = Task<TaskLocalisation>();
		localization.task.taskAwait = 60f;
		localization.taskArchives = Task<TaskRetroLocalisation>();
		localization.taskArchives.taskAwait = 60f;
		SlackCashNotifierManager cash = Panel<SlackCashNotifierManager>("SlackCashNotifierUI");
		cash.task = Task<TaskSlackCashNotifier>();
		cash.task.taskAwait = 60f;
		// getIndex's order: unknown, then the packs by price, the bundles.
		cash.task.diamondPackDesc = new[] { "an unknown item", "Diamond pack 1 (2.99)", "Diamond pack 2 (6.99)", "Diamond pack 4 (19.99)",
			"Diamond pack 3 (49)", "Diamond pack 5 (99.99)", "Bundle 1A (4.99)", "Bundle 2", "Bundle 3", "Payer bundle 1", "Payer bundle 2",
			"Payer bundle 3", "Recurring bundle 1" };
		cash.task.countryEmotes = new List<CountryFlagEmote>();
		Root<SlackPoster>("SlackPoster");
		Panel<PushUIManager>("PushUI");
		Root<PlayhavenPushAPIPoster>("PlayhavenPushAPIPoster");
		Root<SalesManager>("SalesManager");
	}

	static T Task<T>() where T : LocalTask {
		T task = Root<T>(typeof(T).Name);
		task.enabled = false;
		return task;
	}

	// The game client's first scene: the managers that live across its levels. GameManager's Start
	// connects and loads the island once the player's data is in.
	public static void Game() {
		ProjectSettings();
		Root<Events>("Events");
		foreach (Type manager in new[] { typeof(Player), typeof(ServerManager), typeof(GUIManager), typeof(GUIContentManager),
			typeof(GameLocalization), typeof(TipPopupReceiver), typeof(TipPopupManager), typeof(SocialManager), typeof(AllianceManager),
			typeof(TutorialManager), typeof(ProfanityFilter), typeof(SoundManager), typeof(NotificationManager), typeof(QualityManager),
			typeof(EveryplayManager), typeof(HelpshiftManager), typeof(AssetBundleLoader), typeof(BoatsManager), typeof(BoatGridManager),
			typeof(BuildingsManager), typeof(ResearchesEffectManager), typeof(GlobalHUDManager), typeof(ObjectSoundManager), typeof(CombatCreatorManager),
			typeof(ServerResearchHandler), typeof(BossContener), typeof(ChatReceiver), typeof(FactionManager), typeof(ShopManager), typeof(RescueManager),
			typeof(UnityAdsTWManager), typeof(ApsalarManager), typeof(ServerControlManager), typeof(GameManager) }) {
			new GameObject(manager.Name).AddComponent(manager);
		}
		GameManager.instance.animLoading = Panel<AnimLoading>("AnimLoading");
		UnityEngine.Object.DontDestroyOnLoad(GameManager.instance.animLoading.gameObject);
	}

	// Each level's own root objects, by name, as the host loads them.
	public static void RegisterLevels() {
		Level("Administration", Administration);
		Level("Splash", () => { });
		Level("Game", () => {
			Root<KoaluManager>("KoaluManager");
			Root<EnvironnementManager>("EnvironnementManager");
			Root<WaveDisplayMaster>("WaveDisplayMaster");
			Root<Camera>("Main Camera").gameObject.AddComponent<CameraZooming>();
		});
		// The opponent screen: the rival asked for, his fleet, and the launch of the battle.
		Level("SelectOpponent", () => Panel<SelectOpponentUI>("SelectOpponentUI"));
		Level("SelectMission", () => { });
		Level("Battle", Battle);
		Level("IntroBattle", Battle);
	}

	// The Unity project's settings that the engine stand-in needs: the physics layers and which of
	// them collide, from Resources/Layers.txt beside the Game assembly.
	public static void ProjectSettings() {
		string file = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(GameManager).Assembly.Location), "Resources", "Layers.txt");
		var named = new List<int>();
		var pairs = new List<KeyValuePair<string, string>>();
		foreach (string line in System.IO.File.ReadAllLines(file)) {
			string[] parts = line.Split('\t');
			if (parts[0] == "layer") {
				LayerMask.names[int.Parse(parts[1])] = parts[2];
				named.Add(int.Parse(parts[1]));
			} else if (parts[0] == "collide") {
				pairs.Add(new KeyValuePair<string, string>(parts[1], parts[2]));
			}
		}
		foreach (int layer in named) {
			for (int other = 0; other < 32; other++) {
				Physics.IgnoreLayerCollision(layer, other, true);
			}
		}
		foreach (KeyValuePair<string, string> pair in pairs) {
			Physics.IgnoreLayerCollision(LayerMask.NameToLayer(pair.Key), LayerMask.NameToLayer(pair.Value), false);
		}
	}

	// A battle level's objects ("Battle", "IntroBattle"): the battle's managers with one rule for
	// each mode, the spells' managers and screen, the boats' HUD canvas, the play area, the parent
	// of what is spawned, the map's obstacles and light. The fleets come at BattleBoatsManager's Start.
	public static void Battle() {
		GameObject battle = new GameObject("BattleBoatsManager");
		battle.SetActive(false);
		BattleBoatsManager manager = battle.AddComponent<BattleBoatsManager>();
		foreach (GameMode.MODE mode in Enum.GetValues(typeof(GameMode.MODE))) {
			GameMode rules = mode == GameMode.MODE.PREBUILD ? battle.AddComponent<PrebuildGameMode>() : battle.AddComponent<GameMode>();
			rules.mode = mode;
			manager.allModes.Add(rules);
		}
		battle.SetActive(true);
		Root<SpellManager>("SpellManager");
		Root<PassiveSpellManager>("PassiveSpellManager");
		Panel<BattleUI>("BattleUI");
		Root<InstancesSingleton>("Instances");
		Root<DragRoot>("DragRoot").boundaries = new Vector2(1200f, 1200f);
		Root<TestCombatLogger>("TestCombatLogger");
		ActionFeedback feedback = Panel<ActionFeedback>("ActionFeedback", true);
		feedback.ftn = feedback.gameObject.AddComponent<FollowObject46>();
		Root<ActionFeedbackManager>("ActionFeedbackManager").feedbackPrefab = feedback.gameObject;
		Root<BattleObstacleManager>("Obstacles");
		Root<MainLightManager>("MainLight");
		Root<GridGenerator>("Grid").transform.position = new Vector3(0f, 0f, -100f);

		GameObject hud = new GameObject("BattleHUD");
		hud.SetActive(false);
		HUDManager hudManager = hud.AddComponent<HUDManager>();
		hudManager.canvasGroup = hud.AddComponent<CanvasGroup>();
		// The camera and its zoom, which the boats' HUD follows.
		hudManager.gameZoom = Root<Camera>("Main Camera").gameObject.AddComponent<CameraZooming>();
		hudManager.gameCamera = hudManager.gameZoom.GetComponent<Camera>();
		hudManager.rootFollowing = (RectTransform)hud.transform;
		hudManager.HUDRoot = new GameObject("HUDRoot").transform;
		hudManager.HUDRoot.SetParent(hud.transform);
		hud.SetActive(true);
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
			.Set("manaPerDiamond", 100f).Set("percentRefundForCancel", 0.5f).Set("secondsToRepairBoat", 600f)
			.Set("workerPrices", Ints(0, 50, 100, 200)).Set("maxWorkersCount", 4).Set("lifeguardPrices", Ints(20, 40, 80)).Set("maxLifeguard", 3)
			.Set("medalDiamondBasePrice", 10f).Set("medalDiamondCoef", 2f).Set("shieldBasePricePerMinute", 0.1f).Set("shieldBaseDurationInMinutes", 240f)
			.Set("timeBetweenVideos", 30f).Set("shipXpSteps", Ints(100, 200, 400, 800, 1600)).Set("baseBuoyDurationInMinutes", 60f).Set("maxBuoyPerDay", 3));
		// The shop's catalogue, and the store's products (the diamond packs, their sale and the bundle).
		db.Put("References", "Shop", new DatabaseObject()
			.Set("items", new DatabaseArray()
				.Add(new DatabaseObject().Set("itemId", "diamondpack1").Set("realMoney", true).Set("sprite", "icondiamond1").Set("diamondPrice", 100f)
					.Set("diamondQuantity", 100).Set("position", "1").Set("saleDiscount", "-20%"))
				.Add(new DatabaseObject().Set("itemId", "diamondpack2").Set("realMoney", true).Set("sprite", "icondiamond2").Set("diamondPrice", 500f)
					.Set("diamondQuantity", 500).Set("position", "2").Set("topSeller", true).Set("allianceBonus", 50).Set("allianceSprite", "iconalliance"))
				.Add(new DatabaseObject().Set("itemId", "resources").Set("menuKey", "main").Set("filteringKey", "resources").Set("sprite", "iconresources"))
				.Add(new DatabaseObject().Set("itemId", "koaluitem1").Set("menuKey", "resources").Set("sprite", "iconcanette").Set("diamondPrice", 2f)))
			.Set("bundles", new DatabaseArray()
				.Add(new DatabaseObject().Set("bundleId", "bundle1").Set("duration", 86400).Set("diamonds", 300).Set("workerNumber", 1).Set("canNumber", 20).Set("discount", 0.5f))));
		Unibiller.Initialise(new[] { new PurchasableItem("diamondpack1", "Bag of diamonds (Koalu Wars)", "2.99 EUR"),
			new PurchasableItem("diamondpack1sale", "Bag of diamonds (Koalu Wars)", "1.99 EUR"), new PurchasableItem("diamondpack2", "Chest of diamonds (Koalu Wars)", "9.99 EUR"),
			new PurchasableItem("bundle1", "Starter bundle (Koalu Wars)", "4.99 EUR") });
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
	// Transform, the other uGUI and NGUI widgets) hold child objects named after the fields.
	public static T Panel<T>(string name, bool prefab = false) where T : Component {
		GameObject go = prefab ? EngineLoop.Prefab(name) : new GameObject(name);
		go.SetActive(false);
		T panel = go.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			if (f.FieldType == typeof(GameObject) || f.FieldType == typeof(Transform) || f.FieldType == typeof(Text) || f.FieldType == typeof(InputField) || f.FieldType == typeof(Image) || f.FieldType == typeof(Toggle) || f.FieldType == typeof(Button)
				|| f.FieldType == typeof(RawImage) || f.FieldType == typeof(Slider) || f.FieldType == typeof(UILabel) || f.FieldType == typeof(UISprite) || f.FieldType == typeof(UITexture) || f.FieldType == typeof(UIWidget)) {
				GameObject child = new GameObject(f.Name);
				child.transform.SetParent(go.transform);
				f.SetValue(panel, f.FieldType == typeof(GameObject) ? child : f.FieldType == typeof(Transform) ? child.transform : (object)child.AddComponent(f.FieldType));
			}
		}
		go.SetActive(true);
		return panel;
	}
}
