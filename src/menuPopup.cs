/*
 * Drives the options popup: Start copies volumes, language, quality, notification flags and linked
 * social accounts from SoundManager, Player and SocialManager into the sliders, check marks and
 * panels, and builds one changelog news block per icon. Tab changes reported through Events reach
 * displayOnglet, which refreshes the panel of the tab now enabled. Toggle handlers save the
 * inverted setting and then read the stored value back to show the check mark, so the UI follows
 * what was saved. Login, registration and sponsor lookups answer through server callbacks that
 * write localized text into the callback labels, while coroutines poll SocialManager flags until a
 * login finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class menuPopup : MonoBehaviour {


	public  Slider musicVolumeSlider;
	public  Slider fxVolumeSlider;
	public Image flagSprite;

	public GameObject allowNotificationCheck;
	public GameObject allowNotificationAltCheck;

	public GameObject allowUnknownPeopleNotifCheck;
	public GameObject allowEnableEveryplayCheck;

	public GameObject exitGameButton;
	
	/// <summary>
	/// One button per specific notification type, matched by index to allowSpecificNotifications
	/// and to the NotificationManager.NotificationType cast in switchAllowSpecificNotification;
	/// Start walks this array's length, so the properties array needs at least as many entries.
	/// </summary>
	public GameObject[] allNotificationButtons;

	public Text qualityLabel;

	//onglet1
	public Text createName;
	public InputField createPwd;

	public InputField createPwdVerif;
	public InputField createMail;
	public Text createCallback;

	//ongletconnected
	public InputField connectName;
	public InputField connectPwd;
	public Text connectCallback;
	public Text connectedAccount;

	//social
	public InputField sponsorNameEntry;
	public Text sponsorName;
	public Text sponsorCallback;
	public GameObject addParrainPanel;
	public GameObject parrainAddedPanel;

	public GameObject mainDeviceWarning;
	public GameObject disconnectButton;
	public GameObject facebookLink;
	public GameObject facebookUnlink;
	public GameObject gameCenter;
	public GameObject googlePlay;
	public Button gameCenterButton;
	public Button googlePlayButton;
	public GameObject achievementButton;

	/// <summary>
	/// Set by every call to changeFlag, including the one made in Start, and read in OnDestroy to
	/// request the general chat again.
	/// </summary>
	private bool languageHasChanged = false;

	//picture and name facebook
	public RawImage facebookPicture;
	public Text  facebookName;

	//newsBlock
	public GameObject newsBlock;
	public List<Sprite> iconChangelog;
	private bool changelogDisplayed = false;

	//onglet
	public OngletsManager ongletManager;
	public Onglet ongletAccount;

	/// <summary>
	/// Set by close; reconnect checks it so a second reconnect request during closing does nothing.
	/// </summary>
	private bool isClosing = false;

	/// <summary>
	/// Keeps goSocial from starting a second checkSocialSuccess coroutine while one is already
	/// polling.
	/// </summary>
	private bool socialSuccessRunning = false;

	/// <summary>
	/// Result flags of checkSponsorName: both false means the server check is still pending, which
	/// is what checkSponsorNameRoutine waits on.
	/// </summary>
	private bool sponsorOk = false;
	private bool sponsorFail = false;



	//Fonction Unity
	private void Awake()
	{
		// Subscribing in Awake, before Start, lets tab changes made during setup reach
		// displayOnglet; OnDestroy removes the handler.
		Events.instance.OngletChangedEvent += displayOnglet;
	}

	private void Start()
	{
		//volume
		musicVolumeSlider.value = SoundManager.instance.getSoundTypeVolume (SoundManager.SoundType.Music);
		fxVolumeSlider.value = SoundManager.instance.getSoundTypeVolume (SoundManager.SoundType.FX);
		
		
		changeFlag ();
		// On SD devices the quality label is greyed and its sibling Next and Previous buttons are
		// disabled, so the quality can't be changed here; changeQuality still runs to show the
		// current level.
		if (AssetBundleLoader.instance.isSDDevice())
		{
			qualityLabel.color = new Color(0.7f, 0.7f, 0.7f, 1f);
			qualityLabel.transform.parent.FindChild("Next").GetComponent<Button>().interactable = false;
			qualityLabel.transform.parent.FindChild("Previous").GetComponent<Button>().interactable = false;
		}
		changeQuality ();

		connectCallback.text = string.Empty;

		createCallback.text = string.Empty;

		sponsorCallback.text = string.Empty;

		if(SocialManager.instance.userTexture != null)
		{
			facebookPicture.texture = SocialManager.instance.userTexture;
		}
		
		if(!string.IsNullOrEmpty(SocialManager.instance.userName))
		{
			facebookName.text = StringUtils.UppercaseFirst(SocialManager.instance.userName);
		}

		// Both notification check marks mirror the same allowNotifications flag.
		allowNotificationCheck.SetActive(Player.instance.properties.allowNotifications);
		allowNotificationAltCheck.SetActive(Player.instance.properties.allowNotifications);
		allowUnknownPeopleNotifCheck.SetActive(Player.instance.properties.allowUnknownPeopleNotif);
		allowEnableEveryplayCheck.SetActive(Player.instance.properties.enableEveryplay);

		for (int i = 0; i < allNotificationButtons.Length; i++)
		{
			allNotificationButtons[i].SetActive(Player.instance.properties.allowSpecificNotifications[i]);
		}

		// Reads hasSeenChangelog before setChangelogSeen runs further down, so the marker in
		// GameBottomUI appears only on the first opening after the changelog becomes unseen.
		if (!Player.instance.properties.hasSeenChangelog && GameBottomUI.instance != null)
		{
			GameBottomUI.instance.notificationLeaderboard.SetActive(true);
		}

		// For each icon i the newsBlock template is cloned under the Changelog tab's content root
		// and filled from the keys Changelog_Title_i and Changelog_Desc_i; with three icons, keys
		// 0 to 2 are used.
		for(int i = 0; i < iconChangelog.Count; i++)
		{
			GameObject go = Instantiate(newsBlock,newsBlock.transform.position,newsBlock.transform.rotation) as GameObject;

			go.transform.SetParent(ongletManager.getControlledObjetById("Changelog").contentRoot.transform);
			// SetParent keeps the world position by default, so the local position and scale are
			// reset to place the clone at the content root's origin at unit scale.
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			NewsBlock nb = go.GetComponent<NewsBlock>();
			nb.indexNews = i;
			nb.icon.sprite = iconChangelog[i];
			nb.setText(GameLocalization.instance.Get("Changelog_Title_" + i), GameLocalization.instance.Get("Changelog_Desc_" + i));
		}

		Player.instance.properties.setChangelogSeen();

		// From here on displaySocialPanel runs again whenever friends data arrives; OnDestroy
		// unsubscribes it.
		Events.instance.FacebookFriendsDataReceived += displaySocialPanel;
	}

	private void OnDestroy()
	{
		Events.instance.OngletChangedEvent -= displayOnglet;
		Events.instance.FacebookFriendsDataReceived -= displaySocialPanel;

		if(languageHasChanged)
		{
			ServerManager.instance.sendGetGeneralChat();
		}
	}

	//fonction
	public void changeOnglet(string ongletAsked)
	{
		ongletManager.changeOngletById (ongletAsked);
	}

	public void displayOnglet()
	{
		ongletAccount.imageShow.SetActive(false);
		
		// Account and Connected show the account image; Social and Create leave it hidden, and any
		// other tab id only hides it.
		switch(ongletManager.ongletEnabled)
		{
		case "Account":
			displayAccountPanel();
			ongletAccount.imageShow.SetActive(true);
			break;
		case "Connected":
			displayConnectedPanel();
			ongletAccount.imageShow.SetActive(true);
			break;
		case "Social":
			displaySocialPanel();
			break;

		case "Create":
			displayCreatePanel();
			break;
		}
	}

	public void exit()
	{
		// Opens the confirmation only when none is shown, handing it this object and the method
		// name confirmQuit as the target to call once the player confirms.
		if (!GUIManager.instance.isUIDisplayed("ConfirmPopup")) {
			GameObject confirmPopup = GUIManager.instance.displayUIElement ("ConfirmPopup");
			ConfirmMessagePopup confirmMessagePopup = confirmPopup.GetComponent<ConfirmMessagePopup> ();
			confirmMessagePopup.confirmationTitle = GameLocalization.instance.Get ("Warning");
			confirmMessagePopup.confirmationMessage = GameLocalization.instance.Get ("Confirm_Quit_Msg");
			confirmMessagePopup.confirmationQuestion = GameLocalization.instance.Get ("Confirm_Quit_Question");
			confirmMessagePopup.reciever = gameObject;
			confirmMessagePopup.methodName = "confirmQuit";
		}
	}

	public void confirmQuit()
	{
		// With an AdministrationManager present, the Manager and Managers objects are destroyed
		// and the Administration scene is loaded instead of quitting the application.
		if (AdministrationManager.instance != null)
		{
			Destroy(GameObject.Find("Manager"));
			Destroy(GameObject.Find("Managers"));
			Application.LoadLevel("Administration");
		}
		else
		{
			Application.Quit ();
		}
	}

	public void reconnect()
	{
		if (isClosing) 
		{
			return;
		}

		// close sets isClosing before hiding, so the guard above holds for any later reconnect
		// call.
		close();
		GameManager.instance.goToLoadingAndReconnect();
	}

	public void close()
	{
		isClosing = true;
		GUIManager.instance.hideUIElement (gameObject.name, false, false);
	}

	public void musicVolumeChanged(float sliderValue)
	{
		SoundManager.instance.changeVolume (SoundManager.SoundType.Music, sliderValue, true);
	}

	public void fxVolumeChanged(float sliderValue)
	{
		SoundManager.instance.changeVolume (SoundManager.SoundType.FX, sliderValue, true);
	}

	//language

	public void nextLanguage()
	{
		// Steps the language index by one, then changeFlag shows the flag at
		// getCurrentLanguageIndex in GameManager.langagesFlags.
		Player.instance.changeLanguage (+1);
		changeFlag ();
	}
	
	public void previousLanguage()
	{
		Player.instance.changeLanguage (-1);
		changeFlag ();
	}

	//quality

	public void nextQuality()
	{
		Player.instance.changeQuality (+1);
		changeQuality ();
	}
	
	public void previousQuality()
	{
		Player.instance.changeQuality (-1);
		changeQuality ();
	}

	private void changeFlag()
	{
		flagSprite.sprite = GameManager.instance.langagesFlags [Player.instance.getCurrentLanguageIndex ()];
		// Re-reads the quality label through GameLocalization after the language step.
		qualityLabel.text = GameLocalization.instance.Get(QualityManager.instance.getGameQualityLevelByGraphicsQualityIndex(Player.instance.properties.graphicsQualityIndex));
		languageHasChanged = true;
	}

	private void changeQuality()
	{
		// graphicsQualityIndex is mapped by QualityManager to a localization key for the label,
		// then updateQualityLevel is called.
		qualityLabel.text = GameLocalization.instance.Get(QualityManager.instance.getGameQualityLevelByGraphicsQualityIndex(Player.instance.properties.graphicsQualityIndex));

		QualityManager.instance.updateQualityLevel();
	}

	//notification
	public void switchAllowUnknownPeopleNotif()
	{
		// Saves the negated value, then reads the stored value back for the check mark rather than
		// reusing the local negation.
		Player.instance.properties.saveAllowUnknownPeopleNotif(!Player.instance.properties.allowUnknownPeopleNotif);
		allowUnknownPeopleNotifCheck.SetActive(Player.instance.properties.allowUnknownPeopleNotif);
	}

	public void switchEnableEveryplayNotif()
	{
		// The compatibility checks run only when turning Everyplay on: if recording isn't ready,
		// single-core devices are disabled first, and if recording is unsupported a NoEveryplay
		// tip appears and nothing is saved. Turning it off skips both checks.
		if (!Player.instance.properties.enableEveryplay)
		{
			//Permet de rajouter le check pour les appareils non compatible Everyplay
			if (!EveryplayManager.instance.isReadyForRecording)
			{
				Everyplay.SetDisableSingleCoreDevices(true);
			}

			if (!Everyplay.IsRecordingSupported())
			{
				TipPopupManager.instance.callTip(TipPopupManager.TypeTip.NOTIFICATION, new string[] { "NoEveryplay" });
				return;
			}
		}

		Player.instance.properties.saveEnableEveryplay(!Player.instance.properties.enableEveryplay);
		allowEnableEveryplayCheck.SetActive(Player.instance.properties.enableEveryplay);

		// The new setting is copied into EveryplayManager only when an instance exists.
		if (EveryplayManager.instance != null)
		{
			EveryplayManager.instance.everyplayEnabled = Player.instance.properties.enableEveryplay;
		}
	}

	public void switchAllowNotifications()
	{
		Player.instance.properties.saveAllowNotification(!Player.instance.properties.allowNotifications);
		allowNotificationCheck.SetActive(Player.instance.properties.allowNotifications);
		allowNotificationAltCheck.SetActive(Player.instance.properties.allowNotifications);
	}

	public void switchAllowSpecificNotification(int type)
	{
		// type is both the array index and the notification type, so type 2 flips
		// allowSpecificNotifications[2] and shows or hides the third button.
		Player.instance.properties.saveAllowSpecificNotification((NotificationManager.NotificationType) type,!Player.instance.properties.allowSpecificNotifications[type]);
		allNotificationButtons[type].SetActive(Player.instance.properties.allowSpecificNotifications[type]);
	}

	public void displayAccountPanel()
	{
		// A player already using an account is sent straight on to the Connected tab.
		if (ServerManager.instance.isUsingAccount)
		{
			ongletManager.changeOngletById("Connected");
		}
	}

	public void displayConnectedPanel()
	{
		if (!string.IsNullOrEmpty (Player.instance.properties.quickConnectAccount)) 
		{
			connectedAccount.text = Player.instance.properties.quickConnectAccount;
		}

		// The disconnect button and the main-device warning are exclusive: the main quick-connect
		// device shows the warning instead of the button.
		disconnectButton.SetActive (!Player.instance.properties.mainQuickConnectDevice);
		mainDeviceWarning.SetActive (Player.instance.properties.mainQuickConnectDevice);
	}

	public void displaySocialPanel()
	{
		// Without a sponsor the add panel is shown; otherwise the added panel shows a placeholder
		// until loadUser returns the sponsor's display name.
		if (string.IsNullOrEmpty(Player.instance.userData.userSponsor))
		{
			addParrainPanel.SetActive(true);
			parrainAddedPanel.SetActive(false);
		}
		else
		{
			addParrainPanel.SetActive(false);
			parrainAddedPanel.SetActive(true);

			sponsorName.text = "...";
			
			ServerManager.instance.loadUser(Player.instance.userData.userSponsor, delegate(User userValue) {
				
				sponsorName.text = StringUtils.UppercaseFirst(userValue.userDisplayName);
				
				});
		}

		// facebookUnlink is shown when there is no facebookId and facebookLink when there is one.
		facebookUnlink.SetActive (string.IsNullOrEmpty (Player.instance.properties.facebookId));
		facebookLink.SetActive (!string.IsNullOrEmpty (Player.instance.properties.facebookId));
		
		if(!string.IsNullOrEmpty(SocialManager.instance.userName))
		{
			facebookName.text = StringUtils.UppercaseFirst(SocialManager.instance.userName);
		}

		// Game Center objects are hidden and the Google Play ones shown; an authenticated social
		// user or a set googlePlayGamesInit then hides the Google Play button, labelled Active,
		// and shows the achievements button, while otherwise the button stays usable with the
		// toConnect label.
		gameCenter.gameObject.SetActive (false);
		gameCenterButton.gameObject.SetActive (false);
		googlePlay.gameObject.SetActive (true);
		googlePlayButton.gameObject.SetActive (true);

		if (Social.localUser != null && (Social.localUser.authenticated || SocialManager.instance.googlePlayGamesInit)) 
		{
			googlePlayButton.interactable = false;
			googlePlayButton.transform.FindChild ("Text").GetComponent<Text> ().text = GameLocalization.instance.Get ("Active");
			googlePlayButton.gameObject.SetActive (false);
			achievementButton.gameObject.SetActive (true);
		} 
		else 
		{
			googlePlayButton.interactable = true;
			googlePlayButton.transform.FindChild ("Text").GetComponent<Text> ().text = GameLocalization.instance.Get ("toConnect");
		}
	}

	public void goSocial()
	{
		// Resetting the flag before login makes checkSocialSuccess wait for a fresh initialization
		// rather than an earlier one.
		SocialManager.instance.googlePlayGamesInit = false;
		SocialManager.instance.loginGooglePlayServices();

		if(!socialSuccessRunning)
		{
			StartCoroutine(checkSocialSuccess());
		}
	}

	private IEnumerator checkSocialSuccess()
	{
		socialSuccessRunning = true;

		// Polls once per frame for as long as neither the Google Play nor the Game Center flag is
		// set, then refreshes the social panel.
		while(!SocialManager.instance.googlePlayGamesInit && !SocialManager.instance.gameCenterInit )
		{
			yield return 0;
		}

		socialSuccessRunning = false;

		displaySocialPanel();
	}
	
	public void goAchievement()
	{
		SocialManager.instance.showAchievements ();
	}

	public void displayCreatePanel()
	{
		// Prefills the account name with the current display name; the tip goes through
		// helpPapyIfFirstTime.
		createName.text = Player.instance.userData.userDisplayName;
		TipPopupReceiver.instance.helpPapyIfFirstTime(TutorialManager.NPCDisplay.OLD_DOIGT, "RegistredAccount", 3, true);
	}

	public void connect()
	{
		Debug.Log("Name : " + connectName.text);
		// The account name is sent before the login attempt; the error callback sends an empty
		// string to clear it again.
		ServerManager.instance.sendConnectedQuickConnectAccount(connectName.text);

		// On success the credentials are saved for quick connect and the island, island properties
		// and boats ready flags are cleared before gotoTransition.
		ServerManager.instance.simpleConnectUser (connectName.text, connectPwd.text, true, delegate(string name) {
			connectCallback.text = GameLocalization.instance.Get("Success");
			Player.instance.properties.saveQuickCOnnect(connectName.text , connectPwd.text, false);
			
			ServerManager.instance.islandReady = false;
			ServerManager.instance.islandPropertiesReady = false;
			ServerManager.instance.boatsReady = false;
			
			GameManager.instance.gotoTransition(false);
		},
		delegate(PlayerIOClient.PlayerIOError error) { // Error
			// Only these two error codes set a message; any other code leaves the callback text
			// unchanged.
			if (error.ErrorCode.Equals(PlayerIOClient.ErrorCode.InvalidPassword)) {
				connectCallback.text = GameLocalization.instance.Get("InvalidPassword");
			}
			if (error.ErrorCode.Equals(PlayerIOClient.ErrorCode.UnknownUser)) {
				connectCallback.text = GameLocalization.instance.Get("ServerMessage_16");
			}

			ServerManager.instance.sendConnectedQuickConnectAccount(string.Empty);
			
		}
		);
	}

	public void create()
	{
		// Passwords must match before any server call; success marks isUsingAccount and switches
		// to the Account tab.
		if (createPwd.text.Equals (createPwdVerif.text)) {
			ServerManager.instance.registerUser (createName.text, createPwd.text, createMail.text, delegate(string name) { //Sucess
				ServerManager.instance.isUsingAccount = true;
				ongletManager.changeOngletById ("Account");
			},
				delegate(PlayerIOClient.PlayerIORegistrationError error) { // Error
					// For invalid registration data a mail error containing "already" wins over a
					// username error, and both fall back to a generic message; other error codes
					// show the raw error text.
					if (error.ErrorCode.Equals (PlayerIOClient.ErrorCode.InvalidRegistrationData)) {
						if (error.EmailError != null && error.EmailError.Contains ("already")) { // Mail déjà pris
							createCallback.text = GameLocalization.instance.Get ("ServerMessage_30_mail");
						} else if (error.UsernameError != null && error.UsernameError.Contains ("already")) {
							createCallback.text = GameLocalization.instance.Get ("ServerMessage_30_username"); // Username déjà pris
						} else {
							createCallback.text = GameLocalization.instance.Get ("ServerMessage_30");
						}
					} else {
						createCallback.text = error.Message;
					}
			}
			);
		} else {
			createCallback.text = GameLocalization.instance.Get ("PasswordNoMatch");
		}
	}
	
	//deconnecter le quick connect sur cet appareil (si d'autres appareils l'ont on ne supprime rien)
	public void unlinkQuickConnect()
	{
		Player.instance.properties.unlinkQuickConnect ();
		GameManager.instance.goToLoadingAndReconnect ();
	}
	
	public void facebookConnect()
	{
		// Login starts only when no Facebook id is stored; the coroutine polls once per second
		// until logged in or failed and refreshes the panel only on success.
		if (string.IsNullOrEmpty (Player.instance.properties.facebookId)) 
		{
			SocialManager.instance.facebookInitAndLogin();
			
			StartCoroutine(waitForFacebookLogin());
		}
	}

	private IEnumerator waitForFacebookLogin()
	{
		while(!SocialManager.instance.isLoggedOnFacebook && !SocialManager.instance.loggingFailed)
		{
			yield return new WaitForSeconds(1f);
		}

		if(!SocialManager.instance.loggingFailed)
		{
			displaySocialPanel();
		}
	}
	
	public void unlinkFacebook()
	{
		SocialManager.instance.disconnectFB();
		displaySocialPanel();
	}

	public void disconnect()
	{
		// Unlinks quick connect first and then Facebook, each only when present; the quick-connect
		// path already starts goToLoadingAndReconnect before Facebook is unlinked.
		if (!string.IsNullOrEmpty (Player.instance.properties.quickConnectAccount)) 
		{
			unlinkQuickConnect();
		}

		if (!string.IsNullOrEmpty (Player.instance.properties.facebookId)) 
		{
			unlinkFacebook();
		}
	}

	public void contactSupport()
	{
		HelpshiftManager.instance.showFAQ ();
	}

	#region sponsor
	public void checkSponsorName()
	{
		// Clears both flags first so checkSponsorNameRoutine waits for this check and not an
		// earlier result.
		sponsorOk = false;
		sponsorFail = false;

		sponsorCallback.text = string.Empty;

		// Rejections come in order: text containing "simple", the player's own name compared in
		// lower case, more than 15 characters, then the pattern of letter-digit words separated by
		// single spaces, so "Bob 42" passes while "Bob-42" or "Bob  42" fails.
		if (sponsorNameEntry.text.Contains ("simple")) 
		{
			sponsorCallback.text = GameLocalization.instance.Get("ServerMessage_29");
			sponsorFail = true;
			return;
		}

		if(sponsorNameEntry.text.ToLower().Equals(Player.instance.userData.userDisplayName.ToLower()))
		{
			sponsorCallback.text = GameLocalization.instance.Get("ServerMessage_31");
			sponsorFail = true;
			return;
		}

		if (sponsorNameEntry.text.Length <= 15) 
		{
			if (System.Text.RegularExpressions.Regex.Match (sponsorNameEntry.text, "^[a-zA-Z0-9]+( [a-zA-Z0-9]+)*$").Success)
			{
				// The first callback marks the check failed and the second marks it passed;
				// neither runs until the server answers, so both flags stay false meanwhile.
				ServerManager.instance.checkIfUserDisplayNameExists (sponsorNameEntry.text.ToLower (), delegate {
					sponsorCallback.text = GameLocalization.instance.Get ("ServerMessage_29");
					sponsorFail = true;
				}, delegate {
					sponsorOk = true;
				});

				
			} 
			else 
			{
				sponsorCallback.text = GameLocalization.instance.Get("ServerMessage_29");
				sponsorFail = true;
			}
		}
		else
		{
			sponsorCallback.text = GameLocalization.instance.Get("ServerMessage_29");
			sponsorFail = true;
		}
	}

	public void confirmSponsor()
	{
		// A passed check sends the sponsor change, then loads that user by name to store their id
		// locally and refresh the panel; otherwise the check runs first and confirmSponsor is
		// called again if it passes.
		if (sponsorOk)
		{
			sponsorCallback.text = GameLocalization.instance.Get ("Posting");
			ServerManager.instance.sendChangeUserSponsor (sponsorNameEntry.text.ToLower ());
			ServerManager.instance.loadUserByName(sponsorNameEntry.text.ToLower(), delegate(User userValue) {
				Player.instance.userData.userSponsor = userValue.userId;
				TipPopupReceiver.instance.onSponsorAdded(sponsorNameEntry.text.ToLower());
				sponsorCallback.text = string.Empty;
				displaySocialPanel();
			});
		}
		else
		{
			StartCoroutine(checkSponsorNameRoutine());
		}
	}

	private IEnumerator checkSponsorNameRoutine()
	{
		checkSponsorName();
		
		// Local rejections set sponsorFail before this loop, so it exits at once; only the server
		// check makes it wait across frames.
		while(!sponsorOk && !sponsorFail)
		{
			yield return 0;
		}
		
		if(!sponsorFail)
		{
			confirmSponsor();
		}
	}
	#endregion

}
