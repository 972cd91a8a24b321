/*
 * Drives the alliance page, the notification board, the alliance search and the challenge result
 * popup. The data comes from documents the constructor puts into a fresh BigDB before calling
 * SocialTests.Start with alliance a1. Helpers build challenge, combat and mail documents and wire
 * each popup's prefab to small row prefabs and widget arrays. Popups are opened through
 * GUIManager, and EngineLoop frames run before the rows are read back through Rows. The assertions
 * check order, what each row shows, and the messages sent when a row's button is used.
 */
using System;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The alliance page, the notification board and the alliance search, loaded from the backend's rows
// at the game client's start: player1 in alliance a1 with carol (u2), three challenges, the
// members' defences and one attack, two mails, two invitations and some notifications.
public class AlliancePageTests : Scene
{
	public AlliancePageTests() {
		BigDB db = PlayerIO.SharedBigDB = new BigDB();
		// Out of idMission order, as a document may hold them.
		db.Put("AllianceMissions", "a1", new DatabaseObject().Set("missions", new DatabaseArray().Add(Challenge("m3", 300)).Add(Challenge("m1", 30))
			.Add(Challenge("m2", 120).Set("statsUsers", new DatabaseObject().Set("carol", 80).Set("player1", 40)))));
		// For the ladder, m1's first bronze and world record of 900 go to a2, and m2's first
		// bronze goes to a1. m3 has neither.
		db.Put("AllianceTodayMissions", "m1", new DatabaseObject().Set("firstBronze", "a2").Set("idWorldRecord", "a2").Set("worldRecord", 900));
		db.Put("AllianceTodayMissions", "m2", new DatabaseObject().Set("firstBronze", "a1"));
		db.Put("AllianceTodayMissions", "m3", new DatabaseObject());
		// c1: eve attacks player1 three hours ago and loses. c2: dan attacks carol (u2) an hour
		// ago and wins. c3: player1 attacks bob (b1) two hours ago and wins.
		db.Put("Combats", "c1", Fight("e1", "eve", "player1", "player1", 3, false));
		db.Put("Combats", "c2", Fight("e2", "dan", "u2", "carol", 1, true));
		db.Put("Combats", "c3", Fight("player1", "player1", "b1", "bob", 2, true));
		// m1 is carol's unread mail to player1, and m2 is player1's read mail to carol. m3 is
		// between carol and f1, and the board's expected list leaves it out.
		db.Put("Mails", "m1", Mail("u2", "carol", "player1", "player1", 2, false));
		db.Put("Mails", "m2", Mail("player1", "player1", "u2", "carol", 1, true));
		db.Put("Mails", "m3", Mail("u2", "carol", "f1", "alice", 1, false));
		// Each row is an invitation id, the invited user and the alliance. Only i1 and i2 are for
		// player1. allianceName is the alliance id followed by " name".
		foreach (string[] invite in new[] { new[] { "i1", "player1", "a2" }, new[] { "i2", "player1", "a3" }, new[] { "i3", "f1", "a2" } }) {
			db.Put("AllianceInvites", invite[0], new DatabaseObject().Set("userId", invite[1]).Set("allianceId", invite[2]).Set("allianceName", invite[2] + " name"));
		}
		// Each key is userId followed by typeId. opened is true only for rows with a third
		// element, so player1 has two unopened notifications.
		foreach (string[] n in new[] { new[] { "player1", "playerAttacked" }, new[] { "player1", "mailReceived" }, new[] { "player1", "friendGift", "opened" }, new[] { "f1", "mailReceived" } }) {
			db.Put("Notifications", n[0] + n[1], new DatabaseObject().Set("userId", n[0]).Set("typeId", n[1]).Set("opened", n.Length > 2));
		}
		// These are two names starting with Cor, for the search. The keys are lower case while the
		// names are capitalised.
		db.Put("Alliances", "corsairs", new DatabaseObject().Set("name", "Corsairs"));
		db.Put("Alliances", "coral", new DatabaseObject().Set("name", "Coral"));
		SocialTests.Start(db, "a1");
	}

