using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Globalization;

/// <summary>
/// Profile popup for any user. It can be filled directly with a User, or by id or name; the id and
/// name paths show the loading panel until the server answers.
/// </summary>
public class StatisticsPopup : MonoBehaviour
{
    // Panel data
    public Text username;               // User name
    public Text kingLevel;              // User level
    public Text researchCount;          // User research
    public Text pirateRank;             // User pvp rank
    public Text timeplay;               // Connection time
    public Text creationdate;           // Account creation date
    public Image fanionAlliance;        // User alliance flag
    public Text alliancename;           // User alliance name
    public Image cup;                   // User Cup
    public Image imageKing;
    public RawImage imageFacebook;      // Facebook picture

    public GameObject loadingPanel;     // Load panel

    public GameObject personalRecord;
    public Transform personalRecordRoot;

    // Social button data
    public Button visitButton;          // Button to visit friend island
    public Button duelButton;           // Button to create friendly battle
    public Button messageButton;        // Button to send user message

    private User userDisplayed;
    /// <summary>
    /// Set by the id and name entry points so that Start does not fill the popup with the local
    /// player's data while the server request is still pending.
    /// </summary>
    private bool doNotStartInit = false;

    void Awake()
    {
        // Picture answers arrive through this event for every requested user; setFacebookPictures
        // keeps only the one matching the displayed user.
        Events.instance.FriendFacebookPictureReceived += setFacebookPictures;
    }
    void OnDestroy()
    {
        Events.instance.FriendFacebookPictureReceived -= setFacebookPictures;
    }

	// Use this for initialization
	void Start ()
	{
        // The cup stays hidden until league data is known; askPvpRank shows it.
        if (userDisplayed == null)
        {
            cup.gameObject.SetActive(false);
        }

        // Normally never use
        if ( userDisplayed == null && !doNotStartInit)
        {
            // Falls back to the local player only when no init call came before Start.
            init(Player.instance.userData);
        }
    }

    /// <summary>
    /// Called to init popup and ask server for data of player
    /// </summary>
    /// <param name="userName"></param>
    public void initByName(string userName)
    {
        // Display loading
        loadingPanel.SetActive(true);

        // Must be set before Start runs, because the server callback may arrive frames later.
        doNotStartInit = true;

        // Get user info by name
        ServerManager.instance.loadUserByName(userName, delegate (User u) {
            // Hide loading
            loadingPanel.SetActive(false);
            init(u);
            });        
    }

    /// <summary>
    /// Called to init popup with id
    /// </summary>
    /// <param name="userId"></param>
    public void init(string userId)
    {
        // Display loading
        loadingPanel.SetActive(true);
        doNotStartInit = true;

        // Get user info by id
        ServerManager.instance.loadUser(userId, delegate (User u) {
            // Hide loading
            loadingPanel.SetActive(false);
            init(u);
        });
    }

    /// <summary>
    /// Called to init with user
    /// </summary>
    /// <param name="u"></param>
    public void init(User u)
    {
        // Save user
        userDisplayed = u;

        // Get date patern
        CultureInfo ci = CultureInfo.CurrentCulture;

        // Set Default
        username.text = u.userDisplayName;
        kingLevel.text = u.playerRank.ToString();
        // These placeholders remain until the research and ranking answers replace them.
        researchCount.text = "...";
        pirateRank.text = "...";
        timeplay.text = TimeFormatter.formatTimeTruncated(u.connectionTime, true, true, true, false);
        creationdate.text = u.accountCreationDate.ToString("dd/MM/yyyy", ci);
        // Default "no alliance" flag, kept whenever askAlliance finds nothing to show.
        fanionAlliance.sprite = GUIContentManager.instance.getPictoSprite("noalliance");
        fanionAlliance.color = Color.white;
        alliancename.text = string.Empty;
        imageFacebook.enabled = false;

        // Ask personnal server stats
        askCountResearches();
        askPvpRank();
        askAlliance();
        askFacebookPicture();

        // User of this popup is the player itself
        if (userDisplayed.userId == Player.instance.userData.userId)
        {
            messageButton.gameObject.SetActive(false);
            visitButton.gameObject.SetActive(false);
            duelButton.gameObject.SetActive(false);
        }
        else
        {
            if (SocialManager.instance.isVisitingFriend)
            {
                // Cant visit from another island visit
                visitButton.interactable = false;
                duelButton.interactable = false;             // and cant duel while visiting              
            }
            else
            {
                visitButton.interactable = true;
                duelButton.interactable = true;
            }
        }

        // Search is friend
        Friendship friendship = SocialManager.instance.friendships.Find(
            delegate (Friendship comp)
            {
                return comp.friendId == userDisplayed.userId;
            }
        );

        // Messages only go to mutual friends, and never while visiting another island.
        if (SocialManager.instance.isVisitingFriend || friendship == null || !friendship.mutual)
        {
            // Only can send message to user friend
            messageButton.interactable = false;
        }
        else
        {
            messageButton.interactable = true;
        }

        // Stat perso

        instanciateNewPersonalRecord("Popup_Statistics_PVPCount", u.pvpCombatCount.ToString("### ### ##0"));
        // This row is skipped when there are no combats, which avoids dividing by zero. For
        // example, 30 wins out of 40 combats gives "75.0%".
        if(u.pvpCombatCount > 0) instanciateNewPersonalRecord("Popup_Statistics_PVPRatio", ((float)u.winPvpCombatCount / (float)u.pvpCombatCount * 100).ToString("0.0")+"%");
        // Every comma-separated entry of campainLevelStars must parse as an integer, or int.Parse
        // throws. For example, "3,2,0" gives 5.
        instanciateNewPersonalRecord("Popup_Statistics_CampainStar", calculateAllStars(u.campainLevelStars).ToString() + " / 153");
        instanciateNewPersonalRecord("Popup_Statistics_WinWithGift", u.winWithGift.ToString("### ### ##0"));
        instanciateNewPersonalRecord("Popup_Statistics_BoatGiven", u.boatGivenCount.ToString("### ### ##0"));
        instanciateNewPersonalRecord("Popup_Statistics_LoginCount", u.connectionsCount.ToString("### ### ##0"));
        instanciateNewPersonalRecord("Popup_Statistics_LoginStreak", u.dailyLoginStreak.ToString("### ### ##0"));
    }

