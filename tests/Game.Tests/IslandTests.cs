using System;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The island of the game client: its buildings (scene objects under BuildingsManager) with their
// workers, researches and upgrades, the lifeguards and buoys, the profiles, and the island's
// small entries, through Player, KoaluManager, BuildingsManager and ServerManager.
public class IslandTests : Scene
{
	readonly Affectable goldMine;

	public IslandTests() {
		SeedGame();
		// A research of the town hall and the harbour's first boat.
		PlayerIO.SharedBigDB.Put("Researches", "backpack", new DatabaseObject().Set("id", "backpack").Set("building", "townHall").Set("type", "research")
			.Set("buildingLevel", 1).Set("price", new DatabaseObject().Set("gold", Floats(100f, 300f)).Set("mana", Floats(50f, 100f)).Set("energy", Floats(600f, 1200f))));
		PlayerIO.SharedBigDB.Put("Researches", "light", new DatabaseObject().Set("id", "light").Set("building", "harbour").Set("type", "boatProduction")
			.Set("buildingLevel", 1).Set("price", new DatabaseObject().Set("gold", Floats(200f)).Set("energy", Floats(300f))));
		Scenes.Game();
		// The island's buildings are scene objects: the gold mine is there before the workers come.
		goldMine = Building("goldMine", Affectable.taskType.GatherGold);
		EngineLoop.Frames(12);
		GUIManager.instance.uiRoot = new GameObject("UIRoot").transform;
		BuildTips();
	}

	static DatabaseArray Floats(params float[] values) {
		var array = new DatabaseArray();
		foreach (float v in values) {
			array.Add(v);
		}
		return array;
	}

	// A building as its scene object holds it: a child of BuildingsManager with its Affectable and
	// level models, two work places under "Entries", a feedback root, and its info controller with
	// the notice button. BuildingsManager lists it as it lists its children when it wakes.
	public static Affectable Building(string id, Affectable.taskType idleTask) {
		GameObject go = new GameObject(id);
		go.SetActive(false);
		go.transform.SetParent(BuildingsManager.instance.transform);
		Affectable building = go.AddComponent<Affectable>();
		building.buildingId = id;
		building.idleTask = idleTask;
		go.AddComponent<BuildingLevelManager>();
		Transform entries = new GameObject("Entries").transform;
		entries.SetParent(go.transform);
		for (int i = 0; i < 2; i++) {
			GameObject entry = new GameObject("Entry" + i);
			entry.transform.SetParent(entries);
			entry.AddComponent<Entry>();
		}
		new GameObject("RootFeedback").transform.SetParent(go.transform);
		GameObject infos = new GameObject("Infos");
		infos.transform.SetParent(go.transform);
		BuildingInfosController controller = infos.AddComponent<BuildingInfosController>();
		GameObject button = new GameObject("ValidButton");
		button.transform.SetParent(infos.transform);
		controller.validButton = button.AddComponent<ValidResearchButton>();
		go.SetActive(true);
		BuildingsManager.instance.affectables.Add(building);
		BuildingsManager.instance.controllers.Add(controller);
		return building;
	}

	// The energy routine turns the mine's worker's work into gold until the stock and the
	// gathered gold reach the cap; the notice then collects it; the worker leaves on the server's
	// word and his place is free again.
	[Fact]
	public void TheMineGathersGoldUpToTheCapAndItsWorkerLeaves() {
		KoaluUnit worker = goldMine.affected.Single();
		Assert.Equal(worker, goldMine.entries[0].occupiedBy);
		EngineLoop.Seconds(3f);
		Assert.Equal(3f, Player.instance.goldGatheredAwaiting, 0);

		Player.instance.goldGatheredAwaiting = 600f;
		EngineLoop.Seconds(2f);
		Assert.Equal(600f, Player.instance.goldGatheredAwaiting);
		ValidResearchButton notice = BuildingsManager.instance.getValidButton(goldMine);
		Assert.Equal((true, "GOLDReceived"), (notice.setActivation, notice.notif.typeId));
		notice.valid();
		Assert.Equal(1100f, Player.instance.getResourceQuantity("gold"));
		Assert.Equal("gold,600", Last("gatherResource"));

		goldMine.wakeUpAllKoalus();
		goldMine.unaffectKoalu();
		Assert.Equal(("goldMine", "p1"), (Last("wakeUpAllPeasantsInBuilding"), Last("unaffectPeasant")));
		Deliver("peasantUnaffected", "p1");
		Assert.Empty(goldMine.affected);
		Assert.True(goldMine.isEntryAvailable(goldMine.entries[0]));
	}

