/*
 * Drives the game client's fight menu, campaign map, missions, bottom bar, alliance challenge,
 * leagues and alliance screens against an in-memory BigDB, and checks what each shows, loads and
 * sends. xUnit builds a new instance for every test, so the constructor seeds the same player,
 * island, campaign, missions, league and alliance records each time, starts the Game scene and
 * runs 12 frames before the test body. Each test builds the panels or prefabs it needs with the
 * static helpers below, then calls their public methods and advances EngineLoop by frames or
 * seconds. It asserts on displayed texts, active objects, the loaded scene name and the messages
 * on ServerManager's PlayerIO connection. Tests share state only through singletons such as
 * Player.instance, GUIManager.instance and CombatCreatorManager.instance, which the client fills
 * from the seeded records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The fight menu, the campaign map, missions, the bottom bar, leagues and alliances, as the game client
// runs them on a player of campaign level 5 (stars 3,2,1,3,3) whose friend alice is at level 2; the
// campaign has 8 levels (a door before level 7) and a boss level. Popups are prefabs given to GUIManager.
public class CampaignTests : Scene
{
	public CampaignTests() {
		// The same BigDB is also stored as PlayerIO.SharedBigDB; every Put below writes into it
		// before Scenes.Game starts the client, so the records must be in place before that call.
		BigDB db = PlayerIO.SharedBigDB = new BigDB();
		Scenes.RegisterLevels();
		Scenes.SeedPlayer(db, "player1", "secret");
		// The stars "3,2,1,3,3" sum to 12, under the 20 that the door before level 7 asks for.
		// playerRank 2 is the value the fight test lowers to 1 to see the world battle refused.
		db.Put("Users", "player1", new DatabaseObject().Set("userDisplayName", "player1").Set("tutoStep", 18).Set("playerRank", 2).Set("pvpCombatCount", 3)
			.Set("maxCampainLevel", 5).Set("campainLevelStars", "3,2,1,3,3").Set("playerLevel", 4).Set("currentBundle", "bundle1"));
		// alice's record has maxCampainLevel 2; the map test expects her portrait on the third
		// level object (allLevels[2]) and nowhere else.
		db.Put("Users", "f1", new DatabaseObject().Set("userDisplayName", "alice").Set("maxCampainLevel", 2));
		db.Put("Friendships", "fs1", new DatabaseObject().Set("playerId", "player1").Set("friendId", "f1").Set("friendDisplayName", "alice"));
		// Only townHall, goldMine and warehouse are researched, each at level 1; the league reward
		// is computed from the gold capacity the warehouse gives.
		db.Put("Islands", "player1", new DatabaseObject().Set("resources", new DatabaseObject().Set("gold", 10f).Set("diamond", 50f))
			.Set("researches", new DatabaseArray().Add(Level("townHall", 1)).Add(Level("goldMine", 1)).Add(Level("warehouse", 1))));
		var levels = new DatabaseArray();
		// Levels 1 to 8 loot 100 × n gold, so level 6 shows "600". Only levels 7 and 8 ask for a
		// power force of 500, which is why the advice sends the player to fight level 6.
		for (int n = 1; n <= 8; n++) {
			levels.Add(new DatabaseObject().Set("levelNum", n).Set("lootGold", 100 * n).Set("powerForce", n < 7 ? 0f : 500f));
		}
		// DatabaseArray.Add returns the array, so the ninth entry, levelNum 9990, is appended
		// inline. The posting test expects it to survive after levels 3 and 4 are removed.
		db.Put("References", "CampaignLevels", new DatabaseObject().Set("levels", levels.Add(new DatabaseObject().Set("levelNum", 9990))));
		db.Put("References", "CampaignDoors", new DatabaseObject().Set("doors", new DatabaseArray().Add(new DatabaseObject().Set("level", 7).Set("starsNeeded", 20))));
		// Positions 0 to 5 set the board's order. Only city_addfriend is done and rewarded,
		// city_buildwarehouse is done but unclaimed, and the rest are pending; every mission
		// rewards 5.
		db.Put("ActiveMissions", "player1", new DatabaseObject().Set("missions", new DatabaseArray()
			.Add(Mission("city_addfriend", 0, true, true)).Add(Mission("city_buildwarehouse", 1, true, false)).Add(Mission("combat_winpvp", 2))
			.Add(Mission("city_upgradetownhall", 3)).Add(Mission("combat_buildboat", 4)).Add(Mission("city_buycan", 5))));
		db.Put("PlayerRankings", "player1", new DatabaseObject().Set("leagueID", 4).Set("leagueKey", "L4").Set("totalScore", 50));
		// changeRank 1 and rankReached 2 become "You go up a league" and "Ranked 2nd". The two
		// rewards are the 5 % gold and 10 % gold-and-mana shares the league test checks.
		db.Put("LeagueRewards", "player1", new DatabaseObject().Set("changeRank", 1).Set("rankReached", 2).Set("participationReward", "gold").Set("valuePReward", 5f)
			.Set("rankReward", "goldAndMana").Set("valueRReward", 10f));
		// a1 lists two players and powerRank 3, while a2 has no players and powerRank 1. The
		// alliance list expects a2 first, so it is ordered by powerRank.
		db.Put("Alliances", "a1", new DatabaseObject().Set("name", "Sharks").Set("powerRank", 3).Set("players", new DatabaseArray().Add("player1").Add("u2")));
		db.Put("Alliances", "a2", new DatabaseObject().Set("name", "Pirates").Set("powerRank", 1));
		Scenes.Game();
		// Twelve frames let the Game scene's startup read the seeded records before the
		// constructor goes on.
		EngineLoop.Frames(12);
		Dialogs();
		BuildTips();
	}

	static DatabaseObject Level(string id, int level) {
		return new DatabaseObject().Set("id", id).Set("researchLevel", level);
	}

	/// <summary>
	/// Every mission carries a reward of 5, the "5" that a mission line shows.
	/// </summary>
	static DatabaseObject Mission(string id, int position, bool done = false, bool rewarded = false) {
		return new DatabaseObject().Set("id", id).Set("position", position).Set("isDone", done).Set("isRewarded", rewarded).Set("reward", 5);
	}

	/// <summary>
	/// Takes the last element with that name, so when a popup was displayed twice the newest copy
	/// is read. Enumerable.Last throws if none is shown.
	/// </summary>
	static T Shown<T>(string name) where T : Component {
		return GUIManager.instance.currentElements.Last(e => e.name == name).GetComponent<T>();
	}

	static List<string> Tips() {
		// Returns the titles of the tips under TipPopupManager's help layout, in order, so tests
		// read the newest tip with Last().
		return SocialTests.TipTitles(TipPopupManager.instance.layoutHelp);
	}

	/// <summary>
	/// notificationAttack is switched off here so the fight test can turn it on and see goFight
	/// clear it.
	/// </summary>
	static GameBottomUI BottomBar() {
		GameBottomUI bottom = Scenes.Panel<GameBottomUI>("GameBottomUI");
		bottom.notificationAttack.SetActive(false);
		return bottom;
	}

	/// <summary>
	/// The prefab gets one darkening Image on a WorldImage child. campaignNotif and error start
	/// off, so the test sees the popup turn the notice on and keep the error hidden.
	/// </summary>
	static FightPopup FightMenu() {
		FightPopup prefab = Prefab<FightPopup>("FightPopup");
		prefab.imageDarker = new List<Image> { Fleet.Child(prefab.gameObject, "WorldImage").AddComponent<Image>() };
		prefab.campaignNotif.SetActive(false);
		prefab.error.enabled = false;
		return prefab;
	}

	// The campaign map: a globe of levels Level01.. on a sphere (a level: its collider and icon with
	// its state marks and five friend portraits), the dot prefab of the paths, random battle points of
	// act 1 near level 6, the map's screen and the star rows.
	static LevelController Map(int count, float degrees, out RandomLevelController randoms, out GameObject starRow) {
		// The globe stays inactive while it is filled. Unity delays Awake on components added to
		// an inactive object, so LevelController starts only after dotPoint and angleBetweenPoints
		// are set and every level exists.
		GameObject globe = new GameObject("Globe");
		globe.SetActive(false);
		for (int n = 1; n <= count; n++) {
			GameObject level = Fleet.Child(globe, "Level" + n.ToString("00"));
			level.AddComponent<LevelCollider>();
			level.AddComponent<BoxCollider>();
			ClickOnLevel icon = Scenes.Panel<ClickOnLevel>("Icon");
			icon.transform.SetParent(level.transform, false);
			// Level n's icon sits on a circle of radius 100 at n × degrees. With 10 degrees, level
			// 6 is at 60°, that is (86.6, 50, 0).
			double angle = n * degrees * Math.PI / 180.0;
			icon.transform.position = new Vector3(100f * (float)Math.Sin(angle), 100f * (float)Math.Cos(angle), 0f);
			// Each icon gets five inactive friend portraits, which the map switches on for friends
			// whose progress is on that level.
			icon.friendPicto = Enumerable.Range(0, 5).Select(i => {
				CampaignFriendObject friend = Scenes.Panel<CampaignFriendObject>("Friend" + i);
				friend.transform.SetParent(icon.transform, false);
				friend.gameObject.SetActive(false);
				return friend;
			}).ToList();
			icon.levelParticle.SetActive(false);
			Marks(icon.gameObject);
		}
		// Dot is the inactive template for path points. Marks goes under its first child, Foot
		// (created on the next line), so copies carry the objective, cleared and locked marks as a
		// level does.
		GameObject dot = Fleet.Child(globe, "Dot");
		dot.SetActive(false);
		dot.AddComponent<LevelCollider>();
		Fleet.Child(Fleet.Child(dot, "Foot"), "Print");
		Marks(dot.transform.GetChild(0).gameObject);
		LevelController map = globe.AddComponent<LevelController>();
		map.dotPoint = dot;
		map.angleBetweenPoints = 2f;
		// Activating the globe runs LevelController's startup, which fills allLevels; the random
		// points below read allLevels[5] and need it filled.
		globe.SetActive(true);

		randoms = Build<RandomLevelController>("RandomLevels", out GameObject points);
		randoms.lc = map;
		// Points 1p1 to 1p4 are placed 5, 10, 15 and 20 units along x from level 6's icon. The map
		// test expects only the three nearest to show, easy, medium and hard in that order.
		foreach (int i in new[] { 1, 2, 3, 4 }) {
			RandomLevelCollider point = Fleet.Child(points, "1p" + i).AddComponent<RandomLevelCollider>();
			ClickOnRandomLevel icon = Scenes.Panel<ClickOnRandomLevel>("Icon");
			icon.transform.SetParent(point.transform, false);
			icon.difficultySprites = new[] { new Sprite { name = "easy" }, new Sprite { name = "medium" }, new Sprite { name = "hard" } };
			// allLevels[5] is level 6, and its child 0 is the ClickOnLevel icon added above.
			icon.transform.position = map.allLevels[5].transform.GetChild(0).position + new Vector3(5f * i, 0f, 0f);
			point.gameObject.SetActive(false);
			randoms.allRandomPoints.Add(point);
		}
		// The random points' root is switched on only after the four points are registered in
		// allRandomPoints.
		points.SetActive(true);

		NewSelectMissionUI screen = Scenes.Panel<NewSelectMissionUI>("SelectMissionUI");
		screen.levelController = map;
		// The three Star children are what the screen switches on for a level's stars; level 2
		// with 2 stars gives on, on, off.
		screen.stars = Enumerable.Range(1, 3).Select(i => Fleet.Child(screen.gameObject, "Star" + i)).ToList();
		screen.missionDescRoot.SetActive(false);

		CampainStarsUI stars = Build<CampainStarsUI>("StarsUI", out GameObject starsUI);
		starRow = Fleet.Child(starsUI, "StarRow");
		starRow.AddComponent<UIFollowTarget>();
		// The star row is an inactive template whose three sprites start as "iconstaroff". The map
		// test counts copies beside it, one per level, and their "iconstaron" sprites.
		foreach (int i in new[] { 1, 2, 3 }) {
			Fleet.Child(starRow, i.ToString()).AddComponent<UISprite>().spriteName = "iconstaroff";
		}
		starRow.SetActive(false);
		stars.stars = starRow;
		stars.levelControlleur = map;
		starsUI.SetActive(true);
		return map;
	}

	static void Marks(GameObject parent) {
		foreach (string mark in new[] { "Objective", "Cleared", "Locked" }) {
			Fleet.Child(parent, mark).SetActive(false);
		}
	}

	static string State(LevelCollider level) {
		// Cleared is checked before objective, and a level with neither mark active counts as
		// locked; the Locked mark itself is never read.
		return level.cleared.activeSelf ? "cleared" : level.objective.activeSelf ? "objective" : "locked";
	}

	[Fact]
	public void TheFightButtonChecksTheFleetThenTheMenuLeadsToEachFightMode() {
		GameBottomUI bottom = BottomBar();
		FightMenu();
		Ship hero = Player.instance.ships.Single();
		// With the king parked at the first parking position, goFight shows only the "The king
		// fights" tip and no popup.
		hero.position = Player.firstParkingPosition;
		bottom.goFight();
		Assert.Equal(new[] { "The king fights" }, Tips());
		// Moving the king away lets goFight open the FightPopup; the popup is read after one
		// frame, and refreshPowerForce must be the last message sent.
		hero.position = 4;
		bottom.notificationAttack.SetActive(true);
		bottom.goFight();
		EngineLoop.Frame();
		FightPopup fight = Shown<FightPopup>("FightPopup");
		Assert.True(fight.worldBattleButton.interactable && fight.campaignNotif.activeSelf && !bottom.notificationAttack.activeSelf && !fight.error.enabled);
		Assert.Equal("refreshPowerForce", ServerManager.instance.pioconnection.Sent.Last().Type);

		// Below rank 2 the world battle is refused.
		Player.instance.userData.playerRank = 1;
		fight.fightMulti();
		Assert.Equal("Not yet", Tips().Last());
		// The refused world battle leaves the scene at "Game".
		Assert.Equal("Game", Application.loadedLevelName);

		// The training: the loading screen shows the trainer, then the training battle loads.
		AllianceManager.instance.pirateFlag = new Sprite { name = "pirate" };
		fight.fightTraining();
		AnimLoading loading = GameManager.instance.animLoading;
		Assert.Equal(("pirate", "Trainer", "1", ""), (loading.defenderFanion.sprite.name, loading.defenderName.text, loading.defenderLevel.text, loading.defenderAlliance.text));
		EngineLoop.Frame();
		// After one frame the training has loaded IntroBattle as campaign level 1.
		Assert.Equal(("IntroBattle", 1, true), (Application.loadedLevelName, GameManager.instance.levelAsked, GameManager.instance.campaignMode));
	}

	// Levels made in the editor's level objects are posted in place of the campaign's, where the map
	// reads them at its next load; removing takes them away.
	[Fact]
	public void PostedLevelsReplaceTheCampaignsOnesAndAreRemoved() {
		CombatCreatorManager creator = CombatCreatorManager.instance;
		creator.levelRoot = new GameObject("Levels");
		// Levels 3 and 4 loot 1000 × n, 3000 and 4000, so the posted values are told apart from
		// the seeded 300 and 400. Each has one gunner ship at x 1.5 and z equal to its number.
		foreach (int n in new[] { 3, 4 }) {
			GameObject level = Fleet.Child(creator.levelRoot, "Level0" + n);
			level.AddComponent<CampaignLevelBuilder>().lootGold = 1000 * n;
			CampaignShipBuilder ship = Fleet.Child(level, "Ship").AddComponent<CampaignShipBuilder>();
			(ship.ship.type, ship.transform.position) = (Ship.ShipType.gunner, new Vector3(1.5f, 0f, n));
		}
		(creator.fromLevel, creator.toLevel) = (3, 4);
		creator.StartCoroutinePost();
		// Six seconds give the posting coroutine time to finish before init reloads the campaign.
		EngineLoop.Seconds(6);
		creator.init();
		EngineLoop.Frame();
		// campainLevels[3] is level 4, whose one ship was placed at z 4; it comes back with id
		// "e0".
		CampaignShip posted = creator.campainLevels[3].shipOnTerrain.Single();
		Assert.Equal(new[] { 100, 200, 3000, 4000, 500 }, creator.campainLevels.Take(5).Select(l => l.lootGold));
		Assert.Equal(("e0", Ship.ShipType.gunner, new Vector3(1.5f, 0f, 4f)), (posted.ship.id, posted.ship.type, posted.position));

		creator.removeLevelsToServer();
		EngineLoop.Frame();
		creator.init();
		EngineLoop.Frame();
		// After removal and a reload, levels 3 and 4 are gone and every other entry, 9990
		// included, keeps its order.
		Assert.Equal(new[] { 1, 2, 5, 6, 7, 8, 9990 }, creator.campainLevels.Select(l => l.levelNum));
	}

	[Fact]
	public void TheCampaignMapShowsProgressFriendsStarsAndRandomBattlesAndLaunchesLevels() {
		Build<FightPopup>("FightPopup", out _).fightCampaign();
		EngineLoop.Frame();
		// The campaign button of the fight popup loads the SelectMission scene one frame later;
		// the map is built only after that.
		Assert.Equal("SelectMission", Application.loadedLevelName);
		LevelController map = Map(8, 10f, out RandomLevelController randoms, out GameObject starRow);
		EngineLoop.Frames(4);

		// maxCampainLevel 5 makes levels 1 to 5 cleared, level 6 the objective, and 7 and 8
		// locked.
		Assert.Equal(new[] { "cleared", "cleared", "cleared", "cleared", "cleared", "objective", "locked", "locked" }, map.allLevels.Select(State));
		LevelCollider[] dots = map.GetComponentsInChildren<LevelCollider>().Where(l => l.name.StartsWith("Dot(")).ToArray();
		// The test expects four path dots in each of the seven gaps between eight levels placed 10
		// degrees apart.
		Assert.Equal(7 * 4, dots.Length);
		Assert.Equal(new[] { "alice" }, map.allLevels.SelectMany(l => l.getChild().friendPicto).Where(f => f.gameObject.activeSelf).Select(f => f.username.text));
		Assert.True(map.allLevels[2].getChild().friendPicto[0].gameObject.activeSelf);

		// The map opens on level 6, the next to play, highlighted.
		NewSelectMissionUI screen = NewSelectMissionUI.instance;
		Assert.Equal((6, "Level 6", "600", true), (screen.currentLevel, screen.levelTitle.text, screen.lootGold.text, screen.launchButton.interactable));
		Assert.True(map.allLevels[5].getChild().levelParticle.activeSelf);

		// Stars over the levels, from the player's record.
		List<GameObject> rows = starRow.transform.parent.Cast<Transform>().Select(t => t.gameObject).Where(g => g != starRow).ToList();
		Assert.Equal(8, rows.Count);
		// Each row lights as many stars as the record gives its level, and levels 6 to 8 have
		// none.
		Assert.Equal(new[] { 3, 2, 1, 3, 3, 0, 0, 0 }, rows.Select(r => r.GetComponentsInChildren<UISprite>().Count(s => s.spriteName == "iconstaron")));
		Assert.Equal(map.allLevels[0].transform, rows[0].GetComponent<UIFollowTarget>().target);

		map.allLevels[1].getChild().click();
		// Clicking level 2 updates the screen to that level: loot 200 and two of the three stars.
		Assert.Equal((2, "200"), (screen.currentLevel, screen.lootGold.text));
		Assert.Equal(new[] { true, true, false }, screen.stars.Select(s => s.activeSelf));
		// Level 7 is locked, so selecting it turns the launch button off.
		map.allLevels[6].getChild().click();
		Assert.False(screen.launchButton.interactable);

		// Three random battles near level 6, the nearest easiest.
		Assert.Equal(new[] { "1p1", "1p2", "1p3" }, randoms.activeCollider.Select(r => r.name));
		Assert.Equal(new[] { "easy", "medium", "hard" }, randoms.activeCollider.Select(r => r.crl.imageToSwitch.sprite.name));
		// activeCollider[2] is the third-nearest point, "hard", and clicking it sets difficulty 2
		// and enables launch.
		randoms.activeCollider[2].crl.click();
		Assert.Equal((true, 2, true), (screen.randomLevelSelected, screen.currentDifficulty, screen.launchButton.interactable));
		screen.launch();
		// Launching a random battle records its difficulty and marks the fight as a random
		// campaign one.
		Assert.Equal((2, true), (GameManager.instance.randomDifficulty, CombatCreatorManager.instance.isRandomCampaign));

		// Selecting a normal level again clears isRandomCampaign, and launch loads Battle for
		// level 6 in campaign mode.
		map.allLevels[5].getChild().click();
		screen.launch();
		EngineLoop.Frame();
		Assert.Equal(("Battle", 6, true, false), (Application.loadedLevelName, GameManager.instance.levelAsked, GameManager.instance.campaignMode, CombatCreatorManager.instance.isRandomCampaign));

		// The former level list launches a level named by its object.
		Build<CampainUI>("CampainUI", out _).missionClicked(new GameObject("4"));
		EngineLoop.Frame();
		Assert.Equal(("Battle", 4, GameManager.BattleScene.CAMPAIGN), (Application.loadedLevelName, GameManager.instance.levelAsked, GameManager.instance.battleScene));
	}

	[Fact]
	public void LevelsAreClearedCurrentOrLockedShownUpToTheirCapAndClosedByDoors() {
		var campaign = CombatCreatorManager.instance.campainLevels;
		for (int n = 9; n <= 55; n++) {
			// Inserting at n - 1 puts levels 9 to 55 after level 8 and before the 9990 entry,
			// which ends at index 55.
			campaign.Insert(n - 1, new CampainLevel { levelNum = n });
		}
		// Each pair gives the player's max campaign level and how many of the 55 level objects the
		// map is expected to show.
		foreach ((int max, int shown) in new[] { (10, 46), (47, 48), (50, 55) }) {
			Player.instance.userData.maxCampainLevel = max;
			LevelController map = Map(55, 3f, out _, out _);
			Assert.Equal(shown, map.allLevels.Count(l => l.gameObject.activeSelf));
			// Level max is cleared and the next is the objective. At max 55 there is no next
			// level, so Math.Min picks index 54, level 55 itself, which is cleared.
			Assert.Equal(("cleared", max < 55 ? "objective" : "cleared"), (State(map.allLevels[max - 1]), State(map.allLevels[Math.Min(max, 54)])));
			// Each pass builds a new globe, so the previous one is destroyed first.
			UnityEngine.Object.Destroy(map.gameObject);
		}

		// Level 7 needs 20 stars (the player has 12) and level 8 an island of level 6.
		NewSelectMissionUI screen = Scenes.Panel<NewSelectMissionUI>("SelectMissionUI");
		CombatCreatorManager.instance.campainDoors.Add(new CampaignDoors { level = 8, levelIslandRequired = 6 });
		Player.instance.userData.maxCampainLevel = 7;
		// With max 7 and 12 stars, level 6 is playable, level 7's door needs 20 stars, and level 8
		// needs an island level the player does not have.
		Assert.Equal(new[] { true, false, false }, new[] { 6, 7, 8 }.Select(screen.isPlayable));
		// These stars sum to 20, enough for level 7's door; level 8 stays closed by its island
		// requirement.
		Player.instance.userData.campainLevelStars = "3,3,3,3,3,3,2";
		Assert.Equal(new[] { true, true, false }, new[] { 6, 7, 8 }.Select(screen.isPlayable));
		Player.instance.userData.maxCampainLevel = 5;
		// With max back at 5, level 7 is not playable even with the stars, since it is not the
		// next level.
		Assert.False(screen.isPlayable(7));

		// The campaign's research table: a level's (x, y, z) gives z up to building level x + 1,
		// then z / (level - 1 - x) - y while it stays at 1 or more.
		CampainResearchGenerator generator = new GameObject("Researches").AddComponent<CampainResearchGenerator>();
		generator.allLevels.Add(new Vector3(2f, 1f, 10f));
		Player.instance.researches.Add(new Research("luckyshot", 0, "research", 0) { building = "laboratory", buildingLevel = 2 });
		Player.instance.researches.Add(new Research("pierce", 0, "research", 0) { building = "laboratory", buildingLevel = 5 });
		Player.instance.researches.Add(new Research("dejavu", 0, "research", 0) { building = "commandCenter", buildingLevel = 9 });
		// For (2, 1, 10), luckyshot at building level 2 gets 10. Pierce at 5 gets 10 / (5 - 1 - 2)
		// - 1 = 4. Dejavu at 9 gets 10 / 6 - 1, which is below 1, so 0.
		Assert.Equal(new[] { 10, 4, 0 }, generator.getResearchForLevel(0).Select(r => r.researchLevel));
		// Only one level entry exists, so index 1 has no table and gives null.
		Assert.Null(generator.getResearchForLevel(1));
	}

	// The mission board as its prefab holds it: line and category prefabs, its buttons among the
	// lines, the scroll to jiggle, and combat_buildboat waiting for combat_winpvp.
	static MissionsPopup MissionBoard() {
		MissionsPopup prefab = Prefab<MissionsPopup>("MissionsPopup");
		prefab.gameObject.AddComponent<CanvasGroup>();
		prefab.missionLine = Scenes.Panel<MissionLine>("MissionLine", true).gameObject;
		prefab.missionEndedLine = Scenes.Panel<MissionLine>("MissionEndedLine", true).gameObject;
		prefab.categoryLine = EngineLoop.Prefab("Category");
		Fleet.Child(prefab.categoryLine, "Text").AddComponent<Text>();
		// The advice and ended-missions buttons are moved into rootMission, so they show among the
		// lines in Board's listing.
		prefab.adviceButton.transform.SetParent(prefab.rootMission);
		prefab.viewEndedMissionsButton.transform.SetParent(prefab.rootMission);
		prefab.jiggle = Fleet.Child(prefab.gameObject, "Scroll").AddComponent<JiggleScrollBar>();
		prefab.jiggle.scrollRect = prefab.jiggle.gameObject.AddComponent<ScrollRect>();
		// combat_buildboat is kept off the board until combat_winpvp is done, which is why it
		// never appears in the listings.
		prefab.conditionalMissions = new List<ConditionalMission> { new ConditionalMission { idMission = "buildboat", idPreviousMission = "winpvp" } };
		prefab.notifAdvice.SetActive(false);
		// The board is opened through GUIManager, so the returned component belongs to the
		// displayed copy, not the prefab.
		return GUIManager.instance.displayUIElement("MissionsPopup").GetComponent<MissionsPopup>();
	}

	// What the board shows, in order: its buttons, category titles and missions.
	static List<string> Board(MissionsPopup board) {
		// A child with a MissionLine gives its mission id, a category gives its first Text, and a
		// button gives its object name; inactive children are left out.
		return board.rootMission.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.GetComponent<MissionLine>() != null ? t.GetComponent<MissionLine>().mission.id
			: t.GetComponentInChildren<Text>() != null ? t.GetComponentInChildren<Text>().text : t.name).ToList();
	}

	[Fact]
	public void TheMissionBoardGroupsMissionsClaimsRewardsLeadsToTheirScreenAndAdvises() {
		BottomBar();
		FightMenu();
		Prefab<MissionLine>("MissionInfoPopup");
		MissionsPopup board = MissionBoard();
		EngineLoop.Frame();
		// The unclaimed warehouse mission goes under "Rewards to take", and the three pending
		// missions under "Next". city_addfriend is already rewarded and city_buildwarehouse waits
		// for its claim.
		Assert.Equal(new[] { "adviceButton", "Rewards to take", "city_buildwarehouse", "Next", "combat_winpvp",
			"city_upgradetownhall", "city_buycan", "viewEndedMissionsButton" }, Board(board));
		MissionLine Line(string id) => board.rootMission.GetComponentsInChildren<MissionLine>().Single(l => l.mission.id == id);
		Assert.Equal(new[] { "warehouse", "persoking", "iconcanette" }, new[] { "city_buildwarehouse", "combat_winpvp", "city_buycan" }.Select(id => Line(id).icon.sprite.name));
		MissionLine warehouse = Line("city_buildwarehouse");
		Assert.Equal(("Build the warehouse", "\" Build the warehouse on your island. \"", "5", true, false), (warehouse.title.text, warehouse.RPDesc.text, warehouse.reward.text, warehouse.claimButton.activeSelf, warehouse.viewMoreButton.activeSelf));

		// Claiming sends askRewardMission with the mission id, marks it rewarded, and after a
		// frame the "Rewards to take" group is gone.
		warehouse.claimReward();
		EngineLoop.Frame();
		Assert.Equal("city_buildwarehouse", SocialTests.LastSent("askRewardMission").GetString(0));
		Assert.True(Player.instance.activeMission.Find(m => m.id == "city_buildwarehouse").isRewarded);
		Assert.Equal(new[] { "adviceButton", "Next", "combat_winpvp", "city_upgradetownhall", "city_buycan", "viewEndedMissionsButton" }, Board(board));
		board.showEndedMission();
		// After the advice button, Next and the three pending missions, the Done section lists the
		// rewarded missions, the one just claimed first.
		Assert.Equal(new[] { "Done", "city_buildwarehouse", "city_addfriend" }, Board(board).Skip(5));

		// A can for a worker whose energy is not full: his refill is asked for, and he is shown.
		Deliver("peasantCreated", "p9", "Kiki", 10f);
		KoaluUnit tired = KoaluManager.instance.koalus.Single(k => k.id == "p9");
		tired.hud = new GameObject("KoaluHUD").AddComponent<KoaluHUD>();
		(tired.hud.koalu, tired.hud.energyPanel) = (tired, new GameObject("Energy").AddComponent<KoaluEnergyPanel>());
		(tired.hud.energyPanel.koalu, tired.hud.energyPanel.fullBubble) = (tired, new GameObject("Full"));
		EngineLoop.Frame();
		// The can mission's menu asks the server to refill p9's energy.
		Line("city_buycan").showMenu();
		Assert.Equal(tired.id, SocialTests.LastSent("refillPeasantEnergy").GetString(0));

		Line("combat_winpvp").showDetails();
		Assert.Equal("combat_winpvp", Shown<MissionLine>("MissionInfoPopup").mission.id);
		// The winpvp mission's menu opens the fight popup and closes the board.
		Line("combat_winpvp").showMenu();
		Assert.True(GUIManager.instance.isUIDisplayed("FightPopup") && !GUIManager.instance.isUIDisplayed("MissionsPopup"));

		// Level 6 is within the player's power force: the advice sends him to fight.
		GUIManager.instance.clearUI();
		board = MissionBoard();
		EngineLoop.Frame();
		board.showAdvice();
		// Twenty frames let the board fade to alpha 0 and the NPC dialog appear.
		EngineLoop.Frames(20);
		Assert.Equal(0f, board.GetComponent<CanvasGroup>().alpha);
		Assert.Equal("The campaign is waiting for you. Win its next level!", Shown<Transform>("NPCDialogPopup").GetComponentInChildren<Text>().text);
		GUIManager.instance.hideUIElement("NPCDialogPopup", false, false);
		// Closing the dialog leads, two frames later, to the fight popup the advice points to.
		EngineLoop.Frames(2);
		Assert.True(GUIManager.instance.isUIDisplayed("FightPopup") && !GUIManager.instance.isUIDisplayed("MissionsPopup"));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheBottomBarShowsBadgesBundleAndShieldAtHomeAndTheDuelWhileVisiting() {
		// One unopened and one opened mail give a count of "1".
		NotificationManager.instance.notifications.Add(new Notification("mailReceived", "m1"));
		NotificationManager.instance.notifications.Add(new Notification("mailReceived", "m2") { opened = true });
		GameBottomUI bottom = BottomBar();
		EngineLoop.Frame();
		// The mission badge is lit because city_buildwarehouse is done but unclaimed; the bundle
		// button shows because the player has a currentBundle.
		Assert.Equal((true, "1", true, true), (bottom.notificationMission.activeSelf, bottom.notificationCount.text, bottom.notificationMessages.activeSelf, bottom.bundleButton.activeSelf));
		Assert.Equal((false, true, false), (bottom.shieldObject.activeSelf, bottom.fightButton.activeSelf, bottom.homeButton.activeSelf));
		// A shield ending two hours ahead turns the shield on, and marking every mission rewarded
		// clears the mission badge.
		ServerManager.instance.pioconnection.Deliver("shieldChanged", DateTime.UtcNow.AddHours(2));
		Player.instance.activeMission.ForEach(m => m.isRewarded = true);
		Events.instance.FireActiveMissionReceivedEvent();
		EngineLoop.Frames(2);
		Assert.Equal((true, false), (bottom.shieldObject.activeSelf, bottom.notificationMission.activeSelf));

		SocialManager social = SocialManager.instance;
		(social.isVisitingFriend, social.isMutual, social.playerId, social.haveNotKingOnGrid) = (true, true, "f1", true);
		GameBottomUI visit = BottomBar();
		EngineLoop.Frame();
		Assert.Equal((false, true, true, true, false), (visit.fightButton.activeSelf, visit.homeButton.activeSelf, visit.duelButton.activeSelf, visit.messageFriendButton.activeSelf, visit.bundleButton.activeSelf));
		visit.goDuel();
		// While the visited island has no king on its grid, goDuel only shows the tip.
		Assert.Equal("The king fights", Tips().Last());
		social.haveNotKingOnGrid = false;
		visit.goDuel();
		EngineLoop.Frame();
		// The duel then loads SelectOpponent against f1 and ends the visit.
		Assert.Equal(("SelectOpponent", "f1", false), (Application.loadedLevelName, GameManager.instance.opponentIdAsked, social.isVisitingFriend));
	}

	// The result panel of the alliance challenge, in a popup that a menu of the bottom bar opens.
	static GameObject ChallengeMenu(GameObject popup) {
		return Fleet.Child(Fleet.Child(popup, "Frame"), "Menu");
	}

	[Fact]
	public void EnteringTheIslandShowsTheChallengesProgressThenTheOutcomeOfAChallengeEnded() {
		Player p = Player.instance;
		p.userData.allianceId = "a1";
		// Against goals 10/20/40, scores 30, 45 and 5 reach cups 2, 3 and 0; m2's 45 equals the
		// day's world record.
		p.allianceMissions = new[] { ("m1", 30), ("m2", 45), ("m3", 5) }.Select(m => new AllianceMission { idMission = m.Item1, bronzeGoal = 10, silverGoal = 20, goldGoal = 40, score = m.Item2 }).ToList();
		p.allianceTodayMissions = new[] { ("m1", 0), ("m2", 45), ("m3", 0) }.Select(m => new AllianceTodayMission { idMission = m.Item1, worldRecord = m.Item2 }).ToList();
		(p.dateStartAllianceMission, p.lenghtChallengeInHour, p.challengeId) = (p.getServerTime().AddHours(-20).AddMinutes(1), 24, 3);
		(p.properties.lastChallengeId, p.properties.missionScore) = (3, new[] { 10, 40, 5 });

		MissionResultPopup result = Scenes.Panel<MissionResultPopup>("MissionResultPopup");
		Text[] Texts(string name) => Enumerable.Range(0, 3).Select(i => Fleet.Child(result.gameObject, name + i).AddComponent<Text>()).ToArray();
		(result.missionAlliancePercent, result.WRAnotations) = (Texts("Percent"), Texts("Record"));
		result.missionAllianceCup = Enumerable.Range(0, 3).Select(i => Fleet.Child(result.gameObject, "Cup" + i).AddComponent<Image>()).ToArray();
		Array.ForEach(result.missionAllianceCup, c => c.gameObject.AddComponent<Animation>());
		result.missionAllianceFill = Enumerable.Range(0, 3).Select(i => Fleet.Child(result.gameObject, "Fill" + i).AddComponent<Image>()).ToArray();
		result.missionAllianceSlider = Enumerable.Range(0, 3).Select(i => Fleet.Child(result.gameObject, "Slider" + i).AddComponent<Slider>()).ToArray();
		result.WRRay = Enumerable.Range(0, 3).Select(i => Fleet.Child(result.gameObject, "Ray" + i)).ToArray();
		// Rays and record notes start hidden, so only the leading mission's are expected to turn
		// on.
		Array.ForEach(result.WRRay.Concat(result.WRAnotations.Select(t => t.gameObject)).ToArray(), r => r.SetActive(false));
		result.cupSprites = Enumerable.Range(0, 4).Select(i => new Sprite { name = "cup" + i }).ToArray();
		result.colorFill = new[] { Color.white, Color.red, Color.grey, Color.yellow };
		(result.animClose, result.waitingAnim, result.durationAnim, result.waitingClose) = (Fleet.Child(result.gameObject, "Anim").AddComponent<Animation>(), 0.1f, 0.5f, 30f);
		MissionRewardPopup outcome = Scenes.Panel<MissionRewardPopup>("MissionRewardPopup");
		outcome.animClose = outcome.gameObject.AddComponent<Animation>();
		outcome.waitingClose = 30f;
		foreach (GameObject panel in new[] { outcome.worldRecord, outcome.victory, outcome.champion, outcome.defeat, outcome.banned }) {
			panel.SetActive(false);
		}

		GameBottomUI bottom = BottomBar();
		(bottom.missionMenu, bottom.resultMenu) = (ChallengeMenu(result.gameObject), ChallengeMenu(outcome.gameObject));
		bottom.missionMenu.SetActive(false);
		EngineLoop.Seconds(4);
		// 4 hours left; 10 then 30 points of 10/20/40 are 100 then 250 (50% of the third cup); 40 then
		// 45, the world record, 300 then 400 (the leader); 5 stays at 50.
		Assert.Equal(("4h", true), (result.timeLeft.text, bottom.missionMenu.activeSelf));
		// The timer fills with the elapsed share: 1 - 4/24, about 0.833.
		Assert.Equal(1f - 4f / 24f, result.filledImage.fillAmount, 3);
		Assert.Equal(new[] { "50%", "100%", "50%" }, result.missionAlliancePercent.Select(t => t.text));
		Assert.Equal(new[] { "cup2", "cup3", "cup0" }, result.missionAllianceCup.Select(c => c.sprite.name));
		Assert.Equal(("You are the leader!", true, false), (result.WRAnotations[1].text, result.WRRay[1].activeSelf, result.WRAnotations[2].gameObject.activeSelf));
		Assert.Equal(new[] { 30, 45, 5 }, p.properties.missionScore);
		Assert.True(AllianceManager.instance.missionPopupDisplayed);

		// A new challenge: the last one's outcome, and the scores start again.
		(p.challengeId, p.currentChallengeResult, AllianceManager.instance.missionPopupDisplayed) = (4, AllianceRewardMission.RewardType.CHAMPION, false);
		bottom = BottomBar();
		(bottom.missionMenu, bottom.resultMenu) = (ChallengeMenu(result.gameObject), ChallengeMenu(outcome.gameObject));
		EngineLoop.Seconds(3);
		Assert.Equal((true, "Get the reward", 4), (outcome.champion.activeSelf, outcome.rewardButton.text, p.properties.lastChallengeId));
		// The new challenge resets the stored scores to zero and records 4 as the last challenge.
		Assert.Equal(new[] { 0, 0, 0 }, p.properties.missionScore);
		outcome.close();
		EngineLoop.Frames(2);
		Assert.False(outcome.gameObject.activeSelf);
	}

	[Fact]
	public void TheLeagueShowsItsDivisionAndTheSeasonRewardIsClaimedIntoTheNextLeague() {
		LeagueInfoPopup info = Scenes.Panel<LeagueInfoPopup>("LeagueInfoPopup");
		info.divisions = Enumerable.Range(1, 3).Select(d => Division(info.gameObject, d)).ToArray();
		info.colorDivisionPlayer = Color.yellow;
		GameBottomUI bottom = BottomBar();
		Scenes.Panel<PlayerInfoUI>("PlayerInfoUI");
		ResourcesGUI resources = Scenes.Panel<ResourcesGUI>("ResourcesGUI");
		resources.gainLabels = new[] { "gold", "mana", "diamond" }.Select(id => Fleet.Child(resources.gameObject, id).AddComponent<Text>()).ToList();
		LeagueRewardPopup prefab = Prefab<LeagueRewardPopup>("LeagueRewardPopup");
		(prefab.leagueColor, prefab.colorGrade) = (new[] { Color.red, Color.green, Color.blue }, new[] { Color.red, Color.green, Color.white });
		prefab.mainAnim = Fleet.Child(prefab.gameObject, "Anim").AddComponent<Animation>();
		LeagueRewardPopup reward = GUIManager.instance.displayUIElement("LeagueRewardPopup").GetComponent<LeagueRewardPopup>();
		EngineLoop.Frame();

		// League 4: the second division, its branch II.
		Assert.Equal(new[] { false, true, false }, info.divisions.Select(d => d.activeSelf));
		Assert.Equal(Color.yellow, info.divisions[1].transform.Find("Div2").GetComponent<Image>().color);
		// League 4 is the second league group in leagueColor (green), branch II, going up to
		// branch I.
		Assert.Equal(("League 2 II", Color.green, "League 2 I", "Ranked 2nd"), (reward.leagueText.text, reward.leagueText.color, reward.leagueNextText.text, reward.position.text));
		Assert.Equal(("You go up a league", Color.green), (reward.grade.text, reward.grade.color));

		// 5% of the 5000 gold the warehouse holds for taking part, 10% in gold and mana for the place.
		reward.getReward();
		reward.close();
		EngineLoop.Frame();
		Assert.Equal("claimLeagueReward", ServerManager.instance.pioconnection.Sent.Last().Type);
		// The warehouse holds 5000 gold: 5 % is 250 for taking part, and 10 % is 500 gold and 500
		// mana for the place, so gold shows +750 and mana +500.
		Assert.Equal(new[] { "+750", "+500" }, resources.gainLabels.Take(2).Select(l => l.text));
		Assert.Equal(("cup5", false, true), (PlayerInfoUI.instance.leagueCup.sprite.name, reward.closeButton.activeSelf, GUIManager.instance.isUIDisplayed("LeagueRewardPopup")));
		// The close button stays off until leagueChanged arrives; that message sets league 5 and
		// clears the pending reward.
		ServerManager.instance.pioconnection.Deliver("leagueChanged", 5, "L5");
		EngineLoop.Frames(2);
		Assert.Equal((true, 5, null), (reward.closeButton.activeSelf, Player.instance.currentLeague.leagueID, Player.instance.currentLeagueReward));
		reward.close();
		// After closing, 0.6 seconds pass before the popup is gone and the leaderboard badge is
		// lit.
		EngineLoop.Seconds(0.6f);
		Assert.True(bottom.notificationLeaderboard.activeSelf && !GUIManager.instance.isUIDisplayed("LeagueRewardPopup"));
	}

	static GameObject Division(GameObject parent, int number) {
		GameObject division = Fleet.Child(parent, "Division" + number);
		foreach (int branch in new[] { 1, 2, 3 }) {
			Fleet.Child(division, "Div" + branch).AddComponent<Image>();
		}
		division.SetActive(false);
		return division;
	}

	[Fact]
	public void LeaguesComeInThreeBranchesAndPlacesTakeTheirSuffix() {
		// The expected pairs fit division = id / 3 + 1 and branch Div(3 - id % 3); league 4 gives
		// division 2, Div2.
		foreach ((int league, int division, string branch) in new[] { (0, 1, "Div3"), (5, 2, "Div1"), (7, 3, "Div2") }) {
			Player.instance.currentLeague.leagueID = league;
			LeagueInfoPopup info = Scenes.Panel<LeagueInfoPopup>("LeagueInfoPopup");
			info.divisions = Enumerable.Range(1, 3).Select(d => Division(info.gameObject, d)).ToArray();
			info.colorDivisionPlayer = Color.yellow;
			EngineLoop.Frame();
			Assert.Equal(division, Array.FindIndex(info.divisions, d => d.activeSelf) + 1);
			Assert.Equal(Color.yellow, info.divisions[division - 1].transform.Find(branch).GetComponent<Image>().color);
		}
		LeagueRewardPopup reward = new GameObject("Reward").AddComponent<LeagueRewardPopup>();
		// 11 takes "th" as 4 does, not "st".
		Assert.Equal(new[] { "st", "nd", "rd", "th", "th" }, new[] { "1", "2", "3", "4", "11" }.Select(reward.getSuffixe));
	}

	// The alliance list's popup, with its bar's labels and launch button.
	public static void ChooseArchipelPrefab() {
		ChooseArchipelPopup prefab = Prefab<ChooseArchipelPopup>("ChooseArchipelPopup");
		prefab.archiList = Fleet.Child(prefab.gameObject, "List").AddComponent<UIGrid>();
		foreach (string label in new[] { "IdLabel", "playersNum", "ranking" }) {
			Fleet.Child(prefab.archiBar, label).AddComponent<UILabel>();
		}
		// Each alliance row is a copy of archiBar carrying these three labels and a launch button
		// whose parameter is the alliance id.
		Fleet.Child(prefab.archiBar, "LaunchButton").AddComponent<ButtonMessageParam>();
	}

	[Fact]
	public void AlliancesAreListedJoinedOrCreated() {
		ChooseArchipelPrefab();
		Prefab<CreateArchipelPopup>("CreateArchipelPopup");
		ChooseArchipelPopup choose = GUIManager.instance.displayUIElement("ChooseArchipelPopup").GetComponent<ChooseArchipelPopup>();
		EngineLoop.Frames(3);
		// Rows read id, player count, power rank and launch parameter; a2 with rank 1 comes before
		// a1 with rank 3.
		Assert.Equal(new[] { "a2 0 1 a2", "a1 2 3 a1" }, choose.archiList.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => string.Join(" ",
			new[] { "IdLabel", "playersNum", "ranking" }.Select(l => t.Find(l).GetComponent<UILabel>().text)) + " " + t.Find("LaunchButton").GetComponent<ButtonMessageParam>().paramToSend));
		Assert.Equal(("", false), (choose.callback.text, choose.archiBar.activeSelf));

		choose.join("a1");
		choose.confirm();
		// Confirming the join sends changePlayerAlliance exactly once, with an empty first string
		// and "a1".
		Assert.Equal(1, ServerManager.instance.pioconnection.Sent.Count(m => m.Type == "changePlayerAlliance" && m.GetString(0) == "" && m.GetString(1) == "a1"));
		Assert.False(GUIManager.instance.isUIDisplayed("ChooseArchipelPopup"));
		ServerManager.instance.pioconnection.Deliver("allianceChanged", "a1");
		EngineLoop.Frames(4);
		// The alliance is set only once the server's allianceChanged arrives and four frames have
		// passed.
		Assert.Equal(("a1", "Sharks"), (Player.instance.userData.allianceId, AllianceManager.instance.alliance.name));

		choose = GUIManager.instance.displayUIElement("ChooseArchipelPopup").GetComponent<ChooseArchipelPopup>();
		choose.create();
		CreateArchipelPopup create = Shown<CreateArchipelPopup>("CreateArchipelPopup");
		Assert.False(GUIManager.instance.isUIDisplayed("ChooseArchipelPopup"));
		// This name has 29 characters, over the 20 allowed, so nothing is sent and the callback
		// shows the error.
		create.nameLabel.text = "The Very Long Name Of Krakens";
		create.create();
		Assert.Equal("Name too long, 20 chars max.", create.callback.text);
		create.nameLabel.text = "Krakens";
		create.create();
		Message sent = SocialTests.LastSent("changePlayerAlliance");
		Assert.Equal(("", "Krakens"), (sent.GetString(0), sent.GetString(1)));
	}

	[Fact]
	public void RankChangesShowTheirArrowAndATappedZoneTellsTheTutorial() {
		RankChanges rank = Scenes.Panel<RankChanges>("RankChanges");
		(rank.upArrow.color, rank.downArrow.color) = (Color.green, Color.red);
		rank.updateScore(1590);
		// 1590 is shown as "+1.5K" in the up arrow's color.
		Assert.Equal(("+1.5K", Color.green, true, false), (rank.variation.text, rank.variation.color, rank.upArrow.enabled, rank.downArrow.enabled));
		rank.updateScore(-20);
		Assert.Equal(("-20", Color.red, false, true), (rank.variation.text, rank.variation.color, rank.upArrow.enabled, rank.downArrow.enabled));
		// A zero change with false as the second argument shows no text and no equal arrow;
		// without it, zero lights the equal arrow.
		rank.updateScore(0, false);
		Assert.Equal(("", false), (rank.variation.text, rank.equalArrow.enabled));
		rank.updateScore(0);
		Assert.True(rank.equalArrow.enabled);
		rank.hide();
		Assert.False(rank.equalArrow.enabled || rank.upArrow.enabled || rank.downArrow.enabled);

		TutoIslandRoutine tuto = new GameObject("TutoIslandRoutine").AddComponent<TutoIslandRoutine>();
		// The zone's action reaches the TutoIslandRoutine created just before, though nothing here
		// links the two objects.
		new GameObject("Zone").AddComponent<ClickableZone>().SendMessage("action");
		Assert.True(tuto.zoneClicked);
	}
}