	/// <summary>
	/// Every challenge shares goals of 100, 250 and 500 for bronze, silver and gold. Only the id
	/// and the score differ.
	/// </summary>
	static DatabaseObject Challenge(string id, int score) {
		return new DatabaseObject().Set("idMission", id).Set("bronzeGoal", 100).Set("silverGoal", 250).Set("goldGoal", 500).Set("score", score).Set("rewardType", "diamond");
	}

	/// <summary>
	/// The attacking fleet is one level-7 hero. The outcome moved 100 gold and 50 mana, and the
	/// report below shows the gold as "100".
	/// </summary>
	static DatabaseObject Fight(string attacker, string attackerName, string defender, string defenderName, int hoursAgo, bool win) {
		return new DatabaseObject().Set("attacker", attacker).Set("attackerName", attackerName).Set("defender", defender).Set("defenderName", defenderName)
			.Set("date", DateTime.UtcNow.AddHours(-hoursAgo)).Set("attackerShips", new DatabaseArray().Add(new DatabaseObject().Set("id", "h1").Set("type", "hero").Set("level", 7)))
			.Set("outcome", new DatabaseObject().Set("win", win).Set("rating", 1f).Set("resourcesDelta", new DatabaseArray()
				.Add(new DatabaseObject().Set("id", "gold").Set("quantity", 100f)).Add(new DatabaseObject().Set("id", "mana").Set("quantity", 50f))));
	}

	/// <summary>
	/// Each mail is dated hoursAgo before now, so a smaller hoursAgo makes a newer mail.
	/// </summary>
	static DatabaseObject Mail(string from, string fromName, string to, string toName, int hoursAgo, bool read) {
		return new DatabaseObject().Set("fromUserId", from).Set("fromUserName", fromName).Set("toUserId", to).Set("toUserName", toName)
			.Set("message", "hello " + toName).Set("read", read).Set("dateCreation", DateTime.UtcNow.AddHours(-hoursAgo));
	}

	/// <summary>
	/// Builds count new GameObjects, each holding one T and named after the type plus its index.
	/// These fill a popup's three-slot widget arrays.
	/// </summary>
	static T[] Widgets<T>(int count) where T : Component {
		return Enumerable.Range(0, count).Select(i => new GameObject(typeof(T).Name + i).AddComponent<T>()).ToArray();
	}

	// The alliance popup with the prefab of each of its rows.
	static AlliancePopup OpenAlliancePage() {
		// The prefab and each of its row prefabs are wired before displayUIElement is called, so
		// the popup opened below is built from them.
		AlliancePopup prefab = Prefab<AlliancePopup>("AlliancePopup");
		prefab.ongletsManager = prefab.gameObject.AddComponent<OngletsManager>();
		AllianceMissionLine mission = Prefab<AllianceMissionLine>("MissionLine");
		(mission.firstBronze, mission.firstSilver, mission.firstGold, mission.goalMedal) = (Scenes.Panel<CupController>("b"), Scenes.Panel<CupController>("s"), Scenes.Panel<CupController>("g"), Scenes.Panel<CupController>("goal"));
		(mission.rewardAmountCup, mission.rewardInProgress) = (Widgets<Text>(3), Widgets<CanvasGroup>(3));
		(mission.rewardValidPins, mission.rewardFirstPins) = (Widgets<Text>(3).Select(t => t.gameObject).ToArray(), Widgets<Text>(3).Select(t => t.gameObject).ToArray());
		// There are three medal colours and three of each reward widget, one per medal.
		mission.medalHexaColors = new[] { "CD7F32", "C0C0C0", "FFD700" };
		mission.modelPlayerClassement = Scenes.Panel<MissionClassementObj>("Rank", true).gameObject;
		prefab.missionLine = mission.gameObject;
		prefab.missionLadderLine = Scenes.Panel<AllianceMissionLadderLine>("LadderLine", true).gameObject;
		prefab.combatLine = Scenes.Panel<AllianceCombatLine>("AllianceCombatLine", true).gameObject;
		prefab.inviteLine = Scenes.Panel<AllianceInviteLine>("InviteLine", true).gameObject;
		// The popup is read after three frames, once its rows have been filled.
		Player.instance.resultForMedals = new[] { 10, 20, 30, 5, 6, 7 };
		AlliancePopup popup = GUIManager.instance.displayUIElement("AlliancePopup").GetComponent<AlliancePopup>();
		EngineLoop.Frames(3);
		return popup;
	}

