/*
 * Tests that drive the end of a battle through the running game. The constructor stores three
 * league rankings, loads the game, registers a hand-built report popup and places the hero and a
 * level-1 gunner on the grid through the shared Fleet helper. Each battle test fights a campaign
 * or PvP battle, reads the endCombat message the client sent, then writes the server's Combats
 * record and delivers its combatOutcome message before checking the report's texts, stars and boat
 * rows. The last two tests check a history row and its loaded report, and the loot multipliers the
 * roulette items apply.
 */
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The end of a battle as the game runs it: a battle fought to its end (BattleTests' Fleet), its result
// sent, the report opened, the server's outcome (a Combats document and its message) delivered.
public class EndBattleTests : Scene
{
	/// <summary>
	/// Built in the constructor and used by the campaign test to set up the level and start it.
	/// </summary>
	readonly Fleet fleet;

	public EndBattleTests() {
		SeedGame();
		// Scores 130, 120 and 100 make player1 second of three, which the PvP test reads as rank
		// "2." with "120 pts".
		PlayerIO.SharedBigDB.Put("PlayerRankings", "player1", Ranking(120));
		PlayerIO.SharedBigDB.Put("PlayerRankings", "u2", Ranking(130));
		PlayerIO.SharedBigDB.Put("PlayerRankings", "u3", Ranking(100));
		Scenes.Game();
		EngineLoop.Frames(12);
		Dialogs();
		fleet = new Fleet();
		// Insert at index 0, not Add, so the hand-built report sits ahead of any element already
		// registered.
		GUIManager.instance.uiElements.Insert(0, Popup().gameObject);
		// Level 1 with 150 xp: the campaign outcome's 180 xp for g1 is what yields the 30 xp won
		// and the 0.9 slider checked later.
		Player.instance.ships.Add(new Ship { id = "g1", type = Ship.ShipType.gunner, level = 1, xp = 150, position = 3, alive = true });
		fleet.Grid(("h0", 4), ("g1", 3));
	}

	/// <summary>
	/// Every player gets the same league; only the score differs, so rank depends on points alone.
	/// </summary>
	static DatabaseObject Ranking(int points) {
		return new DatabaseObject().Set("leagueID", 4).Set("leagueKey", "L4").Set("totalScore", points);
	}

	// The report as its prefab holds it: its panels and texts (Scenes.Panel), three stars, the hero's
	// row, a row prefab for the army, the roulette's panel with three reels, particles and badges.
	public static EndBattlePopup Popup() {
		EndBattlePopup popup = Scenes.Panel<EndBattlePopup>("EndBattlePopup", true);
		GameObject go = popup.gameObject;
		// One-second count-ups finish well inside the three or six seconds the tests advance
		// before reading gold, mana and xp.
		popup.timeDisplayLoot = popup.timeDisplayXP = 1f;
		popup.stars = Enumerable.Range(1, 3).Select(i => Fleet.Child(go, "Star" + i)).ToList();
		popup.rouletteRewardDisplay = Enumerable.Range(1, 3).Select(i => Fleet.Child(go, "Reward" + i)).ToArray();
		// One Image per reward display, so the two arrays stay aligned by index with the three
		// reels.
		popup.rouletteRewardImage = popup.rouletteRewardDisplay.Select(r => r.AddComponent<Image>()).ToArray();
		popup.heroBoatObject = Row("HeroRow");
		popup.heroBoatObject.transform.SetParent(go.transform);
		popup.armyModelObject = Row("BoatRow").gameObject;
		popup.goldParticle = Fleet.Child(go, "GoldParticle").AddComponent<ParticleSystem>();
		popup.manaParticle = Fleet.Child(go, "ManaParticle").AddComponent<ParticleSystem>();
		popup.xpParticle = Fleet.Child(go, "XpParticle").AddComponent<ParticleSystem>();
		popup.diamondRessources = Fleet.Child(go, "Diamonds").AddComponent<CanvasGroup>();
		popup.buoyRessources = Fleet.Child(go, "Buoys").AddComponent<CanvasGroup>();
		popup.leaguePointText.gameObject.AddComponent<CanvasGroup>();
		Fleet.Child(popup.leagueRankText.gameObject, "RankUp").SetActive(false);
		popup.roulette = Fleet.Child(popup.roulettePanel, "Roulette").AddComponent<EndBattleRoulette>();
		popup.roulette.popup = popup;
		// With one turn before stopping and every reel at speed 4, the roulette settles within the
		// seconds a test advances.
		popup.roulette.turnsBeforeStop = 1;
		foreach (int id in new[] { 1, 2, 3 }) {
			CallTurnEnd reel = Fleet.Child(popup.roulette.gameObject, "Reel" + id).AddComponent<CallTurnEnd>();
			(reel.ID, reel.currentSpeed, reel.endBattleRoulette) = (id, 4f, popup.roulette);
		}
		// Everything the report reveals later starts inactive, so an assertion that it is active
		// shows the popup itself turned it on.
		foreach (GameObject hidden in popup.rouletteRewardDisplay.Concat(new[] { popup.roulettePanel, popup.bonusPanel, popup.animationRankUp, popup.animationLevelUp })) {
			hidden.SetActive(false);
		}
		return popup;
	}

	static EndBattleBoatObject Row(string name) {
		EndBattleBoatObject row = Scenes.Panel<EndBattleBoatObject>(name, true);
		// Each row needs a decoration child; the four marks start off so tests can tell which ones
		// the popup switched on.
		row.decoration = Fleet.Child(row.gameObject, "Deco").AddComponent<DecorationController46>();
		foreach (GameObject mark in new[] { row.levelUpEffect, row.newMedal, row.rezEffect, row.tradingPact }) {
			mark.SetActive(false);
		}
		return row;
	}

	/// <summary>
	/// One shipsUsed or shipsLost entry; callers add "alive" false for a sunk boat.
	/// </summary>
	static DatabaseObject Boat(string id, string type, int level, int xp) {
		return new DatabaseObject().Set("id", id).Set("type", type).Set("level", level).Set("xp", xp);
	}

	// The server's record of the fight, then its message.
	static void Outcome(string combatId, string promoted, DatabaseObject outcome) {
		// The message carries only the combat id and the promoted boat's id; the outcome itself
		// lives only in this stored document.
		PlayerIO.SharedBigDB.Put("Combats", combatId, new DatabaseObject().Set("attacker", "player1").Set("date", System.DateTime.UtcNow).Set("outcome", outcome));
		ServerManager.instance.pioconnection.Deliver("combatOutcome", combatId, promoted);
	}

	static EndBattlePopup Report() {
		// Single throws when no report or more than one is displayed, so each caller also checks
		// that exactly one is open.
		return GUIManager.instance.currentElements.Single(e => e.name == "EndBattlePopup").GetComponent<EndBattlePopup>();
	}

	/// <summary>
	/// Builds a DatabaseArray from mixed values; anything that is not a DatabaseObject or a bool is
	/// cast to string, so an int here would throw. With no arguments the array is empty.
	/// </summary>
	static DatabaseArray Array(params object[] values) {
		var array = new DatabaseArray();
		foreach (object v in values) {
			if (v is DatabaseObject o) {
				array.Add(o);
			} else if (v is bool b) {
				array.Add(b);
			} else {
				array.Add((string)v);
			}
		}
		return array;
	}

	[Fact]
	public void AWonCampaignBattleIsReportedWithItsLootXpAndBoatsThenGoesHomeOrToTheFinale() {
		fleet.Level(1, "ATTACK", Fleet.Enemy("e1", "gunner", 0, 80));
		fleet.GoToCampaign(1);
		// Sixty seconds lets the one-enemy fight run to its end and the report open.
		EngineLoop.Seconds(60);
		Message sent = SocialTests.LastSent("endCombat");
		// Index 3 names the boat lost, empty here; the PvP test reads "g1" there once the gunner
		// has sunk.
		Assert.Equal((true, "", 1), (sent.GetBoolean(0), sent.GetString(3), sent.GetInt(4)));
		EndBattlePopup popup = Report();
		// Before the outcome arrives the report shows the opponent but no gold yet.
		Assert.Equal(("Victory", "Level 1", "0"), (popup.labelVictory.text, popup.opponentName.text, popup.goldText.text));
		Assert.False(popup.leagueRank.activeSelf);

		// Rating 0.7 gives two of three stars; the promoted id "g1" is the boat whose trading-pact
		// mark shows.
		Outcome("c1", "g1", new DatabaseObject().Set("win", true).Set("rating", 0.7f)
			.Set("resourcesDelta", Array(new DatabaseObject().Set("id", "gold").Set("quantity", 300f), new DatabaseObject().Set("id", "mana").Set("quantity", 50f)))
			.Set("shipsUsed", Array(Boat("h0", "hero", 2, 50), Boat("g1", "gunner", 1, 180))));
		EngineLoop.Seconds(3);
		Assert.Equal(("300", "50"), (popup.goldText.text, popup.manaText.text));
		Assert.Equal(new[] { true, true, false }, popup.stars.Select(s => s.activeSelf));
		EndBattleBoatObject hero = popup.heroBoatObject, gunner = popup.armyRoot.GetComponentInChildren<EndBattleBoatObject>();
		// The hero won 200 xp to level 2 and 50 into it (a 400 step); the gunner 30 to 180 of 200.
		Assert.Equal((250, "lvl 2", 0.125f, true), (hero.xpWon, hero.levelText.text, hero.xpSlider.value, hero.newMedal.activeSelf));
		Assert.Equal((30, "lvl 1", 0.9f, true), (gunner.xpWon, gunner.levelText.text, gunner.xpSlider.value, gunner.tradingPact.activeSelf));
		// The player's own ship list takes the hero's new level and xp from shipsUsed.
		Assert.Equal((2, 50), (Player.instance.ships.Find(s => s.id == "h0").level, Player.instance.ships.Find(s => s.id == "h0").xp));
		Assert.False(popup.emptyObject.activeSelf || popup.continuePanel.activeSelf || popup.bonusPanel.activeSelf);

		// The last level's win plays the finale instead of going home.
		GameObject finale = EngineLoop.Prefab("Generique");
		new GameObject("Cutscenes").AddComponent<CutsceneContener>().cutscenes.Add(finale);
		// Level 50 plays the finale cutscene registered above; level 1 instead loads the Game
		// scene again.
		GameManager.instance.levelAsked = 50;
		popup.home();
		Assert.NotNull(GameObject.Find("Generique(Clone)"));
		GameManager.instance.levelAsked = 1;
		popup.home();
		EngineLoop.Frames(3);
		Assert.Equal("Game", Application.loadedLevelName);
		// The whole flow must run without logging an error.
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void APvpReportCountsLeaguePointsAndAppliesTheRouletteRewardsThenGoesToTheNextOpponent() {
		// A bot opponent with no boats, named "rival", which the report shows as the opponent's
		// name.
		CombatCreatorManager.instance.bot = new Opponent { user = new User(new DatabaseObject().Set("userDisplayName", "rival")), boats = new UserBoats(new DatabaseObject()) };
		GameManager.instance.goToSelectOpponent();
		EngineLoop.Frame();
		GameManager.instance.goToBattle(0);
		EngineLoop.Frames(5);
		// The three rankings stored in the constructor are all loaded for the league display.
		Assert.Equal(3, BattleBoatsManager.instance.currentRankings.Count);
		// The gunner sinks: the fight is won by the hero alone.
		BattleBoatsManager.instance.notifyDeadBoat(BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Friendly, false).First(b => b.ship.id == "g1"));
		EngineLoop.Seconds(2.5f);
		Assert.Equal("g1", SocialTests.LastSent("endCombat").GetString(3));
		EndBattlePopup popup = Report();
		Assert.Equal(("rival", "2.", "120 pts"), (popup.opponentName.text, popup.leagueRankText.text, popup.leaguePointText.text));

		// Launched before the outcome exists: the claim is only sent once the outcome has been
		// delivered a few frames later.
		popup.launchRoulette();
		Outcome("c2", "", new DatabaseObject().Set("win", true).Set("rating", 1f).Set("leaguePointsWon", 20f)
			.Set("resourcesDelta", Array(new DatabaseObject().Set("id", "gold").Set("quantity", 200f), new DatabaseObject().Set("id", "mana").Set("quantity", 100f)))
			.Set("bonusIds", Array("DoubleGold", "DoubleXP", "RezBoat")).Set("doubleBonus", Array(false, true, false))
			.Set("shipsUsed", Array(Boat("h0", "hero", 1, 40), Boat("g1", "gunner", 1, 150).Set("alive", false))));
		EngineLoop.Frames(3);
		Assert.Equal(0, SocialTests.LastSent("claimRoulette").GetInt(0));
		// The claimed string's third field, g1, lines up with RezBoat, the third bonus id.
		ServerManager.instance.pioconnection.Deliver("rouletteClaimed", 0, ",,g1");
		EngineLoop.Seconds(6);

		// 200 gold doubled; 40 xp, doubled twice; the sunk gunner revived; 120 + 20 points pass u2.
		Assert.Equal(("400", "100"), (popup.goldText.text, popup.manaText.text));
		Assert.True(popup.rouletteRewardDisplay.All(r => r.activeSelf));
		// 40 xp times two for DoubleXP, times two again for its doubleBonus flag at index 1, gives
		// 160.
		Assert.Equal(160, popup.heroBoatObject.xpWon);
		EndBattleBoatObject gunner = popup.armyRoot.GetComponentInChildren<EndBattleBoatObject>();
		Assert.Equal((true, false), (gunner.rezEffect.activeSelf, gunner.deadButton.activeSelf));
		// 120 + 20 = 140 passes u2's 130, so rank becomes "1." and the rank-up animation plays.
		Assert.Equal(("1.", "140 pts", true), (popup.leagueRankText.text, popup.leaguePointText.text, popup.animationRankUp.activeSelf));

		// From a PvP report, continuing goes to SelectOpponent rather than back to Game.
		popup.continueHome();
		EngineLoop.Frame();
		Assert.Equal("SelectOpponent", Application.loadedLevelName);
		Assert.Empty(Debug.errors);
	}

	// A roulette opened once the outcome is in is claimed then, once.
	[Fact]
	public void ARouletteOpenedAfterTheOutcomeIsClaimedOnce() {
		CombatCreatorManager.instance.bot = new Opponent { user = new User(new DatabaseObject().Set("userDisplayName", "rival")), boats = new UserBoats(new DatabaseObject()) };
		GameManager.instance.goToSelectOpponent();
		EngineLoop.Frame();
		GameManager.instance.goToBattle(0);
		EngineLoop.Frames(5);
		BattleBoatsManager.instance.notifyDeadBoat(BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Friendly, false).First(b => b.ship.id == "g1"));
		EngineLoop.Seconds(2.5f);
		Outcome("c3", "", new DatabaseObject().Set("win", true).Set("rating", 1f).Set("resourcesDelta", Array())
			.Set("bonusIds", Array("DoubleGold", "DoubleXP", "DoubleMana")).Set("doubleBonus", Array(false, false, false)).Set("shipsUsed", Array()));
		EngineLoop.Frames(3);
		Assert.DoesNotContain(Sent, m => m.Type == "claimRoulette");
		Report().launchRoulette();
		Report().launchRoulette();
		Assert.Single(Sent, m => m.Type == "claimRoulette");
	}

	[Fact]
	public void AHistoryRowShowsAFightAndAvengesItAndTheDefenceReportIsLoadedById() {
		// Player1 defended against u9 three hours ago and lost; s2 sank, and a1 is an ally that
		// the report places in its own slot.
		PlayerIO.SharedBigDB.Put("Combats", "c7", new DatabaseObject().Set("attacker", "u9").Set("attackerName", "bob").Set("defenderName", "player1")
			.Set("date", System.DateTime.UtcNow.AddHours(-3)).Set("goldSteal", 120f).Set("manaSteal", 30f).Set("video", 12)
			.Set("attackerShips", Array(Boat("h9", "hero", 7, 0)))
			.Set("outcome", new DatabaseObject().Set("win", true).Set("rating", 0.7f).Set("lotteryItemId", "DoubleGold")
				.Set("resourcesDelta", Array(new DatabaseObject().Set("id", "gold").Set("quantity", 120f), new DatabaseObject().Set("id", "mana").Set("quantity", 30f)))
				.Set("shipsUsed", Array(Boat("h9", "hero", 7, 0), Boat("s1", "gunner", 3, 0), Boat("s2", "artillerie", 2, 0).Set("alive", false), Boat("a1", "ally", 1, 0)))
				.Set("shipsLost", Array(Boat("s2", "artillerie", 2, 0)))));
		Combat combat = null;
		// The handler captures the combat loaded for c7; the history rows are built only after the
		// frames below, so by then it is set.
		Events.instance.CombatLoadedEvent += c => combat = c;
		CombatResumePopup report = Scenes.Panel<CombatResumePopup>("CombatResumePopup");
		report.combatID = "c7";
		report.armyGrid = Fleet.Child(report.gameObject, "Grid").AddComponent<UIGrid>();
		report.armyObject = Scenes.Panel<BoatCombatResumeObject>("ArmyBoat", true).gameObject;
		report.specialAllyArmyObject = Scenes.Panel<BoatCombatResumeObject>("Ally");
		EngineLoop.Frames(3);
		// The attacker won: the defence was lost.
		Assert.Equal((false, true, true, "bob", "120", "7"), (report.loadingPanel.activeSelf, report.mainPanel.activeSelf, report.defeatPanel.activeSelf, report.namePlayer.text, report.gold.text, report.heroLevel.text));
		BoatCombatResumeObject[] army = report.armyGrid.GetComponentsInChildren<BoatCombatResumeObject>();
		// Hero and ally are left out of the army grid; only s2, listed in shipsLost, shows its
		// cross.
		Assert.Equal(new[] { "gunner 3 False", "artillerie 2 True" }, army.Select(b => b.icon.spriteName + " " + b.level.text + " " + b.lostCross.activeSelf));
		Assert.Equal(("a1", true), (report.specialAllyArmyObject.ship.id, report.specialAllyArmyObject.alive));

		// With video enabled and a video id stored, the defended row shows its video button.
		EveryplayManager.instance.everyplayEnabled = true;
		// Within this test Row names this local function, hiding the static Row above.
		CombatLine Row(bool attacker) {
			CombatLine row = Scenes.Panel<CombatLine>("CombatLine");
			(row.combat, row.playerIsAttacker, row.victoryColor, row.defeatColor) = (combat, attacker, Color.green, Color.red);
			GameObject tile = EngineLoop.Prefab("Tile");
			GameObject image = Fleet.Child(tile, "BoatImage");
			image.AddComponent<Image>();
			Fleet.Child(image, "Decoration").AddComponent<DecorationController46>();
			Fleet.Child(image, "Cross");
			row.shipObject = tile;
			foreach (Image star in new[] { row.star1, row.star2, row.star3 }) {
				star.gameObject.SetActive(false);
			}
			return row;
		}
		CombatLine defended = Row(false), attacked = Row(true);
		EngineLoop.Frame();
		// The defender sees the stolen 120 gold and 30 mana as losses, and the age from the stored
		// date.
		Assert.Equal(("bob", "(lvl 7)", "Defeat", Color.red, "-120", "-30", "3h ago"), (defended.playerAttacker.text, defended.herolvl.text, defended.result.text, defended.result.color, defended.goldVal.text, defended.manaVal.text, defended.date.text));
		Assert.Equal(new[] { true, true, false }, new[] { defended.star1, defended.star2, defended.star3 }.Select(s => s.gameObject.activeSelf));
		Assert.Equal(new[] { "2 False", "3 True", "14 False" }, defended.rootGrid.transform.Cast<Transform>().Select(t => t.name + " " + t.Find("BoatImage/Cross").gameObject.activeSelf));
		// The attacker's row shows his loot with the roulette's item (gold doubled).
		Assert.Equal(("player1", "Victory", "240", "30"), (attacked.playerAttacker.text, attacked.result.text, attacked.goldVal.text, attacked.manaVal.text));

		Assert.True(defended.videoButton.activeSelf);
		defended.viewVideo();
		// Viewing hides the button until WasClosed shows it again.
		Assert.False(defended.videoButton.activeSelf);
		defended.WasClosed();
		Assert.True(defended.videoButton.activeSelf);

		Player.instance.ships.RemoveAll(s => s.id == "g1");
		defended.revenge();
		EngineLoop.Frame();
		// Revenge loads SelectOpponent with the attacker's id and the combat id it avenges.
		Assert.Equal(("SelectOpponent", "u9", "c7"), (Application.loadedLevelName, GameManager.instance.opponentIdAsked, GameManager.instance.revengeCombatId));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheRouletteMultipliesTheLootOfTheHistoryByItsItem() {
		// A bare CombatLine is enough: the adjust methods read only the outcome passed in.
		var line = new GameObject("Line").AddComponent<CombatLine>();
		var outcome = new CombatOutcome(new DatabaseObject());
		// Base loot is 200 gold and 300 mana; the 1000 items raise them to 220 and 330, and
		// DoubleXP leaves both unchanged.
		var expected = new (EndBattleRoulette.ItemRoulette item, double gold, double mana)[] {
			(EndBattleRoulette.ItemRoulette.None, 200, 300), (EndBattleRoulette.ItemRoulette.AllDouble, 400, 600), (EndBattleRoulette.ItemRoulette.AllQuintuple, 1000, 1500),
			(EndBattleRoulette.ItemRoulette.DoubleGold, 400, 300), (EndBattleRoulette.ItemRoulette.QuintupleGold, 1000, 300), (EndBattleRoulette.ItemRoulette.Gold1000, 220, 300),
			(EndBattleRoulette.ItemRoulette.DoubleMana, 200, 600), (EndBattleRoulette.ItemRoulette.QuintupleMana, 200, 1500), (EndBattleRoulette.ItemRoulette.Mana1000, 200, 330),
			(EndBattleRoulette.ItemRoulette.DoubleXP, 200, 300) };
		foreach (var e in expected) {
			outcome.lotteryItemId = e.item;
			// Rounded because the adjusted amounts are doubles.
			Assert.Equal((e.gold, e.mana), (System.Math.Round(line.adjustGoldWithRoulette(outcome, 200)), System.Math.Round(line.adjustManaWithRoulette(outcome, 300))));
		}
	}
}
