/*
 * Each test builds the options popup or another panel and calls its methods the way its buttons
 * would. Between steps, EngineLoop advances frames or seconds so that delayed work and server
 * replies are handled. The checks then read Player.instance.properties, PlayerPrefs, the sound and
 * quality settings, the messages sent on the connection and the tip notifications.
 */
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The game client's options popup (account, sound, language, quality, notifications, changelog,
// quit), the name rules of the account and friends screens, and the rate popup.
public class MenuTests : Scene
{
	/// <summary>
	/// xUnit builds a new instance for every test, so each test starts with a freshly created BigDB
	/// that is also stored as the shared one later Put calls write to.
	/// </summary>
	public MenuTests() {
		Start(PlayerIO.SharedBigDB = new BigDB(), string.Empty);
	}

	// The options popup as its prefab held it: its tabs, the news block and the language flags.
	static menuPopup Options() {
		// The options test expects nextLanguage to show flagFR, the second entry here.
		GameManager.instance.langagesFlags = new[] { new Sprite { name = "flagEN" }, new Sprite { name = "flagFR" } };
		menuPopup menu = Scenes.Panel<menuPopup>("OptionPopup");
		menu.allNotificationButtons = new[] { new GameObject("n0"), new GameObject("n1"), new GameObject("n2") };
		menu.ongletManager = new GameObject("Tabs").AddComponent<OngletsManager>();
		// Tab ids are set by hand because changeOnglet, ongletEnabled and getControlledObjetById
		// look tabs up by id; Account comes first so that index 0 can serve as ongletAccount.
		foreach (string id in new[] { "Account", "Connected", "Create", "Social", "Changelog" }) {
			Onglet tab = Scenes.Panel<Onglet>(id);
			tab.id = id;
			menu.ongletManager.onglets.Add(tab);
		}
		menu.ongletAccount = menu.ongletManager.onglets[0];
		menu.newsBlock = Scenes.Panel<NewsBlock>("NewsBlock", true).gameObject;
		menu.iconChangelog.AddRange(new[] { new Sprite { name = "news0" }, new Sprite { name = "news1" } });
		new GameObject("Text").AddComponent<Text>().transform.SetParent(menu.googlePlayButton.transform);
		return menu;
	}

	[Fact]
	public void AnAccountIsCreatedLinkedToFacebookThenUnlinked() {
		Player.instance.properties.setPinsKey("RegistredAccount");
		menuPopup menu = Options();
		EngineLoop.Frame();
		menu.changeOnglet("Create");
		// Before anything is typed, the create form already holds the current player name.
		Assert.Equal("player1", menu.createName.text);
		(menu.createName.text, menu.createPwd.text, menu.createPwdVerif.text, menu.createMail.text) = ("bob", "pw", "other", "bob@mail");
		// Mismatched passwords are rejected right away, before any account is created.
		menu.create();
		Assert.Equal("The passwords do not match", menu.createCallback.text);
		menu.createPwdVerif.text = "pw";
		menu.create();
		// Two frames let the account creation finish and switch the popup to the Connected tab.
		EngineLoop.Frames(2);
		Assert.True(ServerManager.instance.isUsingAccount);
		Assert.Equal(("Connected", "bob"), (menu.ongletManager.ongletEnabled, menu.connectedAccount.text));
		Assert.True(menu.mainDeviceWarning.activeSelf && !menu.disconnectButton.activeSelf);
		Assert.Equal("bob", SocialTests.LastSent("connectedQuickConnectAccount").GetString(0));

		FB.UserId = "42";
		FB.UserName = "bob smith";
		menu.facebookConnect();
		// The Facebook link completes only after about a second. The id is stored with an fb
		// prefix ("42" becomes "fb42"), and only the name's first letter is capitalised ("bob
		// smith" becomes "Bob smith").
		EngineLoop.Seconds(1.1f);
		Assert.Equal(("fb42", "Bob smith"), (Player.instance.properties.facebookId, menu.facebookName.text));
		Assert.True(menu.facebookLink.activeSelf && !menu.facebookUnlink.activeSelf);

		menu.disconnect();
		Assert.Equal((string.Empty, string.Empty, false), (Player.instance.properties.quickConnectAccount, Player.instance.properties.facebookId, FB.IsLoggedIn));
		// disconnect clears the account and the Facebook id and logs out at once; twelve frames
		// later the Game level has reloaded and the connection is in room player1 again.
		EngineLoop.Frames(12);
		Assert.Equal(("Game", "player1"), (Application.loadedLevelName, ServerManager.instance.pioconnection.RoomId));
	}