	/// <summary>
	/// Reads only the direct children of root, in sibling order. A child without a T gives null.
	/// </summary>
	static T[] Rows<T>(Transform root) where T : Component {
		return root.Cast<Transform>().Select(t => t.GetComponent<T>()).ToArray();
	}

	[Fact]
	public void TheChallengesAndTheirLadderAreListedAndEnteringTheIslandShowsTheirResult() {
		// There are three of each gauge widget, one per challenge of a1, and four fill colours.
		MissionResultPopup result = Scenes.Panel<MissionResultPopup>("MissionResultPopup");
		(result.missionAlliancePercent, result.missionAllianceCup, result.missionAllianceFill) = (Widgets<Text>(3), Widgets<Image>(3), Widgets<Image>(3));
		(result.missionAllianceSlider, result.WRAnotations, result.colorFill) = (Widgets<Slider>(3), Widgets<Text>(3), new Color[4]);
		result.cupSprites = new[] { "none", "bronze", "silver", "gold" }.Select(n => new Sprite { name = n }).ToArray();
		(result.animClose, result.waitingClose, result.waitingAnim) = (result.gameObject.AddComponent<Animation>(), 60f, 60f);
		GameBottomUI bottom = Scenes.Panel<GameBottomUI>("GameBottomUI");
		// The mission menu is the Menu child of the result popup's Panel. It starts hidden, so the
		// check after three seconds shows it was turned on.
		bottom.missionMenu = Fleet.Child(Fleet.Child(result.gameObject, "Panel"), "Menu");
		bottom.missionMenu.SetActive(false);
		EngineLoop.Seconds(3f);
		// The percentages below are progress within the current medal step. 30 of bronze's 100 is
		// 30%. 120 is 20 of the 150 from bronze to silver, 13%. 300 is 50 of the 250 from silver
		// to gold, 20%.
		Assert.True(bottom.missionMenu.activeSelf && AllianceManager.instance.missionPopupDisplayed);
		// A first result: each gauge starts at its own score.
		Assert.Equal(new[] { "30%", "13%", "20%" }, result.missionAlliancePercent.Select(t => t.text));

		AlliancePopup popup = OpenAlliancePage();
		AllianceMissionLine[] challenges = Rows<AllianceMissionLine>(popup.missionRoot);
		// Challenges are listed in idMission order m1, m2, m3, even though the document holds m3
		// first.
		Assert.Equal(new[] { "30", "120", "300" }, challenges.Select(l => l.currentObjective.text));
		// The second row is m2. Its ranking puts carol's 80 above player1's 40, and the row keeps
		// the popup as its master.
		Assert.Equal((popup, "1. carol 80"), (challenges[1].master, challenges[1].userClassementItems[0].rank.text + " " + challenges[1].userClassementItems[0].name.text + " " + challenges[1].userClassementItems[0].score.text));
		Assert.Equal(new[] { "Pirates Pirates", "Sharks - - -", "- - - - - -" }, Rows<AllianceMissionLadderLine>(popup.missionLadderRoot).Select(l => l.allianceBronze.text + " " + l.allianceWR.text));
	}

