/*
 * Drives the bottom bar of the game screen. Start chooses which buttons appear, depending on
 * whether the player is visiting a friend, on their rank and on unrewarded missions, and keeps the
 * notification badges in sync. mInst holds the first instance so that other code can reach it
 * through instance. A coroutine waits for island, boat and property data, then for alliance
 * missions and an empty UI stack, before it opens either the mission result popup or the mission
 * list popup and marks the popup as shown on AllianceManager.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GameBottomUI : MonoBehaviour {

	private static GameBottomUI mInst;
	public static GameBottomUI instance { get{ return mInst; } }

	public GameObject fightButton;
	public GameObject duelButton;
	public GameObject messageFriendButton;
	public GameObject homeButton;
	public GameObject missionButton;
	public GameObject messageButton;
	public GameObject leaderboardButton;
	public GameObject friendButton;
	public GameObject shieldInfo;
	public GameObject shieldObject;
	public GameObject settingsButton;
	public GameObject missionMenu;
	public GameObject resultMenu;
	public GameObject notificationMission;
	public GameObject notificationMessages;
	public GameObject notificationAttack;
	public GameObject notificationLeaderboard;
	public GameObject bundleButton;

	public Text notificationCount;

	void Awake() {
		// Only the first instance is stored; a later one still runs but cannot be reached through
		// instance.
		if (mInst == null) {
			mInst = this;


		}
		// When the year of the shield date is 1980, the shield icon starts hidden and the handler
		// that shows it again is subscribed; otherwise the icon keeps its scene state.
		if (Player.instance.dateShieldDown.Year == 1980) {
			shieldObject.SetActive(false);
			Events.instance.ShieldTimeChangedEvent += new Events.ShieldTimeChangedHandler(onShieldTimeChanged);		
		}
	}

	void Start() {
		// While visiting, actions for the player's own island are hidden and home and duel appear;
		// message friend appears only for a mutual friendship.
		if(SocialManager.instance.isVisitingFriend) {
			fightButton.SetActive(false);
			notificationMission.SetActive(false);
			missionButton.SetActive(false);
			messageButton.SetActive(false);
			shieldInfo.SetActive(false);
			settingsButton.SetActive(false);
			friendButton.SetActive(false);
			leaderboardButton.SetActive(false);

			if(SocialManager.instance.isMutual) {
				messageFriendButton.SetActive(true);	
			}
			
			homeButton.SetActive(true);
			duelButton.SetActive(true);
		} else {

			homeButton.SetActive(false);
			duelButton.SetActive(false);
			messageFriendButton.SetActive(false);
		}

		// Ranks below 2 hide the leaderboard button, whichever branch ran above.
		if (Player.instance.userData.playerRank < 2) {
			leaderboardButton.SetActive(false);	
		}

		if (Player.instance.activeMission != null) {
			// Missions that are done but not yet rewarded turn on the mission badge.
			List<Mission> needRewardMission = Player.instance.activeMission.FindAll(c => c.isDone && !c.isRewarded);
			if(needRewardMission.Count > 0) {
				foreach(Mission m in needRewardMission) {
					refreshCountNotification();
				}

				checkNotificationMission(true);
			} 
		}

		refreshCountNotification ();
		refreshCurrentBundle();

		Events.instance.ActiveMissionReceivedEvent += new Events.ActiveMissionReceivedHandler(onActiveMissionReceived);

		// MISSION
		if(!string.IsNullOrEmpty(Player.instance.userData.allianceId) && !Player.instance.userData.allianceId.Equals("newPlayersArchipel")) {
			if (!AllianceManager.instance.missionPopupDisplayed) {
				waitingMissionPopup ();
			}
		}

	}


	void OnDestroy() {
		Events.instance.ActiveMissionReceivedEvent -= new Events.ActiveMissionReceivedHandler(onActiveMissionReceived);
		// Removing a handler that was never added does nothing, so this line works even when Awake
		// skipped the subscription.
		Events.instance.ShieldTimeChangedEvent -= new Events.ShieldTimeChangedHandler(onShieldTimeChanged);
	}

	// NOTIFICATION 
	public void onActiveMissionReceived() {
		// Turns the badge on if any active mission is done and unrewarded, and off otherwise.
		Mission firstMission1 =  Player.instance.activeMission.Find(c => c.isDone && !c.isRewarded);
		if(firstMission1 != null) {
			refreshCountNotification();
			checkNotificationMission(true);
		}
		else
			checkNotificationMission(false);
	}

	public void checkNotificationMission(bool isActive) {
		// Also stores the badge state on TutorialManager.
		TutorialManager.instance.notificationMission = isActive;
		notificationMission.SetActive(isActive);
	}

	/// <summary>
	/// Counts notifications that are non-null and unopened: with 3 the label shows "3" and the
	/// badge appears, with 0 the badge is hidden. Does nothing if NotificationManager does not
	/// exist yet.
	/// </summary>
	public void refreshCountNotification() {
		if (NotificationManager.instance == null)
			return;

		int countMessage = NotificationManager.instance.notifications.FindAll(c => (c != null && !c.opened)).Count;
		if (countMessage > 0) {
			notificationCount.text = countMessage.ToString();
			notificationMessages.SetActive(true);
		} else {
			notificationMessages.SetActive (false);
		}
	}

	public void refreshCurrentBundle() {
		// Shown only on the player's own island and only when a current bundle is set.
		bundleButton.SetActive(!SocialManager.instance.isVisitingFriend && !string.IsNullOrEmpty(Player.instance.userData.currentBundle));
	}

	// BUTTON

	public void goHome() {

		SocialManager.instance.goBackHome ();
	}

	public void goFight() {

		// Each check shows a help tip and stops before the fight popup opens.
		if (Player.instance.heroIsParked()) {
			TipPopupManager.instance.callTip (TipPopupManager.TypeTip.HELP, new string[] { "CantParkHero" });
			return;
		}

		if (!Player.instance.fleetIsOrganizedCorrectly ()) {
			TipPopupManager.instance.callTip (TipPopupManager.TypeTip.HELP, new string[] { "GridIsFull" });
			return;
		}

		GUIManager.instance.clearUI ();
		GUIManager.instance.displayUIElement ("FightPopup");
	}

	public void goDuel() {

		// A duel starts by setting goDuel and going back home. Each blocking case sets
		// okForNextPopupInVisit before the tip is called.
		if(SocialManager.instance.haveTooManyShip) {
			TipPopupManager.instance.okForNextPopupInVisit = true;
			TipPopupManager.instance.callTip(TipPopupManager.TypeTip.HELP, new string[] { "GridIsFull"});
		} else if (SocialManager.instance.haveNotKingOnGrid) {
			TipPopupManager.instance.okForNextPopupInVisit = true;
			TipPopupManager.instance.callTip(TipPopupManager.TypeTip.HELP, new string[] { "CantParkHero"});
		} else {
			SocialManager.instance.goDuel = true;
			SocialManager.instance.goBackHome();
		}
	}
		

	public void goMessage() {
		GameObject go = GUIManager.instance.displayUIElement ("MessagePopup", false);
		go.GetComponent<WriteOrReadMessagePopup> ().init (SocialManager.instance.playerName, SocialManager.instance.playerId,
			Player.instance.userData.userDisplayName, Player.instance.userData.userId, false, string.Empty);
	}

	public void onShieldTimeChanged() {
		shieldObject.gameObject.SetActive(true);
	}

	public void forceAllianceMissionPopup() {
		// The forced version skips the two-second delay in waitingForReady.
		StartCoroutine(waitingForReady(true));
	}

	public void waitingMissionPopup() {
		StartCoroutine(waitingForReady(false));
	}

	IEnumerator waitingForReady(bool dontWaitTooLong = false) {
		// Checks every frame until island, boats and island properties are all ready.
		while (!ServerManager.instance.islandReady || !ServerManager.instance.boatsReady || !ServerManager.instance.islandPropertiesReady) {
			yield return 0;
		}
	
		if(!dontWaitTooLong)
			yield return new WaitForSeconds (2);

		// Then checks twice a second until both mission lists are non-empty and no UI element is
		// open.
		while (Player.instance.allianceMissions.Count == 0 || Player.instance.allianceTodayMissions.Count == 0) {
			yield return new WaitForSeconds (0.5f);
		}

		while (GUIManager.instance.currentElements.Count != 0) {
			yield return new WaitForSeconds (0.5f);
		}
		
		// A changed challenge id with a recorded previous one counts as ended: for example, last 4
		// and current 5 clear the scores, show the result popup and store 5. With last 5 and
		// current 5 the mission list opens. With last -1 the id and current scores are stored
		// first.
		if (Player.instance.challengeId != Player.instance.properties.lastChallengeId && Player.instance.properties.lastChallengeId != -1) {
			Player.instance.properties.clearMissionScore ();
			resultMenu.SetActive (true);
			resultMenu.transform.parent.parent.GetComponent<MissionRewardPopup> ().init ();
			Player.instance.properties.setLastChallengeId ();
		} else {
			if (Player.instance.properties.lastChallengeId == -1) {
				Player.instance.properties.setLastChallengeId ();
				Player.instance.properties.setMissionScore (Player.instance.allianceMissions);
			}

			missionMenu.SetActive (true);
			missionMenu.transform.parent.parent.GetComponent<MissionResultPopup> ().init (Player.instance.allianceMissions);
		}
		
		AllianceManager.instance.missionPopupDisplayed = true;
	}
}