	// The building's feedback shows its task, as fast as its workers work, within its maximum.
	[Fact]
	public void TheBuildingsFeedbackFollowsItsTaskAndWorkers() {
		GameObject feedback = EngineLoop.Prefab("GoldFeedback");
		feedback.AddComponent<ParticleSystem>();
		feedback.AddComponent<AffectableFeedback>().associatedTask = Affectable.taskType.GatherGold;
		BuildingsManager.instance.feedbacks.Add(feedback.GetComponent<AffectableFeedback>());
		goldMine.changeCurrentTask(Affectable.taskType.GatherGold);
		ParticleSystem particles = goldMine.rootFeedback.GetComponentInChildren<ParticleSystem>();
		Assert.Equal(4f, particles.emissionRate);
		Deliver("peasantUnaffected", "p1");
		Assert.Equal(0f, particles.emissionRate);
		goldMine.changeCurrentTask(Affectable.taskType.None);
		EngineLoop.Frame();
		Assert.Null(goldMine.rootFeedback.GetComponentInChildren<ParticleSystem>());
	}

	// The building's menu entries (sent by name from its menu's buttons) open their popups.
	[Fact]
	public void TheBuildingsMenuEntriesOpenTheirPopups() {
		foreach (string name in new[] { "RecruitLifeguardPopup", "NewShipBoarPopup", "KoaluBoardPopup", "SpellTreePopup" }) {
			GUIManager.instance.uiElements.Add(EngineLoop.Prefab(name));
		}
		InfosPrefab();
		goldMine.SendMessage("rescue", string.Empty);
		goldMine.SendMessage("fleet", string.Empty);
		goldMine.SendMessage("workers", string.Empty);
		goldMine.SendMessage("spells", string.Empty);
		goldMine.SendMessage("develop", "goldMine_1");
		Assert.Equal(new[] { "RecruitLifeguardPopup", "NewShipBoarPopup", "KoaluBoardPopup", "SpellTreePopup", "BuildingInfosPopup" },
			GUIManager.instance.currentElements.Select(e => e.name));
	}

	// A running research takes the worker's work each second; once done it asks the server, which
	// raises the level.
	[Fact]
	public void AResearchProgressesWithItsWorkersAndCompletes() {
		Research mine = Player.instance.getResearch("goldMine");
		Deliver("researchLaunched", "goldMine");
		Assert.Equal((Affectable.taskType.Research, 600f), (goldMine.currentTask, goldMine.maxProgress));
		goldMine.currentProgress = 597f;
		EngineLoop.Seconds(3f);
		Assert.Equal("goldMine", Last("completeResearch"));
		Assert.Equal(Affectable.taskType.None, goldMine.currentTask);
		Deliver("researchCompleted", "goldMine", 2);
		Assert.Equal((2, Affectable.taskType.GatherGold, 2), (Player.instance.getBuilding("goldMine").level, goldMine.currentTask, goldMine.GetComponent<BuildingLevelManager>().currentLevel));
	}

	static BuildingInfosPopup InfosPrefab() {
		BuildingInfosPopup prefab = Prefab<BuildingInfosPopup>("BuildingInfosPopup");
		prefab.defaultPanel = Scenes.Panel<PanelResearch>("Panel", true).gameObject;
		ResearchButton button = Scenes.Panel<ResearchButton>("ResearchButton", true);
		button.gameObject.AddComponent<ScrollRectOptimizer>();
		prefab.defaultResearchObject = button.gameObject;
		ResearchButtonShip boat = Scenes.Panel<ResearchButtonShip>("BoatButton", true);
		boat.gameObject.AddComponent<ScrollRectOptimizer>();
		prefab.harbourResearchObject = boat.gameObject;
		prefab.researchEffectManager = ResearchesEffectManager.instance;
		prefab.textTimer = prefab.boostCost.gameObject.AddComponent<DisplayTimeLeft>();
		prefab.constructSound = EngineLoop.Prefab("ConstructSound");
		return prefab;
	}

	// The town hall's researches by level; one is started for its gold and mana; the
	// running one is finished with diamonds from the finish view.
	[Fact]
	public void AResearchIsBrowsedStartedAndFinishedWithDiamonds() {
		InfosPrefab();
		Affectable townHall = Building("townHall", Affectable.taskType.None);
		EngineLoop.Frame();
		townHall.displayBuildingMenu();
		EngineLoop.Frame();
		BuildingInfosPopup popup = GUIManager.instance.currentElements.Last().GetComponent<BuildingInfosPopup>();
		Assert.Equal(10, popup.researchListRoot.transform.childCount);
		Assert.True(popup.researchListRoot.transform.GetChild(1).GetComponent<PanelResearch>().levelRequiredPanel.activeSelf);
		ResearchButton backpack = popup.researchListRoot.GetComponentsInChildren<ResearchButton>().Single();
		backpack.showDetails();
		Assert.Equal(("100", "50", "6"), (popup.goldCost.text, popup.manaCost.text, popup.instantBuyCost.text));
		Assert.True(popup.startButton.activeSelf);

		popup.launchResearch();
		Assert.Equal("backpack,townHall", Last("launchResearch"));
		Deliver("researchLaunched", "backpack");
		Assert.Equal("backpack", townHall.currentResearch.id);

		townHall.displayBuildingMenu();
		EngineLoop.Frame();
		popup = GUIManager.instance.currentElements.Last().GetComponent<BuildingInfosPopup>();
		Assert.True(popup.finishObject.activeSelf);
		popup.finishResearch();
		Assert.Equal("backpack,1," + GameUtils.calcCostForFinish(townHall), Last("boostResearch"));
		Assert.Equal("Sending...", popup.errorMessageFinished.text);
	}