	[Fact]
	public void OptionsSaveTheSoundLanguageQualityAndNotificationsAndShowTheChangelog() {
		BuildTips();
		menuPopup menu = Options();
		EngineLoop.Frame();
		// Opening the options is enough to fill the Changelog tab with one NewsBlock per entry and
		// to set hasSeenChangelog.
		Assert.Equal(new[] { "Changelog_Title_0", "Changelog_Title_1" }, menu.ongletManager.getControlledObjetById("Changelog").contentRoot.GetComponentsInChildren<NewsBlock>().Select(n => n.title.text));
		Assert.True(Player.instance.properties.hasSeenChangelog);

		// The quality is read first so the check can expect exactly one step up, for example 2
		// before becomes 3 in both the properties and QualitySettings.
		int quality = Player.instance.properties.graphicsQualityIndex;
		menu.musicVolumeChanged(0.3f);
		menu.nextLanguage();
		menu.nextQuality();
		// The global switch turns notifications off and hides its check, while
		// switchAllowSpecificNotification(1) flips only index 1, giving true, false, true.
		menu.switchAllowNotifications();
		menu.switchAllowSpecificNotification(1);
		menu.switchEnableEveryplayNotif();
		Assert.Equal((0.3f, 0.3f), (SoundManager.instance.getSoundTypeVolume(SoundManager.SoundType.Music), PlayerPrefs.GetFloat("volumeMusic")));
		Assert.Equal(("FR", "FR", "flagFR"), (PlayerPrefs.GetString("language"), GameLocalization.instance.currentLanguage, menu.flagSprite.sprite.name));
		Assert.Equal((quality + 1, quality + 1), (Player.instance.properties.graphicsQualityIndex, QualitySettings.GetQualityLevel()));
		Assert.False(Player.instance.properties.allowNotifications || menu.allowNotificationCheck.activeSelf);
		Assert.Equal(new[] { true, false, true }, Player.instance.properties.allowSpecificNotifications);
		// This device cannot record videos: the option stays off.
		Assert.False(Player.instance.properties.enableEveryplay);
		Assert.Equal(new[] { "Pas de vidéo" }, SocialTests.TipTitles(TipPopupManager.instance.layoutNotif));

		// Helpshift.asked keeps growing, so the count is taken first and Skip isolates what
		// contactSupport asked for.
		int asked = Helpshift.asked.Count;
		menu.contactSupport();
		Assert.Equal(new[] { "FAQs" }, Helpshift.asked.Skip(asked));
		// The general chat is in the new language once the options close.
		Object.Destroy(menu.gameObject);
		EngineLoop.Frame();
		Assert.Equal("FR", SocialTests.LastSent("getGeneralChat").GetString(0));
	}

	[Fact]
	public void QuitLeavesTheGameOrGoesBackToTheAdminTool() {
		GUIManager.instance.uiElements.Add(Scenes.Panel<ConfirmMessagePopup>("ConfirmPopup", true).gameObject);
		menuPopup menu = Options();
		EngineLoop.Frame();
		menu.exit();
		// exit only opens the confirmation popup; the application quits when that popup is
		// confirmed.
		GUIManager.instance.currentElements.Single().GetComponent<ConfirmMessagePopup>().confirm();
		Assert.True(Application.quitting);

		// When an AdministrationManager exists, confirmQuit loads the Administration level instead
		// of quitting.
		new GameObject("AdministrationManager").AddComponent<AdministrationManager>();
		menu.confirmQuit();
		EngineLoop.Frame();
		Assert.Equal("Administration", Application.loadedLevelName);
		Assert.True(AdminMainUIManager.instance != null);
	}

