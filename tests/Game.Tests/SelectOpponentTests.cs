/*
 * Drives each PvP entry point of GameManager.goToSelectOpponent through the SelectOpponent scene
 * into Battle, then checks what CombatCreatorManager kept about the rival. The constructor starts
 * the game and gives CombatCreatorManager a standard enemy hero taken from a Fleet grid. It also
 * seeds BigDB with rival u2: a Users row, league 3 in PlayerRankings and three ships in Boats.
 * Screen and Fight are the two steps the tests share, and Screen runs first so that Fight has a
 * screen to launch. Tests that wait on the server put a Deliver of opponentFound between them.
 */
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using Xunit;

// PvP battles as the game starts them: a move to the opponent screen (GameManager.goToSelectOpponent,
// as the duel, revenge, world battle and random battle buttons call it), the rival loaded from BigDB
// or named by the server's reply, then the screen's launch.
public class SelectOpponentTests : Scene
{
	public SelectOpponentTests() {
		StartGame();
		Fleet fleet = new Fleet();
		fleet.Grid(("h0", 4));
		// The enemy hero template is the hero of a one-entry grid; the alliance test later reads
		// this object's BoatModel to give the rival's king a sail.
		CombatCreatorManager.instance.standardBadHero = fleet.boats[Ship.ShipType.hero];
		PlayerIO.SharedBigDB.Put("Users", "u2", new DatabaseObject().Set("userDisplayName", "rival"));
		PlayerIO.SharedBigDB.Put("PlayerRankings", "u2", new DatabaseObject().Set("leagueID", 3));
		// The three ships of u2 are a level 3 hero named Blackbeard at position 4 and two level 1
		// gunners. Fight returns their names sorted, so the tests compare against Blackbeard,
		// Bold, Brave in that order.
		PlayerIO.SharedBigDB.Put("Boats", "u2", new DatabaseObject().Set("ships", new DatabaseArray()
			.Add(new DatabaseObject().Set("id", "k2").Set("type", "hero").Set("level", 3).Set("position", 4).Set("name", "Blackbeard"))
			.Add(new DatabaseObject().Set("id", "r1").Set("type", "gunner").Set("level", 1).Set("position", 2).Set("name", "Brave"))
			.Add(new DatabaseObject().Set("id", "r2").Set("type", "gunner").Set("level", 1).Set("position", 3).Set("name", "Bold"))));
	}

	/// <summary>
	/// Runs the move and gives the scene load six frames. The test fails unless SelectOpponent is
	/// the loaded level before the screen is looked up.
	/// </summary>
	static SelectOpponentUI Screen(System.Action move) {
		move();
		EngineLoop.Frames(6);
		Assert.Equal("SelectOpponent", Application.loadedLevelName);
		return Object.FindObjectOfType<SelectOpponentUI>();
	}