	// Cancelling a research refunds part of its price: a refund past the storage cap asks again.
	[Fact]
	public void ACancelThatWouldOverflowTheStockAsksTwice() {
		Prefab<ConfirmMessagePopup>("ConfirmPopup");
		Deliver("researchLaunched", "goldMine");
		Deliver("ressourceChanged", 900f, 200f, 50f);
		goldMine.cancel(string.Empty);
		EngineLoop.Frame();
		GUIManager.instance.currentElements.Last().GetComponent<ConfirmMessagePopup>().confirm();
		Assert.DoesNotContain(Sent, m => m.Type == "cancelResearch");
		ConfirmMessagePopup again = GUIManager.instance.currentElements.Last().GetComponent<ConfirmMessagePopup>();
		Assert.Equal("confirmCancelAgain", again.methodName);
		again.confirm();
		Assert.Equal("goldMine", Last("cancelResearch"));
		Deliver("researchCanceled", "goldMine");
		Assert.Equal(Affectable.taskType.GatherGold, goldMine.currentTask);
	}

	// The upgrade popup lists what the next level gives and starts the upgrade; the level-up the
	// server grants reaches the building's model.
	[Fact]
	public void TheUpgradePopupShowsTheNextLevelAndStartsIt() {
		BuildingUpgradePopup prefab = Prefab<BuildingUpgradePopup>("BuildingUpgradePopup");
		prefab.defaultModificationObject = Scenes.Panel<DefaultModification>("Modification", true).gameObject;
		prefab.textTimer = prefab.boostCost.gameObject.AddComponent<DisplayTimeLeft>();
		prefab.cancelButton.AddComponent<Button>();
		prefab.constructSound = EngineLoop.Prefab("ConstructSound");
		Affectable warehouse = Building("warehouse", Affectable.taskType.None);
		EngineLoop.Frame();
		// Below the town hall level it needs, the warehouse only says so.
		warehouse.requiredTownhallLevel = 5;
		warehouse.displayBuildingMenu();
		Assert.False(GUIManager.instance.isUIDisplayed("BuildingUpgradePopup"));
		warehouse.requiredTownhallLevel = 0;
		warehouse.displayBuildingMenu();
		EngineLoop.Frame();
		BuildingUpgradePopup popup = GUIManager.instance.currentElements.Last().GetComponent<BuildingUpgradePopup>();
		Assert.Equal(("1", "100", "0"), (popup.buildingLevel.text, popup.goldCost.text, popup.manaCost.text));
		Assert.Equal(new[] { "New worker place", "Storage\n5 000", "Storage\n5 000" },
			popup.defaultModifRoot.GetComponentsInChildren<DefaultModification>().Select(m => m.text.text));

		popup.launchUpgrade();
		Assert.Equal("warehouse,warehouse", Last("launchResearch"));
		Assert.False(GUIManager.instance.isUIDisplayed("BuildingUpgradePopup"));
		Deliver("researchLaunched", "warehouse");
		Deliver("researchCompleted", "warehouse", 1);
		Assert.Equal((1, 5000f), (warehouse.GetComponent<BuildingLevelManager>().currentLevel, Player.instance.getCurrentMaxGold()));
	}

	// The harbour's boats: a boat is ordered for gold, the harbour waits for it, and the boat made
	// frees the order button.
	[Fact]
	public void TheHarbourOrdersABoatAndWaitsForIt() {
		InfosPrefab();
		Deliver("researchCompleted", "shipYard", 2);
		Deliver("researchCompleted", "harbour", 1);
		Scenes.Panel<PlayerInfoUI>("PlayerInfoUI");
		Affectable harbour = Building("harbour", Affectable.taskType.None);
		EngineLoop.Frame();
		harbour.displayInfos(string.Empty);
		EngineLoop.Frame();
		BuildingInfosPopup popup = GUIManager.instance.currentElements.Last().GetComponent<BuildingInfosPopup>();
		ResearchButton light = popup.researchListRoot.GetComponentsInChildren<ResearchButtonShip>().Single();
		popup.showResearchDetails(light);
		popup.launchResearch();
		Assert.Equal("light,harbour", Last("launchResearch"));
		Assert.Equal(("Ship under construction...", false), (popup.errorMessage.text, popup.startBoatButton.activeSelf));
		Deliver("shipCreated", "b1", "light", 5);
		Assert.True(popup.startBoatButton.activeSelf);
	}

