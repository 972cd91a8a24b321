/*
 * Exercises the game client's social screens against a BigDB that Scene.Start seeds. Each test
 * builds the panel or row it needs through Scenes.Panel and fills the prefabs and component
 * references a scene would hold. It then drives that panel with direct calls, delivered server
 * messages and engine frames. What the client sends is read back from the connection's Sent list
 * through LastSent, and tips are read from the TipPopupManager layouts through TipTitles; both
 * helpers are public so other test classes can use them. Rows the client reads from BigDB are put
 * there before the panel that reads them is built or the reply that triggers the read is
 * delivered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game client's social side: friends, chat, alliance rows, mailbox and factions, on a player in
// alliance a1 (with carol) who has alice as a friend; the backend's rows are put in BigDB.
public class SocialTests : Scene
{
	public SocialTests() {
		// Each test gets a fresh BigDB, with the player in alliance a1. This makes carol his
		// fellow member and alice, in a2, only a friend.
		Start(PlayerIO.SharedBigDB = new BigDB(), "a1");
	}

	public static List<string> TipTitles(Transform layout) {
		// Each child of the layout must carry a TipPopup, and the titles come out in child order.
		return layout.Cast<Transform>().Select(t => t.GetComponent<TipPopup>().title.text).ToList();
	}

	public static Message LastSent(string type) {
		// Returns the newest message of that type; Enumerable.Last throws when none was sent,
		// which fails the test.
		return ServerManager.instance.pioconnection.Sent.Last(m => m.Type == type);
	}

	static DatabaseObject Gift(string giver, string reciever, DateTime date, bool combatDone) {
		// Builds a BoatGifts row in which a level 3 gunner s9 is lent from giver to reciever on
		// that date, with a reward of 100 gold.
		return new DatabaseObject().Set("giverUserId", giver).Set("recieverUserId", reciever).Set("giftDate", date).Set("combatDone", combatDone)
			.Set("rewardType", "gold").Set("rewardAmount", 100).Set("ship", new DatabaseObject().Set("id", "s9").Set("type", "gunner").Set("level", 3));
	}

	// The friend list popup and its row prefab.
	static FriendListUI FriendList() {
		// The row prefab is filled as the scene holds it: AFK colours and hour steps, buttons for
		// the lent and received ships, and their decorations.
		FriendLine line = Scenes.Panel<FriendLine>("FriendLine", true);
		line.gameObject.AddComponent<CanvasGroup>();
		line.gameObject.AddComponent<ScrollRectOptimizer>();
		line.colorForAFK = new[] { Color.green, Color.yellow, Color.red };
		line.afkStepInHours = new[] { 0, 24, 24, 72 };
		line.boatSent = line.contenerSent.AddComponent<ResearchButton>();
		line.boatReceived = line.contenerAsk.AddComponent<ResearchButton>();
		line.sentShipDeco = line.contenerSent.AddComponent<DecorationController46>();
		line.receivedShipDeco = line.contenerAsk.AddComponent<DecorationController46>();
		FriendListUI list = Scenes.Panel<FriendListUI>("FriendListPopup");
		list.defaultFriendLine = line.gameObject;
		list.onglets = new GameObject("Tabs").AddComponent<OngletsManager>();
		return list;
	}

	[Fact]
	public void TheFriendListShowsStatusLentShipsAndRewardsAndDeletes() {
		// Gifts last 60 minutes here. g1, lent by alice 20 minutes ago, has about 40 minutes left,
		// so its timer starts with 39m once the frames have run. g2, lent by the player two hours
		// ago, is over and pays +100 gold.
		Player.instance.boatGiftDurationInMinutes = 60;
		Player.instance.properties.setPinsKey("FriendPopup");
		PlayerIO.SharedBigDB.Put("BoatGifts", "g1", Gift("f1", "player1", Now.AddMinutes(-20), false));
		PlayerIO.SharedBigDB.Put("BoatGifts", "g2", Gift("player1", "f1", Now.AddHours(-2), true));
		FriendListUI list = FriendList();
		EngineLoop.Frames(6);

		FriendLine alice = list.friendListRoot.GetComponentInChildren<FriendLine>();
		// alice's lastDisconnect, set two hours before Now, gives the Seen 2 hours ago text.
		Assert.Equal(("alice", "Seen 2 hours ago"), (alice.friendName.text, alice.lastConnection.text));
		// Only g1 has the player as reciever, so it is the single gift from friends.
		Assert.Equal("player1", Player.instance.giftsFromMyFriends.Single().recieverUserId);
		Assert.StartsWith("39m", alice.receivedShipTimer.text);
		Assert.Equal(("+100", true), (alice.goldPriceReward.text, alice.rewardGoldButton.activeSelf));
		// carol is the alliance's other member; the player has no row of his own.
		Assert.Equal("carol", list.allianceFriendListRoot.GetComponentInChildren<FriendLine>().friendship.friendDisplayName);
		// alice's alliance a2 has colour FF0000.
		Assert.Equal(Color.red, alice.friendship.allianceColor);

		alice.askHelp();
		alice.claimReward();
		Assert.Equal("f1", LastSent("askHelp").GetString(0));
		Assert.Equal("g2", LastSent("claimBoatGiftReward").GetString(0));
		// One frame lets the server's reply for g2 be handled.
		ServerManager.instance.pioconnection.Deliver("boatGiftRewardClaimed", "g2", 0, 0);
		EngineLoop.Frame();
		// The lending time is over: the ship is back and another can be lent.
		Assert.Null(alice.giftSent);
		Assert.True(alice.sendHelpButton.activeSelf);

		// Confirming the delete sends deleteFriendship with alice's id, and after six frames her
		// row is gone from the list.
		alice.confirm();
		EngineLoop.Frames(6);
		Assert.Equal("f1", LastSent("deleteFriendship").GetString(0));
		Assert.Null(list.friendListRoot.GetComponentInChildren<FriendLine>());
	}

	[Fact]
	public void AFriendAddedByNameJoinsTheList() {
		// The panel is built, given one frame to start, and then the name is typed and submitted.
		AddFriendByNameGUI add = Scenes.Panel<AddFriendByNameGUI>("AddFriendPopup");
		EngineLoop.Frame();
		add.friendName.text = "bob";
		add.OnSubmit();
		Assert.Equal("bob", LastSent("addFriendshipFromDisplayName").GetString(0));
		// While the reply is awaited, the wait indicator replaces the add button.
		Assert.True(add.callbackWait.activeSelf && !add.addButton.activeSelf);

		// The friendAdded reply only carries the name, and the friendship list afterwards holds
		// bob, so his Users and Friendships rows are put before the reply.
		PlayerIO.SharedBigDB.Put("Users", "b1", new DatabaseObject().Set("userDisplayName", "bob"));
		PlayerIO.SharedBigDB.Put("Friendships", "fs2", new DatabaseObject().Set("playerId", "player1").Set("friendId", "b1").Set("friendDisplayName", "bob"));
		ServerManager.instance.pioconnection.Deliver("friendAdded", "bob");
		EngineLoop.Frames(3);
		Assert.Equal(new[] { "alice", "bob" }, SocialManager.instance.friendships.Select(f => f.friendDisplayName));
		Assert.True(add.addButton.activeSelf && !add.callbackWait.activeSelf);
		// Once bob joins, the button comes back and the name field is emptied.
		Assert.Equal(string.Empty, add.friendName.text);
	}

	[Fact]
	public void TheShipLentShowsWhoLentIt() {
		Player.instance.boatGiftDurationInMinutes = 60;
		PlayerIO.SharedBigDB.Put("BoatGifts", "g1", Gift("f1", "player1", Now.AddMinutes(-20), false));
		PlayerIO.SharedBigDB.Put("BoatGifts", "g3", Gift("u2", "player1", Now.AddMinutes(-10), false));
		// The gifts to the player are loaded before the grid is built, and one frame lets the load
		// answer.
		ServerManager.instance.loadGiftsFromMyFriends("player1", gifts => { });
		EngineLoop.Frame();
		FriendBoatController controller = Scenes.Panel<FriendBoatController>("FriendBoat");
		FriendBoatGrid grid = new GameObject("FriendBoatGrid").AddComponent<FriendBoatGrid>();
		grid.friendBoatController = controller;
		EngineLoop.Frame();
		// g1 from alice 20 minutes ago and g3 from carol 10 minutes ago make two gifts; carol is
		// the one shown first.
		Assert.Equal((2, "carol"), (controller.giftCount, controller.username.text));
		// carol's alliance a1 has picto 1 and colour 0000FF, so the controller shows flag1, from
		// the flags set in Start, tinted blue.
		Assert.Equal(("flag1", Color.blue), (controller.fanion.sprite.name, controller.fanion.color));

		// alice plays on Facebook too: her picture replaces her flag, here and on the campaign map.
		FB.Friends["7"] = "Alice Liddell";
		// alice's friendship row has friendFacebookId fb7, matching the map object's id; her
		// Facebook picture is named 7.
		SocialManager.instance.facebookInitAndLogin();
		CampaignFriendObject onMap = Scenes.Panel<CampaignFriendObject>("CampaignFriend");
		onMap.id = "fb7";
		onMap.texture = onMap.gameObject.AddComponent<RawImage>();
		// Moving on from carol shows alice and makes g1 the grid's gift.
		controller.nextFriend();
		Assert.Equal(("alice", "g1"), (controller.username.text, grid.actualBoatGift.id));
		Assert.True(controller.friendPic.gameObject.activeSelf && !controller.fanion.gameObject.activeSelf);
		// The campaign map object with id fb7 takes the picture named 7 and hides its flag.
		Assert.Equal(("7", false), (onMap.texture.texture.name, onMap.flagSprite.enabled));
	}

	// The chat panel as the island's scene held it, with a row prefab and a style per row type.
	static ChatUI Chat() {
		ChatUI chat = Scenes.Panel<ChatUI>("ChatUI");
		// One prefab serves for both chat rows and reward rows.
		chat.chatObject = chat.rewardObject = Scenes.Panel<ChatObject>("ChatObject", true).gameObject;
		chat.connectedObject = EngineLoop.Prefab("Connected");
		chat.connectedObject.AddComponent<Text>();
		// There is one style per ChatType: only SELF and NORMAL rows show the sender's name, and
		// SELF rows are yellow, which the chat test reads on the player's own line.
		chat.actions = Enum.GetValues(typeof(ChatTypeAction.ChatType)).Cast<ChatTypeAction.ChatType>().Select(t => new ChatTypeAction {
			typeAction = t, displayName = t == ChatTypeAction.ChatType.SELF || t == ChatTypeAction.ChatType.NORMAL,
			actionColor = t == ChatTypeAction.ChatType.SELF ? Color.yellow : Color.white }).ToList();
		chat.allianceScrollRect = chat.gameObject.AddComponent<ScrollRect>();
		chat.animation = chat.gameObject.AddComponent<Animation>();
		chat.cg = chat.gameObject.AddComponent<CanvasGroup>();
		chat.buttonAlliance.gameObject.AddComponent<Image>();
		chat.buttonGeneral.gameObject.AddComponent<Image>();
		return chat;
	}

	static List<string> Rows(Transform parent) {
		// Returns the message texts of a chat parent's rows in child order; every child must carry
		// a ChatObject.
		return parent.Cast<Transform>().Select(t => t.GetComponent<ChatObject>().chatMessage.text).ToList();
	}

	[Fact]
	public void ChatShowsTheAllianceAndGeneralChatsAndSends() {
		BuildTips();
		ChatUI chat = Chat();
		EngineLoop.Frames(2);
		// Before any message arrives, the general chat holds only the rules row.
		Assert.Equal(new[] { "Be kind: insults are masked and can be reported." }, Rows(chat.chatGeneralParent));
		Connection c = ServerManager.instance.pioconnection;
		c.Deliver("allianceChat", "carol", "hello", Now);
		c.Deliver("userConnected", "u2", "carol", Now);
		c.Deliver("allianceAction", "askrevenge", "carol|dan|eve", Now);
		// One generalChat delivery carries two rows as triples of sender, text and date: dan's and
		// the player's own. The assertions read dan's alliance Pirates, flag0 and red from his
		// sender field.
		c.Deliver("generalChat", "dan|0|FF0000|Pirates", "yo", Now, "player1", "hey", Now);
		// 0.3 s of frames lets all four deliveries be shown.
		EngineLoop.Seconds(0.3f);
		// The newest row is the last.
		Assert.Equal(new[] { "hello", " - Carol is online", " - Carol asks the alliance to avenge dan against eve" }, Rows(chat.chatAllianceParent));
		// The counter reads 2 after these deliveries. carol's connection also adds her name to the
		// connected list and shows a notification tip.
		Assert.Equal(("2", "Carol"), (chat.bulleCount.text, chat.connectedAllianceParent.GetChild(0).GetComponent<Text>().text));
		Assert.Equal(new[] { "Carol is online" }, TipTitles(TipPopupManager.instance.layoutNotif));
		// Child 0 is the rules row, so dan's row is child 1 and the player's is child 2.
		ChatObject dan = chat.chatGeneralParent.GetChild(1).GetComponent<ChatObject>();
		ChatObject me = chat.chatGeneralParent.GetChild(2).GetComponent<ChatObject>();
		Assert.Equal(("yo", "Pirates", "flag0", Color.red), (dan.chatMessage.text, dan.alliance.text, dan.fanion.sprite.name, dan.fanion.color));
		// The player's sender field has no alliance data, so his row shows Neutral, in the SELF
		// colour.
		Assert.Equal(("hey", "Neutral", Color.yellow), (me.chatMessage.text, me.alliance.text, me.chatMessage.color));
		// The askrevenge action is recorded under AskRevenge with its payload unchanged.
		Assert.True(ChatReceiver.instance.isActionExisting(ChatReceiver.ChatActions.AskRevenge, "carol|dan|eve"));
		// The debug field sends to the alliance chat on Return.
		new GameObject("SimpleChat").AddComponent<SimpleChat>();
		Input.Press(KeyCode.Return);
		EngineLoop.Frame();
		// The field is empty, so the alliance message sent is an empty string.
		Assert.Equal(string.Empty, LastSent("allianceChat").GetString(0));

		// Open, the general chat is asked again every 3 s; a row's name opens its options.
		chat.openChat();
		// 3.1 s after opening, two getGeneralChat requests for EN have gone out.
		EngineLoop.Seconds(3.1f);
		Assert.Equal(2, c.Sent.Count(m => m.Type == "getGeneralChat" && m.GetString(0) == "EN"));
		chat.inputChat.text = "hi all";
		// Submitting from the alliance chat sends the text there and clears the field.
		chat.OnSubmit();
		Assert.Equal(("hi all", string.Empty), (LastSent("allianceChat").GetString(0), chat.inputChat.text));
		// A second openChat closes the panel, and no further getGeneralChat is sent in the next 4
		// s.
		chat.openChat();
		EngineLoop.Seconds(4f);
		Assert.Equal(2, c.Sent.Count(m => m.Type == "getGeneralChat"));
		Assert.False(chat.globalPanel.activeSelf);

		GUIManager.instance.uiElements.Add(Scenes.Panel<ChatOptionPopup>("ChatOptionPopup", true).gameObject);
		// Clicking dan's row shows the option popup as the single current element.
		dan.click();
		ChatOptionPopup options = GUIManager.instance.currentElements.Single().GetComponent<ChatOptionPopup>();
		EngineLoop.Frame();
		// The report sends dan's name and his message as a tribunalRequest and marks the report
		// button done.
		options.report();
		Message report = LastSent("tribunalRequest");
		Assert.Equal(("dan", "yo"), (report.GetString(0), report.GetString(1)));
		Assert.True(options.signalButtonDone.activeSelf);
	}

	[Fact]
	public void GeneralChatIsRateLimitedAndFilteredButNotTheAllianceChat() {
		ChatUI chat = Chat();
		EngineLoop.Frames(2);
		// Passing false switches to the general chat; true switches back to the alliance chat
		// below.
		chat.switchChat(false);
		// The texts are submitted one frame apart. The insult is masked and sent, the blank text
		// is not sent, and two is sent. three is refused, stays in the field and adds the wait
		// row.
		foreach (string text in new[] { "Shit happens", "   ", "two", "three" }) {
			chat.inputChat.text = text;
			chat.OnSubmit();
			EngineLoop.Frame();
		}
		List<Message> sent = ServerManager.instance.pioconnection.Sent.Where(m => m.Type == "generalChat").ToList();
		Assert.Equal(new[] { "**** happens", "two" }, sent.Select(m => m.GetString(1)));
		Assert.Equal("Wait 15 s before posting again.", Rows(chat.chatGeneralParent).Last());
		Assert.Equal("three", chat.inputChat.text);
		// After 15 s the held text goes through.
		EngineLoop.Seconds(15f);
		chat.OnSubmit();
		Assert.Equal("three", LastSent("generalChat").GetString(1));

		chat.switchChat(true);
		// Three alliance messages in a row are all sent, each with its insult masked.
		for (int i = 0; i < 3; i++) {
			chat.inputChat.text = "fuck " + i;
			chat.OnSubmit();
		}
		Assert.Equal(new[] { "**** 0", "**** 1", "**** 2" }, ServerManager.instance.pioconnection.Sent.Where(m => m.Type == "allianceChat").Select(m => m.GetString(0)));
	}

	static Combat LoadCombat(DatabaseObject fight) {
		// The combat is put as c1 and loaded back through BigDB's callback; one frame lets the
		// callback run before the Combat is returned.
		PlayerIO.SharedBigDB.Put("Combats", "c1", fight);
		Combat combat = null;
		PlayerIO.SharedBigDB.Load("Combats", "c1", dbo => combat = new Combat(dbo, false));
		EngineLoop.Frame();
		return combat;
	}

	static AllianceCombatLine CombatLine(Combat combat) {
		// The ship tile prefab holds BoatImage with Decoration and Cross children, the paths by
		// which the tiles are checked. Cross starts hidden so the test can see it turned on for a
		// dead ship.
		GameObject tile = EngineLoop.Prefab("Ship");
		GameObject image = new GameObject("BoatImage");
		image.transform.SetParent(tile.transform);
		image.AddComponent<Image>();
		new GameObject("Decoration").transform.SetParent(image.transform);
		image.transform.Find("Decoration").gameObject.AddComponent<DecorationController46>();
		new GameObject("Cross").transform.SetParent(image.transform);
		image.transform.Find("Cross").gameObject.SetActive(false);
		AllianceCombatLine line = Scenes.Panel<AllianceCombatLine>("CombatLine");
		line.shipObject = tile;
		line.combat = combat;
		// Stars and help markers start off, so the assertions see only what the row turns on.
		foreach (GameObject off in new[] { line.star1.gameObject, line.star2.gameObject, line.star3.gameObject, line.askHelp, line.helpAsked }) {
			off.SetActive(false);
		}
		return line;
	}

	[Fact]
	public void TheAllianceCombatRowShowsTheLootAsksHelpOnceAndRevenges() {
		BuildTips();
		// With a revenge ratio of 0.5 the row shows half the loot: 2500 gold gives 1 250, and 10
		// mana gives 5.
		Player.instance.allianceRevengeRatio = 0.5f;
		Combat combat = LoadCombat(new DatabaseObject().Set("date", Now.AddHours(-3)).Set("attacker", "e1").Set("attackerName", "eve")
			.Set("defenderName", "player1").Set("goldSteal", 2500f).Set("manaSteal", 10f)
			.Set("attackerShips", new DatabaseArray().Add(new DatabaseObject().Set("id", "h1").Set("type", "hero").Set("level", 7)))
			.Set("outcome", new DatabaseObject().Set("rating", 0.7f).Set("shipsUsed", new DatabaseArray()
				.Add(new DatabaseObject().Set("id", "s1").Set("type", "gunner").Set("level", 3).Set("alive", false)))));
		AllianceCombatLine line = CombatLine(combat);
		EngineLoop.Frame();
		// The attacker's level 7 hero gives the level text, and the date three hours back gives 3h
		// ago.
		Assert.Equal(("player1 was attacked", "(lvl 7)", "3h ago"), (line.playerAttacked.text, line.herolvl.text, line.date.text));
		Assert.Equal(("1 250", "5"), (line.goldVal.text, line.manaVal.text));
		// A rating of 0.7 lights two of the three stars.
		Assert.Equal((true, true, false), (line.star1.gameObject.activeSelf, line.star2.gameObject.activeSelf, line.star3.gameObject.activeSelf));
		// s1 was used and died, so its tile's cross is shown.
		Assert.True(line.rootGrid.transform.GetChild(0).Find("BoatImage/Cross").gameObject.activeSelf);
		Assert.True(line.askHelp.activeSelf && !line.revengeButton.activeSelf);

		line.askHelpAction();
		// The ask carries the asker, the attacked player and the attacker, joined by bars, the
		// layout the chat test shows as carol asking to avenge dan against eve.
		Message ask = LastSent("allianceAction");
		Assert.Equal(("AskRevenge", "player1|player1|eve"), (ask.GetString(0), ask.GetString(1)));
		// Once the server's echo of the action is handled, a new row for the same combat shows
		// help as asked and hides the ask button.
		ServerManager.instance.pioconnection.Deliver("allianceAction", "AskRevenge", "player1|player1|eve", Now);
		EngineLoop.Frame();
		AllianceCombatLine again = CombatLine(combat);
		EngineLoop.Frame();
		Assert.True(again.helpAsked.activeSelf && !again.askHelp.activeSelf);

		// With the first ship at position 95 the revenge is refused with the The king fights tip.
		// Back at position 4, it moves to the opponent screen with the attacker e1 and combat c1
		// as an alliance revenge.
		Player.instance.ships[0].position = 95;
		line.revenge();
		Assert.Equal(new[] { "The king fights" }, TipTitles(TipPopupManager.instance.layoutHelp));
		Player.instance.ships[0].position = 4;
		line.revenge();
		EngineLoop.Frame();
		Assert.Equal(("SelectOpponent", "e1", "c1", true), (Application.loadedLevelName, GameManager.instance.opponentIdAsked, GameManager.instance.revengeCombatId, GameManager.instance.isAllianceRevenge));
	}

	[Fact]
	public void TheChallengeRowsShowMedalsRewardsRankingAndLadder() {
		Player.instance.resultForMedals = new[] { 10, 20, 30, 5, 6, 7 };
		// Today's mission has the player's alliance a1 first to bronze, zz first to silver, and a1
		// holding the world record of 900.
		AllianceTodayMission today = new AllianceTodayMission { idMission = "m1", firstBronze = "a1", firstSilver = "zz", idWorldRecord = "a1", allianceWorldRecord = "Sharks", worldRecord = 900 };
		Player.instance.allianceTodayMissions.Add(today);
		Player.instance.userData.allianceId = "a1";
		AllianceMissionLine line = Scenes.Panel<AllianceMissionLine>("MissionLine");
		foreach (Slider slider in new[] { line.bronzeSlider, line.silverSlider, line.goldSlider }) {
			slider.handleRect = (RectTransform)new GameObject("Handle").transform;
		}
		(line.firstBronze, line.firstSilver, line.firstGold, line.goalMedal) = (Scenes.Panel<CupController>("b"), Scenes.Panel<CupController>("s"), Scenes.Panel<CupController>("g"), Scenes.Panel<CupController>("goal"));
		line.rewardAmountCup = new[] { new GameObject("x0").AddComponent<Text>(), new GameObject("x1").AddComponent<Text>(), new GameObject("x2").AddComponent<Text>() };
		line.rewardInProgress = new[] { new GameObject("p0").AddComponent<CanvasGroup>(), new GameObject("p1").AddComponent<CanvasGroup>(), new GameObject("p2").AddComponent<CanvasGroup>() };
		line.rewardValidPins = new[] { new GameObject("v0"), new GameObject("v1"), new GameObject("v2") };
		line.rewardFirstPins = new[] { new GameObject("f0"), new GameObject("f1"), new GameObject("f2") };
		line.medalHexaColors = new[] { "CD7F32", "C0C0C0", "FFD700" };
		line.modelPlayerClassement = Scenes.Panel<MissionClassementObj>("Rank", true).gameObject;
		// The goals are 100, 250 and 500 with a score of 300, so bronze and silver are passed and
		// gold is the current objective.
		AllianceMission mission = new AllianceMission { idMission = "m1", bronzeGoal = 100, silverGoal = 250, goldGoal = 500, score = 300, rewardType = "diamond",
			statsUsers = new Dictionary<string, int> { { "player1", 100 }, { "carol", 200 } } };
		line.init(mission);
		// Past silver, first to bronze: every cup gets the bronze bonus, the bronze one is won.
		Assert.Equal(new[] { "", "x25", "x35" }, line.rewardAmountCup.Select(t => t.text));
		Assert.Equal(("500", "iconcup_gold", true), (line.currentMaxObjective.text, line.goalMedal.cup.sprite.name, line.firstBronze.star.enabled));
		// The values are fractions of the gold goal: 100/500 = 0.2, 250/500 = 0.5, and the score
		// gives 300/500 = 0.6.
		Assert.Equal((0.2f, 0.5f, 0.6f), (line.bronzeSlider.value, line.silverSlider.value, line.progressionSlider.value));
		// Members are ranked by their statsUsers score, highest first: carol with 200, then
		// player1 with 100.
		Assert.Equal(new[] { "1. carol 200", "2. player1 100" }, line.userClassementItems.Select(r => r.rank.text + " " + r.name.text + " " + r.score.text));

		AllianceMissionLadderLine ladder = Scenes.Panel<AllianceMissionLadderLine>("LadderLine");
		// The ladder gets only the player's alliance, Sharks. zz, first to silver, is not among
		// the alliances given, so it shows the placeholder in grey; no first gold is set.
		ladder.init(new List<Alliance> { AllianceManager.instance.alliance }, today);
		Assert.Equal(("Sharks", "flag1", Color.blue), (ladder.allianceBronze.text, ladder.flagBronze.sprite.name, ladder.flagBronze.color));
		Assert.Equal(("- - -", "noalliance", Color.grey), (ladder.allianceSilver.text, ladder.flagSilver.sprite.name, ladder.allianceSilver.color));
		Assert.Equal(("- - -", "Sharks"), (ladder.allianceGold.text, ladder.allianceWR.text));
	}

	[Fact]
	public void TheAlliancePopupIsOpenedOnItsTabAndPicksFlagsAndAnswersInvites() {
		AlliancePopup prefab = Scenes.Panel<AlliancePopup>("AlliancePopup", true);
		prefab.ongletsManager = prefab.gameObject.AddComponent<OngletsManager>();
		GUIManager.instance.uiElements.Add(prefab.gameObject);
		AllianceBubblePanel bubble = new GameObject("Bubble").AddComponent<AllianceBubblePanel>();
		bubble.revengeBubble = true;
		// The bubble is a revenge bubble, so the popup opens on its Revenge tab and the bubble
		// hides.
		bubble.showAlliance();
		AlliancePopup popup = GUIManager.instance.currentElements.Single().GetComponent<AlliancePopup>();
		Assert.Equal("Revenge", popup.ongletsManager.ongletEnabled);
		Assert.False(bubble.gameObject.activeSelf);

		AllianceManager.instance.availableColors = new[] { Color.red, Color.green };
		AllianceFlagButton[] flags = { Scenes.Panel<AllianceFlagButton>("Flag0"), Scenes.Panel<AllianceFlagButton>("Flag1") };
		for (int i = 0; i < 2; i++) {
			// Each flag button is bound to the popup and its index before the buttons are added to
			// the popup's list.
			flags[i].init(popup, i);
		}
		popup.fanionButtons.AddRange(flags);
		// Picking flag 1 and its colour sets fanion index 1, the flag1 sprite and the second
		// colour, green, and only flag 1 is marked selected.
		flags[1].changeFanion();
		flags[1].changeColor();
		Assert.Equal((1, "flag1", Color.green), (popup.selectedFanion, popup.fanionPreview.sprite.name, popup.fanionPreview.color));
		Assert.Equal((false, true), (flags[0].selected.activeSelf, flags[1].selected.activeSelf));

		AllianceInviteLine invite = Scenes.Panel<AllianceInviteLine>("Invite");
		invite.transform.SetParent(popup.transform);
		invite.init(popup, new AllianceInvite { allianceId = "a2", allianceName = "Pirates" });
		// viewMore opens a second AlliancePopup on top, set to show a2.
		invite.viewMore();
		Assert.Equal("a2", GUIManager.instance.currentElements.Last().GetComponent<AlliancePopup>().allianceToDisplay);
		invite.accept();
		Message answer = LastSent("answerAllianceInvite");
		Assert.Equal(("a2", true), (answer.GetString(0), answer.GetBoolean(1)));
		EngineLoop.Frame();
		// Unity's == compares a destroyed object equal to null, so this checks that the accepted
		// invite row is gone after a frame.
		Assert.True(invite == null);
	}

	[Fact]
	public void AMailboxRowShowsItsTitlePreviewAndAgeAndIsMarkedReadOnce() {
		GUIManager.instance.uiElements.Add(Scenes.Panel<WriteOrReadMessagePopup>("MessagePopup", true).gameObject);
		MessageLine line = Scenes.Panel<MessageLine>("MessageLine");
		// The mail is an 80-character message from carol, five hours old.
		line.mail = new Mail { key = "m1", fromUserId = "u2", fromUserName = "carol", toUserId = "player1", toUserName = "player1",
			message = new string('a', 80), dateCreation = Now.AddHours(-5) };
		line.init();
		// The preview keeps 75 of the 80 characters and adds an ellipsis.
		Assert.Equal(("carol", new string('a', 75) + "...", "5h", "iconreceive"), (line.title.text, line.messageShort.text, line.date.text, line.logo.sprite.name));

		line.read();
		// Reading twice sends a single mailRead and dims the logo to half alpha; the read popup
		// shows the full message.
		line.read();
		Assert.Equal("m1", ServerManager.instance.pioconnection.Sent.Single(m => m.Type == "mailRead").GetString(0));
		Assert.Equal(0.5f, line.logo.color.a);
		WriteOrReadMessagePopup popup = GUIManager.instance.currentElements.Last().GetComponent<WriteOrReadMessagePopup>();
		Assert.Equal(("carol", new string('a', 80)), (popup.title.text, popup.messageText.text));

		line.mail = new Mail { key = "m2", fromUserId = "player1", fromUserName = "player1", toUserId = "u2", toUserName = "carol", message = "hi", dateCreation = Now };
		// A mail the player sent is titled To carol, keeps a short text whole and, under an hour
		// old, reads < 01h.
		line.init();
		Assert.Equal(("To carol", "hi", "< 01h", "iconsend"), (line.title.text, line.messageShort.text, line.date.text, line.logo.sprite.name));

		// On a friend's island, the message button writes to that friend.
		(SocialManager.instance.playerName, SocialManager.instance.playerId) = ("alice", "f1");
		// Build leaves the bottom bar inactive, and goMessage is called on its component directly.
		Build<GameBottomUI>("GameBottomUI", out GameObject bottom).goMessage();
		popup = GUIManager.instance.currentElements.Last().GetComponent<WriteOrReadMessagePopup>();
		Assert.Equal(("To alice", "f1", "player1"), (popup.title.text, popup.toId, popup.fromId));
	}

	[Fact]
	public void AFactionIsChosenRankedAndLeftOutsideAnAlliance() {
		BuildTips();
		// Logos and colours are indexed by faction id; faction 0 is in BigDB but gets no line, as
		// the next assertions show.
		FactionManager.instance.factionLogoNames = new[] { "none", "sun", "moon" };
		FactionManager.instance.factionColors = new[] { Color.white, Color.yellow, Color.blue };
		PlayerIO.SharedBigDB.Put("Factions", "0", new DatabaseObject().Set("factionId", 0).Set("playerCount", 50));
		PlayerIO.SharedBigDB.Put("Factions", "1", new DatabaseObject().Set("factionId", 1).Set("playerCount", 10).Set("combatWonThisDay", 3));
		PlayerIO.SharedBigDB.Put("Factions", "2", new DatabaseObject().Set("factionId", 2).Set("playerCount", 12).Set("combatWonTotal", 40));
		ServerManager.instance.loadFactionData(1);
		EngineLoop.Frame();

		FactionPopup choose = Scenes.Panel<FactionPopup>("FactionPopup");
		choose.factionLine = Scenes.Panel<FactionLine>("FactionLine", true).gameObject;
		choose.grid = choose.gameObject.AddComponent<UITable>();
		EngineLoop.Frame();
		Assert.Equal(new[] { "sun", "moon" }, choose.lines.Select(l => l.logo.spriteName));
		choose.lines[1].select();
		choose.lines[0].select();
		Assert.Equal((Color.green, Color.white, true), (choose.lines[0].background.color, choose.lines[1].background.color, choose.confirmButton.activeSelf));
		choose.confirmFaction();
		Assert.Equal(1, LastSent("changePlayerFaction").GetInt(0));
		ServerManager.instance.pioconnection.Deliver("factionChanged", 1);
		EngineLoop.Frame();
		Assert.Equal(1, Player.instance.userData.factionId);

		FactionRankingPopup prefab = Scenes.Panel<FactionRankingPopup>("FactionRankingPopup", true);
		prefab.rootTable = prefab.gameObject.AddComponent<UITable>();
		prefab.factionRankingLine = Scenes.Panel<FactionRankingLine>("RankingLine", true).gameObject;
		GUIManager.instance.uiElements.AddRange(new[] { prefab.gameObject, Scenes.Panel<ConfirmMessagePopup>("ConfirmPopup", true).gameObject });
		Player.instance.leaveFactionDiamondCost = 20;
		// The ranking popup is opened through GUIManager from its prefab list, and three frames
		// let it fill.
		FactionRankingPopup ranking = GUIManager.instance.displayUIElement("FactionRankingPopup").GetComponent<FactionRankingPopup>();
		EngineLoop.Frames(3);
		// The player's faction 1 gives the sun sprite, and the cost text is
		// leaveFactionDiamondCost.
		Assert.Equal(("sun", "20"), (ranking.yourFactionSprite.spriteName, ranking.leaveFactionCost.text));
		// Rows read the player count and the combats won today; faction 2's 40 is a total, so its
		// score for today is 0.
		Assert.Equal(new[] { "10 3", "12 0" }, ranking.rootTable.GetComponentsInChildren<FactionRankingLine>().Select(l => l.playerCount.text + " " + l.combatWonTodayScore.text));

		// In an alliance the faction stays; outside one, it is left for diamonds once confirmed.
		ranking.leaveFaction();
		Assert.Equal(new[] { "Cannot leave" }, TipTitles(TipPopupManager.instance.layoutHelp));
		// The popup is opened again for the second attempt.
		ranking = GUIManager.instance.displayUIElement("FactionRankingPopup").GetComponent<FactionRankingPopup>();
		// With this allianceId the leave goes on to the confirm popup.
		Player.instance.userData.allianceId = "newPlayersArchipel";
		ranking.leaveFaction();
		GUIManager.instance.currentElements.Last().GetComponent<ConfirmMessagePopup>().confirm();
		// Confirming sends leavePlayerFaction as the last message.
		Assert.Equal("leavePlayerFaction", ServerManager.instance.pioconnection.Sent.Last().Type);
	}
}
