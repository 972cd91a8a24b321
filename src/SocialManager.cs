using UnityEngine;

/// <summary>
/// The player's social state: the friend's island being visited, the Facebook profile and the
/// platform sign-in (Google Play / Game Center). Facebook and the platform services are not here:
/// their calls record what was asked and report the player as not logged in, unless the platform's
/// local user (Social.localUser) is already authenticated.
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

	// Facebook profile
	public bool isLoggedOnFacebook;
	public bool loggingFailed;
	public string userName = string.Empty;
	public Texture2D userTexture;

	// Platform sign-in
	public bool googlePlayGamesInit;
	public bool gameCenterInit;

	// What was asked of the services that are not here
	public bool facebookLoginAsked;
	public bool googlePlayLoginAsked;
	public bool achievementsAsked;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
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

	public void facebookInitAndLogin()
	{
		// No Facebook SDK: the login is recorded and answered as failed, so waiting callers stop.
		facebookLoginAsked = true;
		isLoggedOnFacebook = false;
		loggingFailed = true;
	}

	/// <summary>
	/// Unlinks Facebook from this account and forgets the Facebook profile.
	/// </summary>
	public void disconnectFB()
	{
		Player.instance.properties.unlinkFacebook();
		isLoggedOnFacebook = false;
		loggingFailed = false;
		userName = string.Empty;
		userTexture = null;
	}

	public void loginGooglePlayServices()
	{
		// Signed in only when the platform already says the local user is authenticated.
		googlePlayLoginAsked = true;
		googlePlayGamesInit = Social.localUser.authenticated;
	}

	public void showAchievements()
	{
		achievementsAsked = true;
	}

	/// <summary>
	/// The platform's name for the player, once signed in to Game Center or Google Play.
	/// </summary>
	public string getSocialUsername()
	{
		return Social.localUser.authenticated ? Social.localUser.userName : string.Empty;
	}
}