	static GameObject Swimmer(SwimmerManager swimmers, int id) {
		GameObject swimmer = new GameObject("Swimmer");
		swimmer.SetActive(false);
		swimmer.transform.SetParent(swimmers.transform);
		GameObject model = new GameObject("Model");
		model.transform.SetParent(swimmer.transform);
		model.AddComponent<Animation>();
		model.AddComponent<AnimationManager>();
		model.AddComponent<SkinnedMeshRenderer>();
		GameObject master = new GameObject(id.ToString());
		master.transform.SetParent(swimmer.transform);
		HUDMaster46 hud = master.AddComponent<HUDMaster46>();
		SwimmerPanel panel = Scenes.Panel<SwimmerPanel>("SwimmerHUD" + id);
		foreach (string name in new[] { "canBonus", "buttonGiveBuoy", "buttonTakeBuoy", "buoyBonus" }) {
			GameObject go = new GameObject(name);
			go.transform.SetParent(panel.transform);
			typeof(SwimmerPanel).GetField(name).SetValue(panel, go.AddComponent<Animation>());
		}
		hud.hudSlave = panel.gameObject.AddComponent<HudSlave>();
		hud.hudSlave.hudMaster46 = hud;
		swimmers.swimmers.Add(swimmer);
		new GameObject("Swimmer").transform.SetParent(swimmers.transformAvailable);
		return swimmer;
	}

	// A lifeguard on the beach for each one the player has; the buoy a working lifeguard
	// made is taken once ready, and he starts another while buoys are missing.
	[Fact]
	public void LifeguardsMakeBuoysThatThePlayerTakes() {
		BuoysManager buoys = Player.instance.buoysManager;
		buoys.lifeguards.Add(new Lifeguard(0) { isWorking = true, dateStartConstruct = Player.instance.getServerTime().AddMinutes(-61) });
		Player.instance.baseBuoyDurationInMinutes = 60f;
		GameObject root = new GameObject("Swimmers");
		root.SetActive(false);
		SwimmerManager swimmers = root.AddComponent<SwimmerManager>();
		swimmers.transformAvailable = new GameObject("Places").transform;
		GameObject first = Swimmer(swimmers, 0);
		GameObject second = Swimmer(swimmers, 1);
		Player.instance.properties.setPinsKey("RescueBoats");
		root.SetActive(true);
		EngineLoop.Frames(3);
		Assert.Equal((true, false), (first.activeSelf, second.activeSelf));
		SwimmerPanel panel = first.GetComponentInChildren<HUDMaster46>().hudSlave.GetComponent<SwimmerPanel>();
		Assert.True(panel.buttonTakeBuoy.gameObject.activeSelf);

		panel.takeBuoy();
		Assert.Equal("0", Last("addBuoy"));
		Assert.Equal((1, false), (buoys.count, buoys.lifeguards[0].isWorking));

		buoys.lifeguards.Add(new Lifeguard(1));
		Events.instance.FireRefreshBuoyDisplayEvent();
		EngineLoop.Frame();
		Assert.True(second.activeSelf);
	}

	// Another player's profile, loaded by id: his rows, ranking and alliance; the visit
	// button goes to his island.
	[Fact]
	public void AProfileIsLoadedByIdAndVisited() {
		BigDB db = PlayerIO.SharedBigDB;
		db.Put("Users", "u2", new DatabaseObject().Set("userDisplayName", "bob").Set("playerRank", 7).Set("pvpCombatCount", 40).Set("winPvpCombatCount", 30)
			.Set("campainLevelStars", "3,2,0").Set("allianceId", "a1"));
		db.Put("Islands", "u2", new DatabaseObject().Set("researches", new DatabaseArray().Add(new DatabaseObject().Set("id", "townHall").Set("researchLevel", 3))));
		db.Put("PlayerRankings", "u2", new DatabaseObject().Set("leagueID", 2).Set("totalScore", 12500));
		db.Put("Alliances", "a1", new DatabaseObject().Set("name", "Pirates").Set("colorHexa", "FF0000").Set("pictoIndex", 1));
		AllianceManager.instance.availableFlags = new Sprite[3];
		StatisticsPopup prefab = Prefab<StatisticsPopup>("StatisticsPopup");
		prefab.personalRecord = EngineLoop.Prefab("Record");
		foreach (string name in new[] { "Title", "Stats" }) {
			GameObject label = new GameObject(name);
			label.transform.SetParent(prefab.personalRecord.transform);
			label.AddComponent<Text>();
		}
		StatisticsPopup popup = GUIManager.instance.displayUIElement("StatisticsPopup").GetComponent<StatisticsPopup>();
		popup.init("u2");
		EngineLoop.Frames(8);
		Assert.Equal(("bob", "7", "3", "12K", "Pirates"), (popup.username.text, popup.kingLevel.text, popup.researchCount.text, popup.pirateRank.text, popup.alliancename.text));
		Assert.Equal(new[] { "40", "75.0%", "5 / 153" }, popup.personalRecordRoot.Cast<Transform>().Take(3).Select(r => r.Find("Stats").GetComponent<Text>().text.Trim()));
		Assert.False(popup.loadingPanel.activeSelf);

		popup.visit();
		EngineLoop.Frames(4);
		Assert.Equal((true, "u2", "Game"), (SocialManager.instance.isVisitingFriend, SocialManager.instance.playerId, Application.loadedLevelName));
		Assert.Equal("Pirates", SocialManager.instance.friendAlliance.name);
	}

