/*
 * Boots the client on the seeded player and checks what follows through shared singletons: sign-in
 * and the loaded player, scene moves through GameManager, server messages, the GUIManager element
 * stack, tip popups and their timers, localization, the debug console and name choice. The
 * constructor seeds, starts the game, subscribes to the island and boat ready events, then runs
 * twelve frames, so each test begins in the loaded Game scene. Time moves only through EngineLoop
 * frames and seconds, and what reached the server is read from the connection's Sent list.
 */
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game client as its first scene starts it, on a player put in BigDB.
public class GameClientTests : Scene
{
	/// <summary>
	/// Ready events in the order they fired during the constructor's frames.
	/// </summary>
	readonly List<string> fired = new List<string>();

	public GameClientTests() {
		SeedGame();
		Scenes.Game();
		// Subscribing before the frames run is what lets the ready events raised while loading be
		// recorded.
		Events.instance.IslandReadyEvent += () => fired.Add("island");
		Events.instance.BoatsReadyEvent += () => fired.Add("boats");
		EngineLoop.Frames(12);
	}

	[Fact]
	public void StartSignsInLoadsThePlayerAndOpensTheIsland() {
		Assert.True(ServerManager.instance.connected);
		Assert.Equal("player1", ServerManager.instance.pioconnection.RoomId);
		Player player = Player.instance;
		Assert.Equal("player1", player.userData.userDisplayName);
		Assert.Equal((500f, 50f), (player.getResourceQuantity("gold"), player.getResourceQuantity("diamond")));
		Assert.Equal(1, player.getBuilding("townHall").level);
		Assert.Equal("hero", player.ships.Single().type.ToString());
		// The island's ready event comes before the boats' one.
		Assert.Equal(new[] { "island", "boats" }, fired);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.Equal("p1", KoaluManager.instance.koalus.Single().id);
		Assert.False(GameManager.instance.animLoading.gameObject.activeSelf);
	}

	[Fact]
	public void SceneMovesSetTheirBattleAndKeepTheManagers() {
		GameManager game = GameManager.instance;
		// With showLoading set, a scene move shows the loading animation at once, and it is hidden
		// again after the load frame.
		game.showLoading = true;
		game.goToSelectOpponent("u7", "combat3");
		Assert.True(game.animLoading.gameObject.activeSelf);
		EngineLoop.Frame();
		Assert.Equal(("SelectOpponent", "u7", "combat3", false), (Application.loadedLevelName, game.opponentIdAsked, game.revengeCombatId, game.campaignMode));
		// KoaluManager lives in the Game scene and is gone once it is left, while Player and the
		// server connection carry over.
		Assert.True(KoaluManager.instance == null);
		Assert.True(Player.instance != null && ServerManager.instance.connected);
		Assert.False(game.animLoading.gameObject.activeSelf);

		game.campaignMode = true;
		game.levelAsked = 12;
		// levelAsked and campaignMode keep the values set before the call; the argument 0 does not
		// replace the level.
		game.goToBattle(0);
		EngineLoop.Frame();
		Assert.Equal(("Battle", 12, true), (Application.loadedLevelName, game.levelAsked, game.campaignMode));
		game.goToDemoBattle();
		EngineLoop.Frame();
		Assert.Equal("IntroBattle", Application.loadedLevelName);
		game.goToSelectMission();
		EngineLoop.Frame();
		Assert.Equal("SelectMission", Application.loadedLevelName);

		game.goToGame();
		Assert.True(game.animLoading.gameObject.activeSelf);
		// After three frames Game is loaded again, KoaluManager exists and the loading animation
		// is off.
		EngineLoop.Frames(3);
		Assert.Equal("Game", Application.loadedLevelName);
		Assert.True(KoaluManager.instance != null);
		Assert.False(game.animLoading.gameObject.activeSelf);
	}