	[Fact]
	public void TheAlliancePageListsTheMembersDefencesAndAvengesOne() {
		AlliancePopup popup = OpenAlliancePage();
		AllianceCombatLine[] combats = Rows<AllianceCombatLine>(popup.combatRoot);
		// Only members' defences are listed, newest first: c2 from an hour ago, then c1. c3 is
		// player1's own attack and is not listed.
		Assert.Equal(new[] { "carol was attacked dan", "player1 was attacked eve" }, combats.Select(l => l.playerAttacked.text + " " + l.playerAttacker.text));
		// Since player1 is the current player, that defence offers a help request instead of
		// revenge.
		Assert.True(combats[1].askHelp.activeSelf && !combats[1].revengeButton.activeSelf);
		combats[0].revenge();
		EngineLoop.Frame();
		// Avenging c2 loads SelectOpponent with dan's id e2 as the opponent, c2 as the combat, and
		// the alliance revenge flag set.
		Assert.Equal(("SelectOpponent", "e2", "c2", true), (Application.loadedLevelName, GameManager.instance.opponentIdAsked, GameManager.instance.revengeCombatId, GameManager.instance.isAllianceRevenge));
	}

	[Fact]
	public void ViewMoreOnAnInvitationShowsThatAlliancesChallengesAndDefences() {
		// Adds a2's documents: one challenge scoring 75 and one member, b1.
		PlayerIO.SharedBigDB.Put("AllianceMissions", "a2", new DatabaseObject().Set("missions", new DatabaseArray().Add(Challenge("m1", 75))));
		PlayerIO.SharedBigDB.Put("Alliances", "a2", new DatabaseObject().Set("name", "Pirates").Set("colorHexa", "FF0000").Set("pictoIndex", 0).Set("players", new DatabaseArray().Add("b1")));
		AlliancePopup own = OpenAlliancePage();
		Rows<AllianceInviteLine>(own.inviteRoot)[0].viewMore();
		EngineLoop.Frames(6);
		// The alliance opened by view more is the last element GUIManager shows.
		AlliancePopup popup = GUIManager.instance.currentElements.Last().GetComponent<AlliancePopup>();
		Assert.Equal(new[] { "75" }, Rows<AllianceMissionLine>(popup.missionRoot).Select(l => l.currentObjective.text));
		Assert.Equal(new[] { "Pirates Pirates" }, Rows<AllianceMissionLadderLine>(popup.missionLadderRoot).Select(l => l.allianceBronze.text + " " + l.allianceWR.text));
		// a2's member b1 defended in c3, so that is a2's only defence. Another alliance's page
		// lists no invitations, and nothing is logged as an error.
		Assert.Equal(new[] { "bob was attacked player1" }, Rows<AllianceCombatLine>(popup.combatRoot).Select(l => l.playerAttacked.text + " " + l.playerAttacker.text));
		Assert.Empty(Rows<AllianceInviteLine>(popup.inviteRoot));
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void TheAlliancePageListsThePlayersInvitationsToAcceptOrDecline() {
		AlliancePopup popup = OpenAlliancePage();
		AllianceInviteLine[] invites = Rows<AllianceInviteLine>(popup.inviteRoot);
		// Only player1's invitations are listed, since i3 is for f1.
		Assert.Equal(new[] { "a2 name", "a3 name" }, invites.Select(l => l.allianceName.text));
		invites[0].accept();
		invites[1].decline();
		EngineLoop.Frame();
		// Accept and decline each send answerAllianceInvite with the alliance id and true or
		// false. Both rows then leave the page.
		Assert.Equal(new[] { "a2,True", "a3,False" }, Sent.Where(m => m.Type == "answerAllianceInvite").Select(m => m.GetString(0) + "," + m.GetBoolean(1)));
		Assert.Empty(Rows<AllianceInviteLine>(popup.inviteRoot));
	}

	/// <summary>
	/// Wires the board's mail and combat row prefabs, then runs four frames before the lists are
	/// read.
	/// </summary>
	static NotificationBoardUI OpenBoard() {
		NotificationBoardUI prefab = Prefab<NotificationBoardUI>("NotificationBoardUI");
		prefab.messageLine = Scenes.Panel<MessageLine>("MessageLine", true).gameObject;
		prefab.combatLine = Scenes.Panel<CombatLine>("CombatLine", true).gameObject;
		NotificationBoardUI board = GUIManager.instance.displayUIElement("NotificationBoardUI").GetComponent<NotificationBoardUI>();
		EngineLoop.Frames(4);
		return board;
	}

	[Fact]
	public void TheBoardListsTheMailsAndOneIsReadOnce() {
		Prefab<WriteOrReadMessagePopup>("MessagePopup");
		NotificationBoardUI board = OpenBoard();
		MessageLine[] mails = Rows<MessageLine>(board.messageRoot);
		// Mails are newest first. m2, sent by player1, is titled with its recipient, while m1
		// shows its sender.
		Assert.Equal(new[] { "To carol hello carol", "carol hello player1" }, mails.Select(l => l.title.text + " " + l.messageShort.text));
		Assert.Equal(board, mails[1].master);
		// read is called twice, yet only one mailRead is sent, carrying m1.
		mails[1].read();
		mails[1].read();
		Assert.Equal("m1", Sent.Single(m => m.Type == "mailRead").GetString(0));
	}

	[Fact]
	public void TheBoardListsThePlayersAttacksAndDefencesAndOpensTheirReports() {
		// The report needs its army grid and its ally object, and the ally object starts hidden.
		CombatResumePopup resume = Prefab<CombatResumePopup>("CombatResumePopup");
		resume.armyGrid = Fleet.Child(resume.gameObject, "Army").AddComponent<UIGrid>();
		resume.specialAllyArmyObject = Fleet.Child(resume.gameObject, "Ally").AddComponent<BoatCombatResumeObject>();
		resume.specialAllyArmyObject.gameObject.SetActive(false);
		NotificationBoardUI board = OpenBoard();
		CombatLine[] combats = Rows<CombatLine>(board.combatRoot);
		// player1's combats are listed newest first: c3, two hours ago, where player1 attacked,
		// then c1, three hours ago.
		Assert.Equal(new[] { "bob True", "eve False" }, combats.Select(l => l.playerAttacker.text + " " + l.playerIsAttacker));
		combats[1].openNotif();
		EngineLoop.Frames(3);
		CombatResumePopup shown = GUIManager.instance.currentElements.Last().GetComponent<CombatResumePopup>();
		// The defence report names eve and shows the 100 gold from c1's resources.
		Assert.Equal(("c1", "eve", "100"), (shown.combatID, shown.namePlayer.text, shown.gold.text));
		Assert.True(shown.mainPanel.activeSelf && !shown.loadingPanel.activeSelf && !shown.defeatPanel.activeSelf);

		// The player's own attack on bob, won: the report shows his victory.
		combats[0].openNotif();
		EngineLoop.Frames(3);
		shown = GUIManager.instance.currentElements.Last().GetComponent<CombatResumePopup>();
		Assert.Equal(("c3", true, false), (shown.combatID, shown.victoryPanel.activeSelf, shown.defeatPanel.activeSelf));
	}

	[Fact]
	public void TheBottomBarCountsTheUnopenedNotifications() {
		GameBottomUI bottom = Scenes.Panel<GameBottomUI>("GameBottomUI");
		EngineLoop.Frame();
		// Only player1's two unopened rows are counted. The opened friendGift and f1's row are
		// not.
		Assert.Equal(("2", true), (bottom.notificationCount.text, bottom.notificationMessages.activeSelf));
	}

	[Fact]
	public void AnAllianceSearchListsTheNamesStartingSoAndAnEmptyOneListsThemAll() {
		CampaignTests.ChooseArchipelPrefab();
		ChooseArchipelPopup choose = GUIManager.instance.displayUIElement("ChooseArchipelPopup").GetComponent<ChooseArchipelPopup>();
		EngineLoop.Frames(3);
		foreach (string word in new[] { "Cor", "" }) {
			choose.searchWord.text = word;
			choose.OnSubmit();
			EngineLoop.Frames(2);
			// "Cor" lists the two alliances whose names start that way, regardless of case. An
			// empty word lists a2 and a1 as well.
			Assert.Equal(word == "" ? new[] { "coral", "corsairs", "a2", "a1" } : new[] { "coral", "corsairs" },
				choose.archiList.transform.Cast<Transform>().Select(t => t.name));
		}
	}
}