	static GameObject Child(GameObject parent, string name) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	// A boat of BoatsManager's table as its prefab holds it: BoatUnit and ShipData on the root; the
	// agent (NavMeshAgent, AgentManager, SinkableComponent, body and collider) with its holder (the
	// model with its BoatModel and animations, the CombatCollider, the HUD anchor), the weapon slot
	// with its gun, and the selection collider. The agent and the model that BoatUnit points to are
	// prefabs of their own here: the engine stand-in's Instantiate of an object that has a parent
	// keeps the copy under that parent, so a part of a prefab cannot be copied alone.
	static GameObject Boat(Ship.ShipType type, float dps) {
		GameObject root = EngineLoop.Prefab("Boat_" + type);
		BoatUnit unit = root.AddComponent<BoatUnit>();
		ShipData data = root.AddComponent<ShipData>();
		data.ship = new Ship { id = type.ToString(), type = type, level = 1 };
		data.shipIcon = GUIContentManager.instance.getSprite("icon" + type);
		GameObject agent = EngineLoop.Prefab("Agent_" + type);
		unit.agentManager = agent.AddComponent<AgentManager>();
		unit.agentManager.agent = agent.AddComponent<NavMeshAgent>();
		unit.agentManager.agent.speed = 10f;
		agent.AddComponent<Rigidbody>();
		agent.AddComponent<SphereCollider>();
		agent.AddComponent<SinkableComponent>().boatUnit = unit;
		GameObject holder = Child(agent, "Holder");
		unit.resizable = Child(holder, "Resizable");
		Model(Child(unit.resizable, "Model"));
		unit.model = Model(EngineLoop.Prefab("Model_" + type));
		unit.combatComponent = Child(holder, "CombatCollider").AddComponent<CombatComponent>();
		Child(holder, "HudTarget");
		GameObject gun = EngineLoop.Prefab("Gun_" + type);
		WeaponCanon weapon = gun.AddComponent<WeaponCanon>();
		weapon.dps = dps;
		weapon.cooldown = 2f;
		gun.AddComponent<SphereCollider>().radius = 40f;
		unit.weaponSlot = Child(agent, "WeaponSlot").AddComponent<WeaponSlot>();
		unit.weaponSlot.boatWeapon = gun;
		GameObject selection = Child(agent, "SelectionCollider");
		unit.selectionCollider = selection.AddComponent<SelectableBoat>();
		selection.AddComponent<SphereCollider>();
		BoatsManager.instance.gameBoats.Add(root);
		return root;
	}

	static GameObject Model(GameObject model) {
		Child(model, "Hull").AddComponent<BoatModel>();
		Child(model, "Animations").AddComponent<Animation>().gameObject.AddComponent<AnimationManager>();
		return model;
	}

	// BoatsManager as the scene holds it: a boat of each type, the sails, the managers it reads.
	static void Boats() {
		foreach (Ship.ShipType type in Enumerable.Range(0, 11).Select(i => (Ship.ShipType)i)) {
			Boat(type, 10f);
		}
		BoatsManager.instance.researchEffect = ResearchesEffectManager.instance;
		BoatsManager.instance.boatDefaultsails = new List<Texture2D> { new Texture2D(), new Texture2D() };
		AllianceManager.instance.availableFlags = new Sprite[2];
		AllianceManager.instance.availableColors = new[] { Color.red };
	}

	// A stat line as the board's prefab holds it, with its NGUI bars; inactive until filled.
	static ShipLine Line(string name) {
		ShipLine line = Scenes.Panel<ShipLine>(name);
		line.gameObject.SetActive(false);
		foreach (System.Reflection.FieldInfo f in typeof(ShipLine).GetFields().Where(f => f.FieldType == typeof(UISlider))) {
			f.SetValue(line, Child(line.gameObject, f.Name).AddComponent<UISlider>());
		}
		return line;
	}