	[Fact]
	public void ServerMessagesUpdatePlayerAndFireTheirEvents() {
		int refreshed = 0, shields = 0;
		var names = new List<string>();
		var messages = new List<string>();
		Events.instance.RefreshResourceDisplayEvent += () => refreshed++;
		Events.instance.ShieldTimeChangedEvent += () => shields++;
		Events.instance.UserDisplayNameChangedEvent += n => names.Add(n);
		Events.instance.ServerMessageReceivedEvent += (id, text) => messages.Add(id + " " + text);
		Connection c = ServerManager.instance.pioconnection;
		var shieldDown = new System.DateTime(2030, 1, 1);
		// Of the three floats, the first becomes gold and the third diamonds, as the asserts below
		// show.
		c.Deliver("ressourceChanged", 900f, 300f, 12f);
		c.Deliver("shieldChanged", shieldDown);
		c.Deliver("userDisplayNameChanged", "kingbob");
		c.Deliver("ServerMessage", 28, "taken");
		// Delivered messages are not applied at once; nothing happens until the next frame.
		Assert.Equal(0, refreshed);
		EngineLoop.Frame();
		Assert.Equal((900f, 12f), (Player.instance.getResourceQuantity("gold"), Player.instance.getResourceQuantity("diamond")));
		// One resource change gives one display refresh and one shield change one shield event.
		Assert.Equal((1, 1, shieldDown), (refreshed, shields, Player.instance.dateShieldDown));
		Assert.Equal(new[] { "kingbob" }, names);
		Assert.Equal("kingbob", Player.instance.userData.userDisplayName);
		Assert.Equal(new[] { "28 taken" }, messages);
	}

	[Fact]
	public void UIElementsAreShownStackedHiddenDeletedAndCleared() {
		GUIManager gui = GUIManager.instance;
		// Displayed elements are parented under uiRoot, so it must be set first.
		gui.uiRoot = new GameObject("UIRoot").transform;
		// displayUIElement copies a prefab found by name in uiElements; a name missing there
		// returns null.
		gui.uiElements.AddRange(new[] { EngineLoop.Prefab("ShopPopup"), EngineLoop.Prefab("ConfirmPopup"), EngineLoop.Prefab("OptionPopup") });

		GameObject shop = gui.displayUIElement("ShopPopup");
		// Passing true shows ConfirmPopup over ShopPopup.
		GameObject confirm = gui.displayUIElement("ConfirmPopup", true);
		Assert.True(shop.activeSelf && shop.transform.parent == gui.uiRoot);
		Assert.True(gui.isUIDisplayed("ConfirmPopup"));
		Assert.Null(gui.displayUIElement("Unknown"));

		// Deleting the top element leaves the one beneath displayed.
		gui.deleteUIElement("ConfirmPopup");
		Assert.True(gui.isUIDisplayed("ShopPopup"));
		gui.displayUIElement("ConfirmPopup", true);
		// Hidden with these flags, the stacked element takes ShopPopup away too, and both objects
		// are destroyed by the next frame.
		gui.hideUIElement("ConfirmPopup", true, false);
		Assert.False(gui.isUIDisplayed("ShopPopup"));
		EngineLoop.Frame();
		// Destroyed engine objects compare equal to null.
		Assert.True(shop == null && confirm == null);

		gui.displayUIElement("ShopPopup");
		gui.displayUIElement("OptionPopup");
		gui.clearUI();
		Assert.Empty(gui.currentElements);
	}

