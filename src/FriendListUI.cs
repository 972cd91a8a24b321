/*
 * Builds the friend panel. It clears the existing rows, asks the server for three gift lists, and
 * once all three callbacks have arrived it creates one FriendLine row per friendship, plus one row
 * per ally when the player is in an alliance. The three *Rdy flags are the shared state that gates
 * this build: refreshFriendshipsList resets them, and each load callback sets its own flag before
 * calling checkUiReady. Rows are kept in friendLinesList so that gift events can be passed to
 * every row and the next refresh can destroy them. Subscriptions made in Start are removed in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using PlayerIOClient;

public class FriendListUI : MonoBehaviour {

	public GameObject defaultFriendLine;
	public Transform friendListRoot;
	public Transform allianceFriendListRoot;
	public GameObject loadingObject;
	public GameObject allianceLoadingObject;
	public RectTransform scrollRect;
	public Texture2D defaultFriendPic;
	/// <summary>
	/// Filled by the load callbacks. Row building reads the matching lists on Player.instance, not
	/// these fields.
	/// </summary>
	public List<BoatGift> giftsFromFriends;
	public List<BoatGift> myDailyGifts;
	public List<BoatGift> myGiftsDone;
	/// <summary>
	/// Each flag turns true when its server list arrives, and checkUiReady builds rows only when
	/// all three are true.
	/// </summary>
	public bool giftsFromFriendsRdy;
	public bool myGiftsPendingRdy;
	public bool myGiftsDoneRdy;
	public OngletsManager onglets;
	public GameObject rewardSound;

	/// <summary>
	/// Every row on screen, from both the friend list and the alliance list; each refresh destroys
	/// and clears them.
	/// </summary>
	private List<FriendLine> friendLinesList;

	void Start() {

		// Must exist before refreshFriendshipsList runs below, because that method walks and
		// clears this list.
		friendLinesList = new List<FriendLine>();

		ServerManager.instance.refreshMutualityVerification ();

		refreshFriendshipsList();

		ServerManager.instance.refreshFriendshipConnection ();
			
		// Both events rebuild the whole list. The FriendAdded handler takes a string, which the
		// one-parameter overload ignores.
		Events.instance.RefreshFriendListEvent			+= new Events.RefreshFriendListHandler(refreshFriendshipsList);
		Events.instance.FriendAddedEvent				+= new Events.FriendAddedHandler(refreshFriendshipsList);

		if(!TutorialManager.instance.isInTutorial()) {
			TipPopupReceiver.instance.helpPapyIfFirstTime(TutorialManager.NPCDisplay.OLD_DOIGT, "FriendPopup", 5, false, false);
		}

		// Without an alliance the onglets object is hidden, and only the plain friend list is
		// reachable.
		if (!AllianceManager.instance.playerHasAnAlliance ()) {
			onglets.gameObject.SetActive (false);
		}

		Events.instance.OngletChangedEvent += new Events.OngletChangedHandler(onOngletChanged);

		Events.instance.BoatGiftCreatedEvent += new Events.BoatGiftCreatedHandler(onBoatGiftCreated);
		Events.instance.BoatGiftRewardClaimedEvent += new Events.BoatGiftRewardClaimedHandler(onBoatGiftRewardClaimed);
	}

	void OnDestroy() {
		// A new delegate built from the same instance method detaches the one added in Start,
		// because delegate equality compares the target and the method.
		Events.instance.RefreshFriendListEvent			-= new Events.RefreshFriendListHandler(refreshFriendshipsList);
		Events.instance.FriendAddedEvent				-= new Events.FriendAddedHandler(refreshFriendshipsList);
		Events.instance.OngletChangedEvent 				-= new Events.OngletChangedHandler(onOngletChanged);
		Events.instance.BoatGiftCreatedEvent			-= new Events.BoatGiftCreatedHandler(onBoatGiftCreated);
		Events.instance.BoatGiftRewardClaimedEvent		-= new Events.BoatGiftRewardClaimedHandler(onBoatGiftRewardClaimed);
	}

	public void onOngletChanged() {
	}

	/// <summary>
	/// Passes the new gift's ids on to every row currently in friendLinesList, friend rows and
	/// alliance rows alike.
	/// </summary>
	public void onBoatGiftCreated(string giftId, string friendId)
	{
		foreach (FriendLine fl in friendLinesList)
		{
			fl.onBoatGiftCreated(giftId, friendId);
		}
	}

	public void onBoatGiftRewardClaimed(string giftId, int goldBonus, int manaBonus)
	{
		foreach (FriendLine fl in friendLinesList)
		{
			fl.onBoatGiftRewardClaimed(giftId, goldBonus, manaBonus);
		}
	}

	/// <summary>
	/// Overload that matches the FriendAddedHandler signature; the string is ignored.
	/// </summary>
	public void refreshFriendshipsList(string foo) {
		refreshFriendshipsList();
	}

	public void refreshFriendshipsList() {

		// reset
		giftsFromFriendsRdy = false;
		myGiftsPendingRdy = false;
		myGiftsDoneRdy = false;

		// delete previous friendLine
		for(int i = friendLinesList.Count-1; i >= 0; i--) {
			Destroy(friendLinesList[i].gameObject);
		}
		friendLinesList.Clear();

		// Both spinners stay on until fillFriendList and fillAllianceFriendList turn them off.
		setLoadingObject(true);
		setAllianceLoadingObject (true);

		// get gifts from friends 
		ServerManager.instance.loadGiftsFromMyFriends(Player.instance.userData.userId,
			new PlayerIOClient.Callback<List<BoatGift>>(onGiftsFromFriendsLoaded));

		// get gifts in progress
		ServerManager.instance.loadMyDailyGift(Player.instance.userData.userId,
			new PlayerIOClient.Callback<List<BoatGift>>(onMyDailyGiftsLoaded));

		// get gifts that are ready
		ServerManager.instance.loadMyGiftsThatAreDone(Player.instance.userData.userId,
			new PlayerIOClient.Callback<List<BoatGift>>(onMyGiftsDoneLoaded), /*forCurrentFriendId =*/ false);
	}

	public void onGiftsFromFriendsLoaded(List<BoatGift> giftList) {
		giftsFromFriends = giftList;
		giftsFromFriendsRdy = true;
		checkUiReady();
	}

	public void onMyGiftsDoneLoaded(List<BoatGift> giftList) {
		myGiftsDone = giftList;
		myGiftsDoneRdy = true;
		checkUiReady();
	}

	public void onMyDailyGiftsLoaded(List<BoatGift> giftList) {
		myDailyGifts = giftList;
		myGiftsPendingRdy = true;
		checkUiReady();
	}

	void checkUiReady() {
		// this != null uses Unity's overloaded equality, so a callback that arrives after the
		// panel was destroyed builds nothing. The flags are reset before filling, so a single
		// repeated callback cannot start a second build without a new refresh.
		if (giftsFromFriendsRdy && myGiftsDoneRdy && myGiftsPendingRdy && this != null) {
			giftsFromFriendsRdy = false;
			myGiftsPendingRdy = false;
			myGiftsDoneRdy = false;
			fillFriendList();
			
			// The alliance list is built only for players in an alliance, and its spinner stays on
			// otherwise.
			if(AllianceManager.instance.playerHasAnAlliance())
				fillAllianceFriendList(AllianceManager.instance.allies);
		}
	}

	public void fillFriendList() {

		setLoadingObject(false);

		// Rows are created in the order of the sorted friendships list.
		SocialManager.instance.sortFriends();
			
		for(int i = 0; i < SocialManager.instance.friendships.Count; i++) {

			Friendship fs = SocialManager.instance.friendships[i];

			GameObject friendLineObj = Instantiate(defaultFriendLine);
			friendLineObj.transform.SetParent(friendListRoot);
			// Scale and position are reset after SetParent so the row takes its local layout under
			// friendListRoot.
			friendLineObj.transform.localScale = Vector3.one;
			friendLineObj.transform.localPosition = Vector3.zero;

			ScrollRectOptimizer rectOpti = friendLineObj.GetComponent<ScrollRectOptimizer>();
			// Every row shares the same scrollRect reference.
			rectOpti.scrollRect = scrollRect;


			FriendLine fl = friendLineObj.GetComponent<FriendLine>();
			fl.friendship = fs;
			fl.friendListUI = this;
			fl.name = fs.friendDisplayName + "_FriendLine";

			if(Player.instance.buoysManager.buoyGiven.Contains(fs.friendId)) {
				fl.buoyPicto.enabled = true;
			}

			friendLinesList.Add(fl);

			// For the sent gift, a finished gift waiting to be claimed wins over one still in
			// progress; with neither, giftSent stays null. Find returns only the first match, so
			// each row shows at most one gift in each direction.
			fl.giftReceived = Player.instance.giftsFromMyFriends.Find(bg => bg.giverUserId == fs.friendId); // cadeau qu'il m'envoi
			BoatGift bg1 = Player.instance.myGiftsDone.Find(bg => bg.recieverUserId == fs.friendId); // cadeau que j'envoi  prêt à être récupéré
			if (bg1 == null) {
				bg1 = Player.instance.myDailyGifts.Find(bg => bg.recieverUserId == fs.friendId); // cadeaux que j'envoi en cours
			}

			fl.giftSent = bg1;

			// init runs last, once the friendship and both gift fields are assigned.
			fl.init (); // need to know if ally or not
		}
	}

	public void fillAllianceFriendList(List<User> users) {

		setAllianceLoadingObject (false);


		// Sorts the passed list in place by display name with culture-sensitive CompareTo, so the
		// caller's list, here AllianceManager.instance.allies, is reordered too.
		users.Sort((User x, User y) => {
			return x.userDisplayName.CompareTo (y.userDisplayName);
		});

		for (int i = 0; i < users.Count; i++) {
			// The player's own entry in the alliance is skipped.
			if (users [i].userId != Player.instance.userData.userId) {
				// A Friendship is built for each ally with mutual set to false. Its colour and
				// picto come from the player's own alliance, so they are the same on every
				// alliance row.
				Friendship fs = new Friendship();

				fs.allianceColor = AllianceManager.instance.getColorFromHexCode(AllianceManager.instance.alliance.colorHexa);
				fs.pictoIndex = AllianceManager.instance.alliance.pictoIndex;

				fs.friendId = users [i].userId;
				fs.friendDisplayName = users [i].userDisplayName;
				fs.lastConnection = users [i].lastConnection;
				fs.lastDeconnection = users [i].lastDisconnect;
				fs.mutual = false;
				fs.playerId = Player.instance.userData.userId;

				GameObject friendLineObj = Instantiate (defaultFriendLine);
				friendLineObj.transform.SetParent (allianceFriendListRoot);
				friendLineObj.transform.localScale = Vector3.one;
				friendLineObj.transform.localPosition = Vector3.zero;

				ScrollRectOptimizer rectOpti = friendLineObj.GetComponent<ScrollRectOptimizer> ();
				rectOpti.scrollRect = scrollRect;


				FriendLine fl = friendLineObj.GetComponent<FriendLine> ();
				fl.friendship = fs;
				fl.friendListUI = this;
				fl.name = fs.friendDisplayName + "_FriendLine";
				// Alliance rows skip the start refresh and hide the delete button, unlike the rows
				// from fillFriendList.
				fl.dontRefreshAtStart = true;
				fl.deleteButton.gameObject.SetActive (false);

				if (Player.instance.buoysManager.buoyGiven.Contains (fs.friendId)) {
					fl.buoyPicto.enabled = true;
				}

				friendLinesList.Add (fl);

				fl.giftReceived = Player.instance.giftsFromMyFriends.Find (bg => bg.giverUserId == fs.friendId); // cadeau qu'il m'envoi
				BoatGift bg1 = Player.instance.myGiftsDone.Find (bg => bg.recieverUserId == fs.friendId); // cadeau que j'envoi  prêt à être récupéré
			
				if (bg1 == null) {
					bg1 = Player.instance.myDailyGifts.Find (bg => bg.recieverUserId == fs.friendId); // cadeaux que j'envoi en cours
				}
			
				fl.giftSent = bg1;

				fl.init (); // need to know if ally or not
			}
		}
	}

	public void close() {
		// Only the refresh event is detached here; the other subscriptions remain until OnDestroy.
		Events.instance.RefreshFriendListEvent		-= refreshFriendshipsList;
		GUIManager.instance.hideUIElement (gameObject.name, false, false);
	}

	public void setLoadingObject(bool onOff) {
		loadingObject.SetActive(onOff);
	}

	public void setAllianceLoadingObject(bool onOff) {
		allianceLoadingObject.SetActive(onOff);
	}

	/// <summary>
	/// Opens the boat selection popup, gives it the target friend id, then asks for the ShareBoats
	/// tip.
	/// </summary>
	public void giveShip(string friendId) {
		GameObject go = GUIManager.instance.displayUIElement("SelectBoatGiftPopup", true, true);
		SelectGiftBoatUI sgbui = go.GetComponentInChildren<SelectGiftBoatUI>();
		sgbui.friendId = friendId;
		TipPopupReceiver.instance.helpPapyIfFirstTime(TutorialManager.NPCDisplay.OLD_DOIGT, "ShareBoats", 1, true, true);
	}

	public void claimReward(string rewardId) {
		ServerManager.instance.sendClaimBoatGiftReward(rewardId);
	}

	public void askHelp(string friendId) {
		ServerManager.instance.sendAskHelp (friendId);
	}
		
	public void displayAddFriend() {
		GUIManager.instance.displayUIElement("AddFriendPopup", true, true);
	}

	public void AddFacebookFriend() {
		Debug.Log ("AddFacebookFriend");
		SocialManager.instance.addFacebookFriendPopup();
	}

	public void helpBuoy() {
		TipPopupManager.instance.callTip(TipPopupManager.TypeTip.HELP, new string[] { "WhatIsBuoy"});
	}
}