	// A boat's stat line: its damage and defence with the grid spot it stands on, its
	// rename (letters and digits, 15 at most), its focus, and its abandon once confirmed, which
	// takes it off the harbour and the board. The king cannot be abandoned.
	[Fact]
	public void AShipLineShowsItsStatsRenamesAndAbandonsTheBoat() {
		foreach (string id in new[] { "tacticalformation", "braveheart", "unitedwestand", "spartiatlaw", "assist" }) {
			Player.instance.researches.Add(new Research(id, 0, "research", 0));
		}
		Player.instance.gridPowers.Add(new GridPower(new DatabaseObject().Set("id", "attackSpot").Set("availableLevel", 1)
			.Set("positions", new DatabaseArray().Add(7)).Set("bonus", 20f).Set("malus", 10f)));
		Boats();
		Prefab<ConfirmMessagePopup>("ConfirmPopup");
		Deliver("researchCompleted", "shipYard", 2);
		Deliver("shipCreated", "b1", "gunner", 7);
		BoatGridManager.instance.onRefreshBoatGrid(true);
		List<string> focused = new List<string>();
		Events.instance.FocusCameraOnPointEvent += (point, center, half, noZoom) => focused.Add(point.ToString());

		ShipBoardUI board = new GameObject("ShipBoard").AddComponent<ShipBoardUI>();
		ShipLine line = Line("ShipLine");
		line.shipUnit = BoatGridManager.instance.getAllBoatsInHarbour(false).Single();
		line.researchEffect = ResearchesEffectManager.instance;
		line.battleBoatManager = EngineLoop.Prefab("BattleBoatsManager").AddComponent<BattleBoatsManager>();
		line.gridObject = line.gameObject.AddComponent<UIGrid>();
		line.parentUi = board.gameObject;
		board.lines.Add(line);
		line.gameObject.SetActive(true);
		EngineLoop.Frame();
		Assert.Equal(("12", "-10%", "40", "2.0s"), (line.shipDps.text, line.shipDefense.text, line.shipRange.text, line.shipDpsSpeed.text));
		Assert.Single(line.ship3DRoot.GetComponentsInChildren<BoatModel>());

		line.shipName.text = "Big Boat!! of the Sea";
		line.SendMessage("OnSubmit");
		Assert.Equal("b1,BigBoatoft", Last("changeShipName"));
		line.focusShip();
		Assert.Single(focused);

		line.SendMessage("deleteBoat");
		EngineLoop.Frame();
		GUIManager.instance.currentElements.Last().GetComponent<ConfirmMessagePopup>().confirm();
		Assert.Equal("b1", Last("abandonShip"));
		Assert.Empty(BoatGridManager.instance.getAllBoatsInHarbour(false));
		EngineLoop.Frame();
		Assert.True(line == null);

		ShipLine king = Line("KingLine");
		king.shipUnit = BoatGridManager.instance.getAllBoatsInHarbour(true).Single();
		king.researchEffect = ResearchesEffectManager.instance;
		king.battleBoatManager = EngineLoop.Prefab("BattleBoatsManager").AddComponent<BattleBoatsManager>();
		foreach (string id in new[] { "magiccrown", "whereismymana", "giantcannon", "masterofbalistic", "hostthemainsail", "teamworking", "ironking" }) {
			Player.instance.researches.Add(new Research(id, 0, "research", 0));
		}
		king.gameObject.SetActive(true);
		EngineLoop.Frame();
		king.SendMessage("deleteBoat");
		Assert.Equal(("-", false), (king.rezCounter.text, king.deleteBoatButton.activeSelf));
		Assert.DoesNotContain(GUIManager.instance.currentElements, e => e.name == "ConfirmPopup");
	}

	// A fleet passes an island now and then, one at a time: a captain and his escorts, which
	// the player may break by tapping them; the fleet goes after its time and does not pass again.
	[Fact]
	public void AFleetPassesTheIslandOnceAndItsBoatsBreakUnderTaps() {
		Boats();
		EnvironnementManager.instance.alreadyPlayed = new bool[1];
		GameObject island = new GameObject("Island");
		island.SetActive(false);
		BoatSpawnIsland spawn = island.AddComponent<BoatSpawnIsland>();
		spawn.moveableElement = EngineLoop.Prefab("Fleet");
		spawn.tapToBreakObj = EngineLoop.Prefab("Tap");
		spawn.tapToBreakObj.AddComponent<TapToBreak>();
		spawn.chancePop = 100f;
		spawn.frequencePop = 1f;
		spawn.destroyTime = 5f;
		island.SetActive(true);
		EngineLoop.Seconds(2f);
		Assert.True(EnvironnementManager.instance.boatIsMoving);
		TapToBreak[] boats = island.GetComponentsInChildren<TapToBreak>();
		TapToBreak captain = boats.Single(b => b.type == Ship.ShipType.hero);
		Assert.Equal((10, boats.Length - 1), (captain.life, captain.hudOthers.Count));

		for (int i = 0; i < 10; i++) {
			captain.SendMessage("OnMouseUpAsButton");
		}
		Assert.Equal((0, false), (captain.life, captain.hudAnchor.activeSelf));
		EngineLoop.Seconds(5f);
		Assert.Empty(island.GetComponentsInChildren<TapToBreak>());
		Assert.Equal((false, true), (EnvironnementManager.instance.boatIsMoving, EnvironnementManager.instance.alreadyPlayed[0]));
		EngineLoop.Seconds(3f);
		Assert.False(EnvironnementManager.instance.boatIsMoving);
	}