	[Fact]
	public void NamesFollowTheirRulesForSponsorsFriendsAndThePlayer() {
		BuildTips();
		PlayerIO.SharedBigDB.Put("Users", "u3", new DatabaseObject().Set("userDisplayName", "dave"));
		menuPopup menu = Options();
		EngineLoop.Frame();
		var sponsorAnswers = new List<string>();
		// "PLAYER1" matches the player's own name despite the case and is refused as one's own
		// sponsor; each other name gets "No player by that name".
		foreach (string name in new[] { "simpleking", "PLAYER1", "averyveryverylongname", "two  spaces", "nobody" }) {
			menu.sponsorNameEntry.text = name;
			menu.checkSponsorName();
			EngineLoop.Frames(2);
			sponsorAnswers.Add(menu.sponsorCallback.text);
		}
		Assert.Equal(new[] { "No player by that name", "You cannot be your own sponsor", "No player by that name", "No player by that name", "No player by that name" }, sponsorAnswers);
		// None of these checks may send a sponsor change.
		Assert.DoesNotContain(ServerManager.instance.pioconnection.Sent, m => m.Type == "changeUserSponsor");
		menu.sponsorNameEntry.text = "Dave";
		// "Dave" still finds the stored "dave" (u3), and the name is sent in its stored lower
		// case.
		menu.confirmSponsor();
		EngineLoop.Frames(4);
		Assert.Equal(("dave", "u3"), (SocialTests.LastSent("changeUserSponsor").GetString(0), Player.instance.userData.userSponsor));
		Assert.Equal(new[] { "Sponsor added" }, SocialTests.TipTitles(TipPopupManager.instance.layoutNotif));

		AddFriendByNameGUI add = Scenes.Panel<AddFriendByNameGUI>("AddFriendPopup");
		EngineLoop.Frame();
		var friendAnswers = new List<string>();
		// The friend popup answers these at once: "averyveryverylongname" has 21 characters, over
		// the limit of 15, and "!" is not a letter or digit.
		foreach (string name in new[] { "alice", "averyveryverylongname", "bad!name" }) {
			add.friendName.text = name;
			add.OnSubmit();
			friendAnswers.Add(add.callbackRed.text);
		}
		Assert.Equal(new[] { "Already your friend", "15 characters at most.", "Letters and digits only, one space between words." }, friendAnswers);
		add.friendName.text = "ghost";
		add.OnSubmit();
		// The server's reply is delivered by hand; one frame later the popup shows the error,
		// hides the wait indicator and shows the add button again.
		ServerManager.instance.pioconnection.Deliver("ServerMessage", 16, "unknown");
		EngineLoop.Frame();
		Assert.Equal("Unknown account", add.callbackRed.text);
		Assert.True(add.addButton.activeSelf && !add.callbackWait.activeSelf);

		playerNameGUI names = Scenes.Panel<playerNameGUI>("PlayerNamePopup");
		EngineLoop.Frame();
		var nameAnswers = new List<string>();
		foreach (string name in new[] { "averyveryverylongname", "bad!name" }) {
			names.playerName.text = name;
			names.OnSubmit();
			// The player name popup answers after a short delay, so 0.15 seconds pass before its
			// text is read.
			EngineLoop.Seconds(0.15f);
			nameAnswers.Add(names.callback.text);
		}
		Assert.Equal(new[] { "15 characters at most.", "Letters and digits only, one space between words." }, nameAnswers);

		// The older account popup takes no space in an account name.
		AccountPopup account = Scenes.Panel<AccountPopup>("AccountPopup");
		account.createName.text = "bob smith";
		account.SendMessage("create");
		Assert.Equal("Letters and digits only, one space between words.", account.createCallback.text);
		account.createName.text = "bobsmith";
		// Without the space, the account is created within a frame and its name becomes
		// quickConnectAccount.
		account.SendMessage("create");
		EngineLoop.Frame();
		Assert.Equal(("Success", "bobsmith"), (account.createCallback.text, Player.instance.properties.quickConnectAccount));
	}

	[Fact]
	public void RatingOpensTheStoreInThePlayersLanguageAndDecliningWaits() {
		GUIManager.instance.uiElements.Add(EngineLoop.Prefab("RateThisAppPopup"));
		GUIManager.instance.uiElements[0].AddComponent<RateThisAppPopup>();
		Player.instance.properties.saveLanguage("FR");
		RateThisAppPopup rate = GUIManager.instance.displayUIElement("RateThisAppPopup").GetComponent<RateThisAppPopup>();
		rate.rateNow();
		// The saved language "FR" reaches the store link in lower case as hl=fr.
		Assert.EndsWith("&write_review=true&hl=fr", Application.openedURL);
		Assert.True(Player.instance.properties.hasRatedTheApp);
		Assert.False(GUIManager.instance.isUIDisplayed("RateThisAppPopup"));

		GUIManager.instance.displayUIElement("RateThisAppPopup").GetComponent<RateThisAppPopup>().close();
		// Declining through close records 50 in battleBeforeRatePopup.
		Assert.Equal(50, Player.instance.properties.battleBeforeRatePopup);
	}
}