    /// <summary>
    /// Sums start + (start - 1) + ... + 1, so 4 gives 10, and zero or a negative value gives 0. The
    /// recursion depth equals start.
    /// </summary>
    int additionalStreak(int start)
    {
        if (start <= 0)
        {
            return 0;
        }
        return start + additionalStreak(start - 1);
    }

    /// <summary>
    /// Called to ask server player research infomations
    /// </summary>
    void askCountResearches()
    {
        // For the player's own profile the count comes from local data, with no server round trip.
        if (userDisplayed.userId == Player.instance.userData.userId)
        {
            researchCount.text = countResearches(Player.instance.researches).ToString();
        }
        else
        {
            ServerManager.instance.loadUserResearches(userDisplayed.userId, delegate (List<Research> userRes) {
                // The answer may arrive after the popup is destroyed; Unity's null comparison
                // catches a destroyed Text.
                if(researchCount != null)
                {
                    researchCount.text = countResearches(userRes).ToString();
                }
            });
        }        
    }

    int countResearches(List<Research> researches)
    {
        int count = 0;

        foreach (Research toFind in researches)
        {
            // Only building-level and research entries count, and their levels are summed: levels
            // 3 and 5 give 8.
            if(toFind.type == Research.researchType.buildingLevel.ToString() || toFind.type == Research.researchType.research.ToString())
            {
                count += toFind.researchLevel;
            }
        }

        return count;
    }

    void askPvpRank()
    {
        if (userDisplayed.userId == Player.instance.userData.userId)
        {
            pirateRank.text = Player.instance.actualRankingCombat.ToString("### ### ##0");

            // Set cup and league
            if (Player.instance.currentLeague != null)
            {
                cup.gameObject.SetActive(true);

                cup.sprite = GUIContentManager.instance.getCupSprites(Player.instance.currentLeague.leagueID);
            }
        }
        else
        {
            ServerManager.instance.loadRankingData(userDisplayed.userId, delegate (PlayerRanking ranking) {

                cup.gameObject.SetActive(true);

                cup.sprite = GUIContentManager.instance.getCupSprites(ranking.leagueID);
                // A negative score is shown as "-".
                pirateRank.text = ranking.totalScore < 0 ? "-" : PriceShortener.smallShortenPrice(ranking.totalScore, false);
            });
        }    
    }

    void askAlliance()
    {
        // While visiting, the alliance comes from the visited friend's data in SocialManager, not
        // from userDisplayed.allianceId. If it has no name, the default flag stays.
        if (SocialManager.instance.isVisitingFriend)
        {
            if (SocialManager.instance.friendAlliance != null && !string.IsNullOrEmpty(SocialManager.instance.friendAlliance.name))
            {
                fanionAlliance.sprite = AllianceManager.instance.getSpriteAvailableFlag(SocialManager.instance.friendAlliance.pictoIndex);
                fanionAlliance.color = AllianceManager.instance.getColorFromHexCode(SocialManager.instance.friendAlliance.colorHexa);
                alliancename.text = SocialManager.instance.friendAlliance.name;
            }        
        }
        else
        {
            // "newPlayersArchipel" is treated as having no alliance.
            if (!string.IsNullOrEmpty(userDisplayed.allianceId) && !userDisplayed.allianceId.Equals("newPlayersArchipel"))
            {
                if (userDisplayed.userId == Player.instance.userData.userId)
                {
                    fanionAlliance.sprite = AllianceManager.instance.getSpriteAvailableFlag(AllianceManager.instance.alliance.pictoIndex);
                    fanionAlliance.color = AllianceManager.instance.getColorFromHexCode(AllianceManager.instance.alliance.colorHexa);
                    alliancename.text = AllianceManager.instance.alliance.name;
                }
                else
                {
                    ServerManager.instance.loadAlliance(userDisplayed.allianceId, delegate (Alliance alliance) {

                        fanionAlliance.sprite = AllianceManager.instance.getSpriteAvailableFlag(alliance.pictoIndex);
                        fanionAlliance.color = AllianceManager.instance.getColorFromHexCode(alliance.colorHexa);
                        alliancename.text = alliance.name;
                    });
                }
            }
        }
    }