	// The island's small entries: the merchant opens the daily reward when one waits, the
	// event reward is claimed, the hook opens the friend search, a harbour boat is lent to a friend
	// once.
	[Fact]
	public void TheIslandsSmallEntriesOpenTheirPopupsAndAskTheServer() {
		foreach (string name in new[] { "DailyRewardPopup", "AddFriendPopup" }) {
			GUIManager.instance.uiElements.Add(EngineLoop.Prefab(name));
		}
		MarchandPanel merchant = new GameObject("Merchant").AddComponent<MarchandPanel>();
		merchant.talkMarchand();
		Assert.True(merchant.gameObject.activeSelf);
		Player.instance.dailyRewards = new DailyRewards(new DatabaseObject().Set("dailyRewardProgress", 2));
		merchant.talkMarchand();
		Assert.Equal((false, true), (merchant.gameObject.activeSelf, GUIManager.instance.isUIDisplayed("DailyRewardPopup")));

		SpecialEventPopup eventPrefab = Prefab<SpecialEventPopup>("SpecialEventPopup");
		eventPrefab.sound = EngineLoop.Prefab("Sound");
		GUIManager.instance.displayUIElement("SpecialEventPopup").GetComponent<SpecialEventPopup>().accept();
		Assert.Single(Sent, m => m.Type == "claimEventReward");
		Assert.False(GUIManager.instance.isUIDisplayed("SpecialEventPopup"));

		Prefab<HookPopup>("HookPopup");
		GUIManager.instance.displayUIElement("HookPopup").GetComponent<HookPopup>().hook();
		Assert.Equal((true, false), (GUIManager.instance.isUIDisplayed("AddFriendPopup"), GUIManager.instance.isUIDisplayed("HookPopup")));

		Deliver("shipCreated", "b1", "gunner", 5);
		BoatGridManager.instance.onRefreshBoatGrid(true);
		SelectGiftBoatUI giftPrefab = Prefab<SelectGiftBoatUI>("SelectGiftBoatUI");
		giftPrefab.shipDefaultLine = Scenes.Panel<BoatGiftLine>("GiftLine", true).gameObject;
		SelectGiftBoatUI gift = GUIManager.instance.displayUIElement("SelectGiftBoatUI").GetComponent<SelectGiftBoatUI>();
		gift.friendId = "u2";
		EngineLoop.Frame();
		BoatGiftLine line = gift.shipLineRoot.GetComponentsInChildren<BoatGiftLine>().Single();
		line.giveShip();
		line.giveShip();
		Assert.Equal("b1,u2", Last("giveBoatToFriend"));
		Assert.Single(Sent, m => m.Type == "giveBoatToFriend");
	}

	// The campaign grade shows its cocoballs; a daily reward tile and a finished research button.
	[Fact]
	public void TheIslandsDisplaysFollowThePlayersProgress() {
		Player.instance.userData.maxCampainLevel = 37;
		GameObject go = new GameObject("Cocoballs");
		go.SetActive(false);
		CocoballsDisplayer cocoballs = go.AddComponent<CocoballsDisplayer>();
		cocoballs.cocoballs = Enumerable.Range(0, 5).Select(i => { GameObject c = new GameObject("c" + i); c.SetActive(false); return c; }).ToList();
		cocoballs.particleLight = new GameObject("Light");
		cocoballs.particleHeavy = new GameObject("Heavy");
		cocoballs.particleLight.SetActive(false);
		cocoballs.particleHeavy.SetActive(false);
		go.SetActive(true);
		EngineLoop.Frame();
		Assert.Equal(new[] { true, true, true, false, false }, cocoballs.cocoballs.Select(c => c.activeSelf));
		Assert.Equal((true, false), (cocoballs.particleLight.activeSelf, cocoballs.particleHeavy.activeSelf));

		DailyRewardObject tile = Scenes.Panel<DailyRewardObject>("Day3");
		tile.init(null, 3, "gold", 500, true);
		Assert.Equal(("3", "Popup_DailyReward_Desc_gold500", true, false), (tile.dayCount.text, tile.textInfoPanel.text, tile.finishedObj.activeSelf, tile.cache.activeSelf));

		ResearchButton button = Scenes.Panel<ResearchButton>("ResearchButton");
		button.levelResearchSlider.maxValue = 10f;
		Research backpack = Player.instance.getResearch("backpack");
		backpack.researchLevel = 10;
		button.initResearchDisplay(backpack);
		Assert.Equal((string.Empty, true, 10f), (button.researchCurrentLevel.text, button.finishedObject.activeSelf, button.levelResearchSlider.value));
	}

