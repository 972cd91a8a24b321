using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's social state: the friend's island being visited, the Facebook profile and the
/// platform sign-in (Google Play / Game Center), the friends.
/// </summary>
public class SocialManager : MonoBehaviour
{
	public enum ShareMessageTypes { battleWon }

	public static SocialManager instance;

	// Visit of a friend's island
	public bool isVisitingFriend;
	public string playerName;          // the visited friend's display name
	public string playerId;            // the visited friend's user id
	public Alliance friendAlliance;    // the visited friend's alliance, null when unknown
	public bool isMutual;              // the visited friend is a mutual friend (can be sent a message)
	public bool haveTooManyShip;       // the player's own fleet does not fit his grid: no duel
	public bool haveNotKingOnGrid;     // the player's own hero is parked: no duel
	public bool goDuel;                // set before goBackHome: the return home starts a duel with the friend
	public ShareMessageTypes currentShareType;  // what the share popup posts
	public BuoysManager orignalPlayerBuoy = new BuoysManager();  // the visited friend's buoys (who gave him one today)
	public bool giveABuoy;             // the player gave the visited friend a buoy during this visit

	// The player's friends in the game (ServerManager loads them).
	public List<Friendship> friendships = new List<Friendship>();

	// Facebook profile
	public bool isLoggedOnFacebook;
	public bool loggingFailed;
	public string userName = string.Empty;
	public Texture2D userTexture;
	// The player's Facebook friends who play the game, by "fb" and their Facebook id (as
	// Friendship.friendFacebookId holds it): their real names, and the pictures already received.
	public Dictionary<string, string> friendsNames = new Dictionary<string, string>();
	public Dictionary<string, Texture2D> friendsPicturesRequested = new Dictionary<string, Texture2D>();

	// Platform sign-in
	public bool googlePlayGamesInit;
	public bool gameCenterInit;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Visits a friend's island: the visit state is set (mutual friend, the player's own fleet
	/// ready for a duel or not), the friend's buoys and alliance are read, and the island is shown
	/// in visit mode.
	/// </summary>
	public void visitFriendIsland(string friendId, string friendName)
	{
		isVisitingFriend = true;
		playerId = friendId;
		playerName = friendName;
		Friendship friendship = friendships.Find(f => f.friendId == friendId);
		isMutual = friendship != null && friendship.mutual;
		haveTooManyShip = !Player.instance.fleetIsOrganizedCorrectly();
		haveNotKingOnGrid = Player.instance.heroIsParked();
		giveABuoy = false;
		orignalPlayerBuoy = new BuoysManager();
		friendAlliance = null;
		ServerManager.instance.loadFriendBuoys(friendId, buoys => orignalPlayerBuoy = buoys);
		ServerManager.instance.loadUser(friendId, friend => {
			if (!string.IsNullOrEmpty(friend.allianceId)) {
				ServerManager.instance.loadAlliance(friend.allianceId, alliance => friendAlliance = alliance);
			}
		});
		GameManager.instance.goToGame();
	}

	/// <summary>
	/// Leaves the friend's island. The visit state is cleared; a duel asked during the visit sends
	/// the player to fight that friend, otherwise he goes back to his own island.
	/// </summary>
	public void goBackHome()
	{
		string friendId = playerId;
		bool duel = goDuel;

		isVisitingFriend = false;
		isMutual = false;
		friendAlliance = null;
		haveTooManyShip = false;
		haveNotKingOnGrid = false;
		goDuel = false;
		playerName = string.Empty;
		playerId = string.Empty;

		if (duel) {
			GameManager.instance.goToSelectOpponent(friendId);
		} else {
			GameManager.instance.goToGame();
		}
	}

	/// <summary>
	/// Logs in to Facebook; once in, the account is linked to the Facebook id and the profile and
	/// the friends who play are read (FacebookFriendsDataReceived).
	/// </summary>
	public void facebookInitAndLogin()
	{
		loggingFailed = false;
		FB.Login(success => {
			isLoggedOnFacebook = success;
			loggingFailed = !success;
			if (!success) {
				return;
			}
			Player.instance.properties.saveFacebookId("fb" + FB.UserId);
			userName = FB.UserName;
			friendsNames.Clear();
			foreach (KeyValuePair<string, string> friend in FB.Friends) {
				friendsNames["fb" + friend.Key] = friend.Value;
			}
			FB.GetPicture(FB.UserId, picture => userTexture = picture);
			Events.instance.FireFacebookFriendsDataReceived();
		});
	}

	public Dictionary<string, string> getFriendsUsingTheApp()
	{
		return new Dictionary<string, string>(friendsNames);
	}

	/// <summary>
	/// Asks a friend's Facebook picture (id with or without its "fb"); it is kept, and sent to
	/// whoever waits for it under the id asked (FriendFacebookPictureReceived).
	/// </summary>
	public void getFriendTexture(string id)
	{
		string facebookId = id.StartsWith("fb") ? id.Substring(2) : id;
		FB.GetPicture(facebookId, picture => {
			friendsPicturesRequested["fb" + facebookId] = picture;
			Events.instance.FireFriendFacebookPictureReceived(id, picture);
		});
	}

	/// <summary>
	/// Invites Facebook friends to the game.
	/// </summary>
	public void CallAppRequestAsFriendSelector()
	{
		FB.AppRequest(GameLocalization.instance.Get("FacebookInvite"));
	}

	/// <summary>
	/// Facebook friends are added from Facebook: logs in first when needed, otherwise invites.
	/// </summary>
	public void addFacebookFriendPopup()
	{
		if (!isLoggedOnFacebook) {
			facebookInitAndLogin();
		} else {
			CallAppRequestAsFriendSelector();
		}
	}

	/// <summary>
	/// Friends in the order of their names.
	/// </summary>
	public void sortFriends()
	{
		friendships.Sort((a, b) => string.Compare(a.friendDisplayName, b.friendDisplayName, StringComparison.OrdinalIgnoreCase));
	}

	/// <summary>
	/// Unlinks Facebook from this account and forgets the Facebook profile.
	/// </summary>
	public void disconnectFB()
	{
		Player.instance.properties.unlinkFacebook();
		FB.Logout();
		isLoggedOnFacebook = false;
		loggingFailed = false;
		userName = string.Empty;
		userTexture = null;
	}

	public void loginGooglePlayServices()
	{
		Social.localUser.Authenticate(success => googlePlayGamesInit = success);
	}

	public void showAchievements()
	{
		Social.ShowAchievementsUI();
	}

	/// <summary>
	/// The platform's name for the player, once signed in to Game Center or Google Play.
	/// </summary>
	public string getSocialUsername()
	{
		return Social.localUser.authenticated ? Social.localUser.userName : string.Empty;
	}
}