	[Fact]
	public void TipsShowTheirTextsReplaceEachOtherAndClose() {
		TipPopupManager tips = TipPopupManager.instance;
		BuildTips();
		// Notifications close 3 seconds after showing; help tips, checked below, wait for their
		// button.
		tips.timeBeforeCloseNotif = 3f;
		// A tip called by key takes its title and icon from that key's tip data.
		tips.callTip(TipPopupManager.TypeTip.NOTIFICATION, "NewWorker");
		TipPopup notif = tips.layoutNotif.GetChild(0).GetComponent<TipPopup>();
		Assert.Equal(("New worker", "iconkoalu"), (notif.title.text, notif.cover.sprite.name));
		Assert.Equal("open", tips.animatorNotif.lastTrigger);

		// The new notifications replace the one shown; after a frame the layout holds just these
		// two, in argument order.
		tips.callManyCustomTip(TipPopupManager.TypeTip.NOTIFICATION, new CustomTip("icongold", "Gold", "You got gold"), new CustomTip("iconmana", "Mana", "You got mana"));
		EngineLoop.Frame();
		Assert.Equal(new[] { "Gold", "Mana" }, tips.layoutNotif.Cast<Transform>().Select(t => t.GetComponent<TipPopup>().title.text));

		// A notification closes after its time, then goes once its close is over.
		EngineLoop.Seconds(3.1f);
		Assert.Equal("close", tips.animatorNotif.lastTrigger);
		// Five more seconds let the close finish before the children are removed.
		EngineLoop.Seconds(5f);
		Assert.Equal(0, tips.layoutNotif.childCount);

		tips.callCustomTip(TipPopupManager.TypeTip.HELP, "iconrescue", "Rescue", "Rescue your boats");
		TipPopup help = tips.layoutHelp.GetChild(0).GetComponent<TipPopup>();
		// Ten seconds is past the notification delay, yet the help tip stays open.
		EngineLoop.Seconds(10f);
		Assert.False(help.alreadyClosed);
		help.closeFromButton();
		Assert.Equal("close", tips.animatorHelp.lastTrigger);
		EngineLoop.Seconds(5f);
		Assert.True(help == null);
	}

	[Fact]
	public void ResourceChecksAnswerFromPlayer() {
		// The player holds 500 gold and 50 diamonds, so asking exactly those passes while 501 gold
		// or 51 in the third amount fails.
		Assert.True(TipPopupReceiver.instance.isEnoughResources(500, 200, 50));
		Assert.False(TipPopupReceiver.instance.isEnoughResources(501, 0));
		Assert.False(TipPopupReceiver.instance.isEnoughResources(0, 0, 51));
	}

	[Fact]
	public void LanguageChangeRelocalizesTheTexts() {
		GameLocalization loc = GameLocalization.instance;
		// A missing key returns the key itself.
		Assert.Equal(("King", "No_Such_Key"), (loc.Get("KingChooseName"), loc.Get("No_Such_Key")));
		GameObject go = new GameObject("Label");
		// The key text is set while inactive, so enabling the object after adding LocalizeText
		// replaces it with the translation.
		go.SetActive(false);
		UILabel label = go.AddComponent<UILabel>();
		label.text = "KingChooseName";
		go.AddComponent<LocalizeText>();
		go.SetActive(true);
		Assert.Equal("King", label.text);

		// Changing language also relocalizes labels already shown.
		loc.changeLanguage("FR");
		Assert.Equal(("FR", "Roi"), (loc.currentLanguage, label.text));
	}

	[Fact]
	public void DebugConsoleSendsTheTypedMethodOnReturn() {
		testServerGUI console = new GameObject("TestServer").AddComponent<testServerGUI>();
		console.methodName = console.gameObject.AddComponent<UILabel>();
		console.param = new GameObject("Param").AddComponent<UILabel>();
		console.methodName.text = "changePlayerArchipel";
		console.param.text = "x";
		// The console sends the alliance id as the first value, before the typed parameter.
		Player.instance.userData.allianceId = "a1";
		EngineLoop.Frame();
		// Return is pressed after one frame and the message read two frames later, once the
		// console has seen the key and sent.
		Input.Press(KeyCode.Return);
		EngineLoop.Frame();
		EngineLoop.Frame();
		Message sent = ServerManager.instance.pioconnection.Sent.Last();
		Assert.Equal(("changePlayerArchipel", "a1", "x", 2), (sent.Type, sent.GetString(0), sent.GetString(1), sent.Count));
	}