	// The screen's launch, then the battle's names of the rival's boats.
	static string[] Fight(SelectOpponentUI screen) {
		// Six frames let the Battle level load and the battle start. Any entry in Debug.errors
		// fails the test even when the battle did start.
		screen.launch();
		EngineLoop.Frames(6);
		Assert.Equal("Battle", Application.loadedLevelName);
		Assert.True(BattleBoatsManager.instance.battleStarted);
		Assert.Empty(Debug.errors);
		// Enemy ships are named and sorted, so the result does not depend on the order in which
		// they were spawned.
		return BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Enemy, true).Select(b => b.ship.name).OrderBy(n => n).ToArray();
	}

	[Fact]
	public void ADuelShowsTheRivalAndFightsHisFleet() {
		SelectOpponentUI screen = Screen(() => GameManager.instance.goToSelectOpponent("u2"));
		Assert.Equal("rival", screen.opponentName.text);
		// There is one BoatUnit per ship of the rival's Boats row, so the screen shows his fleet
		// before the launch.
		Assert.Equal(3, Object.FindObjectsOfType<BoatUnit>().Length);
		Assert.Equal(new[] { "Blackbeard", "Bold", "Brave" }, Fight(screen));
		CombatCreatorManager creator = CombatCreatorManager.instance;
		// League 3 comes from the PlayerRankings row. A duel by id is not a revenge, a bot or a
		// random campaign.
		Assert.Equal(("rival", 3, true, false, false, false), (creator.bot.user.userDisplayName, creator.bot.league, creator.isDuel, creator.isARevenge, creator.isABot, creator.isRandomCampaign));
	}

	[Fact]
	public void AnAllianceRevengeTellsTheServerItsRivalAndCombatAtTheBattlesEnd() {
		// As an alliance's combat row's revenge sets it.
		GameManager.instance.isAllianceRevenge = true;
		// The second argument is the combat being avenged, and it ends up as the bot's
		// fromCombatId.
		Fight(Screen(() => GameManager.instance.goToSelectOpponent("u2", "c7")));
		CombatCreatorManager creator = CombatCreatorManager.instance;
		Assert.Equal(("c7", true, false), (creator.bot.fromCombatId, creator.isARevenge, creator.isDuel));
		BattleBoatsManager.instance.gameOver(true);
		Message sent = SocialTests.LastSent("endCombat");
		// endCombat carries the rival at index 5 and the combat at index 6. The two booleans at
		// indexes 7 and 8 are read as false and true here.
		Assert.Equal(("u2", "c7", false, true), (sent.GetString(5), sent.GetString(6), sent.GetBoolean(7), sent.GetBoolean(8)));
		// The battle's end clears the flag that was set before the move.
		Assert.False(GameManager.instance.isAllianceRevenge);
	}

	[Fact]
	public void ARivalInAnAllianceSailsUnderItsColourAndFlag() {
		// Rewriting u2 puts the rival in faction 2 and alliance a2. The a2 colour FF0000 and picto
		// 4 are what the assertions expect on the creator and on the king's sails.
		PlayerIO.SharedBigDB.Put("Users", "u2", new DatabaseObject().Set("userDisplayName", "rival").Set("factionId", 2).Set("allianceId", "a2"));
		PlayerIO.SharedBigDB.Put("Alliances", "a2", new DatabaseObject().Set("name", "Pirates").Set("colorHexa", "FF0000").Set("pictoIndex", 4));
		BoatModel model = CombatCreatorManager.instance.standardBadHero.GetComponentInChildren<BoatModel>(true);
		// The template has no sail renderer of its own, so one is added for the colour check to
		// read.
		model.sails = new Renderer[] { model.gameObject.AddComponent<MeshRenderer>() };
		Fight(Screen(() => GameManager.instance.goToSelectOpponent("u2")));
		CombatCreatorManager creator = CombatCreatorManager.instance;
		Assert.Equal((2, true, 4), (creator.factionOpponent, creator.getAnAlliance, creator.pictoIndex));
		ShipData king = BattleBoatsManager.instance.findBoats(TeamLayerManager.Hostility.Enemy, true).Single(b => b.ship.type == Ship.ShipType.hero);
		// FF0000 from the alliance row becomes Color.red on the first sail's material.
		Assert.Equal(Color.red, king.GetComponentInChildren<BoatModel>().sails[0].material.color);
	}

	[Fact]
	public void ARandomCampaignBattleFightsTheLevelTheServerMade() {
		// This is the level the server made, with difficulty 2 and the player as attacker; the
		// reply below names it rl1.
		PlayerIO.SharedBigDB.Put("RandomCampainLevels", "rl1", new DatabaseObject().Set("difficulty", 2).Set("attackerName", "player1"));
		// With an empty rival and combat and a difficulty of 2, the client sends a findOpponent
		// whose only value is 2.
		SelectOpponentUI screen = Screen(() => GameManager.instance.goToSelectOpponent("", "", 2));
		Assert.Equal("2", Last("findOpponent"));
		Deliver("opponentFound", "u2", "rl1");
		EngineLoop.Frames(4);
		// In a random campaign the screen shows the hero's ship name, Blackbeard, not the display
		// name rival.
		Assert.Equal("Blackbeard", screen.opponentName.text);
		Assert.Equal(3, Fight(screen).Length);
		CombatCreatorManager creator = CombatCreatorManager.instance;
		Assert.Equal((true, 2, "Blackbeard"), (creator.isRandomCampaign, creator.bot.randomLevel.difficulty, creator.randomHeroName));
	}

	[Fact]
	public void AWorldBattleStartsOnceTheServerNamesTheRival() {
		SelectOpponentUI screen = Screen(() => GameManager.instance.goToSelectOpponent());
		// With no arguments findOpponent carries -1, and the rival is only known once
		// opponentFound is delivered.
		Assert.Equal("-1", Last("findOpponent"));
		Deliver("opponentFound", "u2");
		EngineLoop.Frames(4);
		Assert.Equal(3, Fight(screen).Length);
		CombatCreatorManager creator = CombatCreatorManager.instance;
		// The rival named by the server is loaded from BigDB like a duel's, but none of the duel,
		// revenge or random campaign flags is set.
		Assert.Equal(("rival", false, false, false), (creator.bot.user.userDisplayName, creator.isDuel, creator.isARevenge, creator.isRandomCampaign));
	}

	[Fact]
	public void AnUnknownRivalStartsNoBattle() {
		// No Users row exists for nobody.
		SelectOpponentUI screen = Screen(() => GameManager.instance.goToSelectOpponent("nobody"));
		screen.launch();
		EngineLoop.Frames(3);
		// The launch leaves the level unchanged and the name empty, since no bot user was loaded.
		Assert.Equal(("SelectOpponent", ""), (Application.loadedLevelName, screen.opponentName.text));
		Assert.Null(CombatCreatorManager.instance.bot.user);
	}

	[Fact]
	public void ABombardedRivalShipSinksBeforeTheFight() {
		SelectOpponentUI screen = Screen(() => GameManager.instance.goToSelectOpponent("u2"));
		BombardableComponent[] targets = Object.FindObjectsOfType<BombardableComponent>();
		// Only the two gunners are bombardable; the hero is not among the targets.
		Assert.Equal(2, targets.Length);
		BombardableComponent brave = targets.Single(t => t.GetComponent<ShipData>().ship.name == "Brave");
		Transform agent = brave.GetComponent<BoatUnit>().agentManager.transform;
		brave.OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
		// Two seconds of frames let the clicked ship sink. Its agent ends below y = -1, and its
		// name is missing from the battle's enemy names.
		EngineLoop.Seconds(2f);
		Assert.True(agent.position.y < -1f);
		Assert.Equal(new[] { "Blackbeard", "Bold" }, Fight(screen));
	}
}