	static GameObject SpellPrefab(SpellManager.SpellName name) {
		GameObject spell = EngineLoop.Prefab(name.ToString());
		Spell script = spell.AddComponent<Spell>();
		script.spellName = name;
		script.manaCost = 30f;
		return spell;
	}

	// The spell tree: a spell's levels open with the hero's level, each level takes a medal
	// (the hero's level and one, plus those bought), a medal is bought with diamonds, and closing
	// sends the spells' levels.
	[Fact]
	public void TheSpellTreeSpendsMedalsAndSendsTheTemplate() {
		Scenes.Panel<PlayerInfoUI>("PlayerInfoUI");
		SpellTreePopup prefab = Prefab<SpellTreePopup>("SpellTreePopup");
		prefab.spellOffensif = new List<GameObject> { SpellPrefab(SpellManager.SpellName.berserk), SpellPrefab(SpellManager.SpellName.deathlaser) };
		prefab.spellDefensif = new List<GameObject> { SpellPrefab(SpellManager.SpellName.kingshield), SpellPrefab(SpellManager.SpellName.mist) };
		SpellButtonPopup row = Scenes.Panel<SpellButtonPopup>("SpellRow", true);
		row.gameObject.AddComponent<ScrollRectOptimizer>();
		MedalController medal = Scenes.Panel<MedalController>("Medal", true);
		medal.medalOff = medal.gameObject.AddComponent<Animator>();
		row.medalObject = medal.gameObject;
		prefab.defaultSpellObject = row.gameObject;
		prefab.medalBonusParticles = prefab.medalNumber.gameObject.AddComponent<ParticleSystem>();
		prefab.soundBonusBuyed = EngineLoop.Prefab("Sound");
		SpellTreePopup tree = GUIManager.instance.displayUIElement("SpellTreePopup").GetComponent<SpellTreePopup>();
		EngineLoop.Frame();
		Assert.Equal(new[] { 1, 1, 0, 0 }, tree.spellButtons.Select(b => b.maxLevel));
		Assert.Equal(("2/2", "10"), (tree.medalNumber.text, tree.diamondCost.text));

		SpellButtonPopup berserk = tree.spellButtons[0];
		berserk.medals[0].onClickMedal();
		Assert.Equal(("1/2", 1, true), (tree.medalNumber.text, Player.instance.hero.getSpellLevel(0), berserk.medals[0].medalOn.enabled));
		berserk.medals[0].onClickMedal();
		Assert.Equal(("2/2", 0), (tree.medalNumber.text, berserk.currentLevel));
		tree.spellButtons[1].medals[0].onClickMedal();

		tree.getMoreMedals();
		Assert.Single(Sent, m => m.Type == "buyMedal");
		Deliver("bonusMedalsChanged", 1);
		Assert.Equal("2/3", tree.medalNumber.text);
		tree.close();
		Assert.Equal("0,10,4,11,0,1,0,0", Last("changeHeroTemplate"));
		Assert.True(PlayerInfoUI.instance.notificationLevel.activeSelf);
	}
}

// The island's workers as the server places them, on a player with three workers and no building
// work yet.
public class WorkersTests : Scene
{
	static DatabaseObject Worker(string id, float energy) {
		return new DatabaseObject().Set("id", id).Set("energy", energy);
	}

	// A research launched asks the server to place the idle workers who are awake, as many as the
	// building has places; the places granted put them on it.
	[Fact]
	public void AResearchLaunchedTakesTheIdleWorkers() {
		SeedGame();
		PlayerIO.SharedBigDB.Put("Islands", "player1", new DatabaseObject().Set("resources", new DatabaseObject().Set("gold", 500f))
			.Set("researches", new DatabaseArray().Add(new DatabaseObject().Set("id", "townHall").Set("researchLevel", 1)))
			.Set("peasants", new DatabaseArray().Add(Worker("p1", 40f)).Add(Worker("p2", 0f)).Add(Worker("p3", 90f))));
		Scenes.Game();
		Affectable townHall = IslandTests.Building("townHall", Affectable.taskType.None);
		EngineLoop.Frames(12);
		Deliver("researchLaunched", "townHall");
		Assert.Equal(new[] { "p3", "p1" }, Sent.Where(m => m.Type == "affectPeasant" && m.GetString(1) == "townHall").Select(m => m.GetString(0)));
		Deliver("peasantAffected", "p3", "townHall");
		Deliver("peasantAffected", "p1", "townHall");
		Assert.Equal(new[] { "p3", "p1" }, townHall.affected.Select(k => k.id));
		Assert.Null(KoaluManager.instance.koalus.Find(k => k.id == "p2").affectation);

		// A worker bought comes to the island and, with a place freed, goes to work at the next research.
		Deliver("peasantCreated", "p4", "Kiki", 100f);
		Deliver("peasantUnaffected", "p1");
		Deliver("researchLaunched", "townHall");
		Assert.Equal("p4", Sent.Last(m => m.Type == "affectPeasant").GetString(0));
	}
}