	[Fact]
	public void APickedNameIsCheckedThenSent() {
		playerNameGUI names = Scenes.Panel<playerNameGUI>("PlayerNamePopup");
		NameSelector selector = Scenes.Panel<NameSelector>("Name1");
		selector.playerGUI = names;
		names.nameSelectors.Add(selector);
		selector.gameObject.SetActive(false);
		// Another user already owns the name "taken", so the BigDB lookup finds it.
		PlayerIO.SharedBigDB.Put("Users", "other", new DatabaseObject().Set("userDisplayName", "taken"));
		EngineLoop.Frame();

		names.playerName.text = "taken";
		names.OnSubmit();
		// The lookup answers over frames; a taken name shows the selectors with suggestions
		// starting "Taken ".
		EngineLoop.Frames(4);
		Assert.Equal("This name is already taken.", names.callback.text);
		Assert.True(selector.gameObject.activeSelf);
		Assert.StartsWith("Taken ", selector.nameText.text);

		selector.nameText.text = "King Bob";
		selector.clickOnName();
		// Clicking a suggestion copies it, lowercased, into the name field.
		Assert.Equal("king bob", names.playerName.text);
		EngineLoop.Frames(3);
		Message sent = ServerManager.instance.pioconnection.Sent.Last();
		Assert.Equal(("changeUserDisplayName", "king bob"), (sent.Type, sent.GetString(0)));
	}

	[Fact]
	public void ANameWithABadWordIsRefused() {
		playerNameGUI names = Scenes.Panel<playerNameGUI>("PlayerNamePopup");
		EngineLoop.Frame();
		names.playerName.text = "shithead";
		names.OnSubmit();
		EngineLoop.Frames(3);
		// A refused word hides the posting button and sends no name change.
		Assert.False(names.postingButton.activeSelf);
		Assert.DoesNotContain(ServerManager.instance.pioconnection.Sent, m => m.Type == "changeUserDisplayName");
		names.playerName.text = "simpleking";
		names.OnSubmit();
		// The "simple" prefix is refused at once, with no frame run.
		Assert.Equal("A name may not start with \"simple\".", names.callback.text);
	}

	[Fact]
	public void QueuedTipsAndLatePopupsShowOnTheIslandsNextLoad() {
		TipPopupManager tips = TipPopupManager.instance;
		BuildTips();
		tips.timeBeforeCloseNotif = 3f;
		GUIManager.instance.uiElements.Add(EngineLoop.Prefab("MarchandPopup"));
		// These tips are held back and show only at the next Game load.
		tips.callHelpTipLater(TipPopupManager.TypeTip.HELP, "NewWorker");
		tips.addCustomNotifToQueue(new CustomTip("icongold", "Gold", "Gold gathered"));
		tips.addCustomNotifToQueue(new CustomTip("icongold", "Gold", "Gold gathered"));
		// A delay of 12 places the popup at index 9 of popupToCall.
		tips.addLatePopup("MarchandPopup", 12);
		Assert.Equal("MarchandPopup", tips.popupToCall[9]);

		GameManager.instance.goToGame();
		EngineLoop.Seconds(1f);
		Assert.Equal("New worker", tips.layoutHelp.GetChild(0).GetComponent<TipPopup>().title.text);
		Assert.Equal(1, tips.layoutNotif.childCount);
		// The late popup waits while the help tip is open; after it closes and six seconds pass it
		// shows and its slot is emptied.
		Assert.False(GUIManager.instance.isUIDisplayed("MarchandPopup"));

		tips.layoutHelp.GetChild(0).GetComponent<TipPopup>().closeFromButton();
		EngineLoop.Seconds(6f);
		Assert.True(GUIManager.instance.isUIDisplayed("MarchandPopup"));
		Assert.Equal(string.Empty, tips.popupToCall[9]);
	}
}