    /// <summary>
    /// Ask for Facebook picture
    /// </summary>
    void askFacebookPicture()
    {
        // A picture is requested only when the user has a Facebook id and the local player is
        // logged on Facebook.
        if (!string.IsNullOrEmpty(userDisplayed.userFacebookId) && SocialManager.instance.isLoggedOnFacebook)
        {
            if (userDisplayed.userId == Player.instance.userData.userId)
            {
                imageKing.enabled = false;
                imageFacebook.enabled = true;
                imageFacebook.texture = SocialManager.instance.userTexture;
            }

            // Every "fb" is removed from the id, the same way setFacebookPictures strips it before
            // comparing.
            SocialManager.instance.getFriendTexture(userDisplayed.userFacebookId.Replace("fb", string.Empty));
        }
    }

    /// <summary>
    /// On Facebook picture response
    /// </summary>
    /// <param name="idFacebook"></param>
    /// <param name="pictureRequested"></param>
    void setFacebookPictures(string idFacebook, Texture2D pictureRequested)
    {
        // Check that this is our user
        if (userDisplayed != null && !string.IsNullOrEmpty(userDisplayed.userFacebookId) && userDisplayed.userFacebookId.Replace("fb", string.Empty) == idFacebook)
        {
            imageKing.enabled = false;
            imageFacebook.enabled = true;
            imageFacebook.texture = pictureRequested;
        }
    }

    int calculateAllStars(string campaign)
    {
        int stars = 0;

        // split campaign
        string[] join = campaign.Split(',');
        for (int i = 0; i < join.Length; i++)
        {
            stars += int.Parse(join[i]);
        }

        return stars;
    }

    void instanciateNewPersonalRecord(string titleKey, string value)
    {
        GameObject pr = Instantiate(personalRecord);
        pr.transform.SetParent(personalRecordRoot);
        // SetParent keeps the world transform, so local position and scale are reset to sit inside
        // the root. SetAsLastSibling keeps rows in call order.
        pr.transform.localPosition = Vector3.zero;
        pr.transform.localScale = Vector3.one;
        pr.transform.SetAsLastSibling();
        pr.SetActive(true);

        // The record template must have children named "Title" and "Stats".
        pr.transform.FindChild("Title").GetComponent<Text>().text = GameLocalization.instance.Get(titleKey);
        pr.transform.FindChild("Stats").GetComponent<Text>().text = value;
    }

    /// <summary>
    /// Create new battle
    /// </summary>
    public void duel()
    {
        // Close all
        closeAll();

        // Check if player have all ships to fight
        if (!Player.instance.fleetIsOrganizedCorrectly())
        {
            TipPopupManager.instance.callTip(TipPopupManager.TypeTip.HELP, new string[] { "GridIsFull" });
            return;
        }

        // Ask to create battle
        GameManager.instance.goToSelectOpponent(userDisplayed.userId);
    }

    /// <summary>
    /// Visit user
    /// </summary>
    public void visit()
    {
        // Close all
        closeAll();

        // Ask to visit
        SocialManager.instance.visitFriendIsland(userDisplayed.userId, userDisplayed.userDisplayName);
    }

    /// <summary>
    /// Send message
    /// </summary>
    public void message()
    {
        // Close all
        closeAll();

        // Ask to send message
        GameObject smessage = GUIManager.instance.displayUIElement("MessagePopup", false, true);
        smessage.GetComponent<WriteOrReadMessagePopup>().init(userDisplayed.userDisplayName, userDisplayed.userId, Player.instance.userData.userDisplayName, Player.instance.userData.userId, false, String.Empty);
    }

	// Update is called once per frame
	void Update ()
    {
	}

    /// <summary>
    /// Close only this popup
    /// </summary>
    public void close()
    {
        GUIManager.instance.hideUIElement(name, false, false);
    }

    /// <summary>
    /// Close this popup and require to close parent
    /// </summary>
    void closeAll()
    {
        // Passing true also asks GUIManager to close the parent element.
        GUIManager.instance.hideUIElement(name, true, false);
    }
}
