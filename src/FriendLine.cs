/*
 * One friend's row in the friend list: name, real Facebook name, picture or alliance flag,
 * last-connection status, and the state of the boat gifts received from and sent to that friend,
 * with buttons that forward to FriendListUI. init fills the fixed parts and both gift panels and
 * leaves the row at alpha 0. Start makes it visible, refreshes connection and alliance status, and
 * subscribes to the refresh and picture events, which OnDestroy detaches. Server replies come back
 * through onBoatGiftCreated, myGiftRefreshed and onBoatGiftRewardClaimed, which update giftSent
 * and redraw the sent panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using PlayerIOClient;

public class FriendLine : MonoBehaviour
{
    public FriendListUI friendListUI;

    public BoatGift giftReceived;

    public BoatGift giftSent;

    public RawImage facebookFriendPic;
    public Image friendFanion;
    public Image friendFanionBig;
    public Sprite basicFlag;

    public Text friendName;

    public Text realName;
    public Text lastConnection;

    /// <summary>
    /// Colors for connected, recently disconnected and long disconnected, read by index 0 to 2 in
    /// the connection status code.
    /// </summary>
    public Color[] colorForAFK;

    /// <summary>
    /// Hour values read by index 0 to 3. Entry 1 separates recent from long disconnection, entries
    /// 0 and 2 are where each color fade starts, and entries 1 and 3 are the fade lengths.
    /// </summary>
    public int[] afkStepInHours;

    public Friendship friendship;

    public GameObject actionButton;

    public GameObject contenerSent;
    public GameObject sendHelpButton;
    public GameObject rewardDiamButton;
    public GameObject rewardGoldButton;
    public GameObject contenerAsk;
    public GameObject askHelpButton;
    public GameObject helpAskedButton;
    public GameObject deleteButton;

    public GameObject maskSent;
    public GameObject maskReceived;

    public Text goldPriceReward;
    public Text usedLabel;
    public Text destroyedLabel;

    public ResearchButton boatSent;
    public Text sentShipName;
    public DecorationController46 sentShipDeco;
    public Text sentShipTimer;

    public ResearchButton boatReceived;
    public Text receivedShipName;
    public DecorationController46 receivedShipDeco;
    public Text receivedShipTimer;

    public GameObject pleaseWait;

    public Image buoyPicto;

    /// <summary>
    /// Set once a Facebook texture is shown; it selects the small flag beside the picture over the
    /// big flag alone.
    /// </summary>
    private bool hasAFacebookPicture = false;

    /// <summary>
    /// Lets a caller run init before Start without Start repeating it.
    /// </summary>
    private bool hasBeenInit = false;

    /// <summary>
    /// When set, Start draws from the friendship it already holds, without looking it up again or
    /// subscribing to the refresh events.
    /// </summary>
    public bool dontRefreshAtStart = false;


    void Start()
    {
        if (!hasBeenInit)
        {
            init();
        }

        // Undoes the alpha 0 set at the end of init, so the row appears once Start has run.
        GetComponent<CanvasGroup>().alpha = 1;


        if (!dontRefreshAtStart)
        {
            onRefreshConnection();
            onRefreshAlliance();

            Events.instance.FriendshipConnectionRefreshedEvent += onRefreshConnection;
            Events.instance.FriendshipAllianceRefreshedEvent += onRefreshAlliance;
        }
        else
        {
            refreshCurrentConnection();
            refreshCurrentAlliance();
        }

        pleaseWait.gameObject.SetActive(false);

        // This is subscribed whatever dontRefreshAtStart is. OnDestroy removes all three handlers,
        // and removing a handler that was never added does nothing.
        Events.instance.FriendFacebookPictureReceived += friendFacebookPictureReceived;
    }

    void OnDestroy()
    {
        Events.instance.FriendFacebookPictureReceived -= friendFacebookPictureReceived;
        Events.instance.FriendshipConnectionRefreshedEvent -= onRefreshConnection;
        Events.instance.FriendshipAllianceRefreshedEvent -= onRefreshAlliance;
    }

    public void init()
    {
        hasBeenInit = true;
        realName.text = String.Empty;
        friendName.text = friendship.friendDisplayName;

        // The default picture stays until a Facebook texture is found in the cache or arrives.
        facebookFriendPic.texture = friendListUI.defaultFriendPic;
        

        if (SocialManager.instance.isLoggedOnFacebook 
            && !String.IsNullOrEmpty(friendship.friendFacebookId))
        {

            if (SocialManager.instance.friendsNames.ContainsKey(friendship.friendFacebookId))
            {
                realName.text = SocialManager.instance.friendsNames[friendship.friendFacebookId];
            }

            if (SocialManager.instance.friendsPicturesRequested.ContainsKey(friendship.friendFacebookId))
            {
                hasAFacebookPicture = true;
                facebookFriendPic.texture = SocialManager.instance.friendsPicturesRequested[friendship.friendFacebookId];
            }
            else
            {
                // The request uses the id with "fb" removed, so friendFacebookPictureReceived
                // accepts both the stored id and the stripped one.
                SocialManager.instance.getFriendTexture(friendship.friendFacebookId.Replace("fb", String.Empty));
            }
        }


        // A row with this exact display name gets no delete button.
        if (friendship.friendDisplayName == "syrovex")
        {
            deleteButton.SetActive(false);
        }


        displayReceivedGift();
        displaySentGift();

        GetComponent<CanvasGroup>().alpha = 0;
    }

    public void friendFacebookPictureReceived(String id, Texture2D tetxure)
    {
        if (!String.IsNullOrEmpty(friendship.friendFacebookId)
            && (id == friendship.friendFacebookId || id == friendship.friendFacebookId.Replace("fb", String.Empty)))
        {
            facebookFriendPic.texture = tetxure;
            hasAFacebookPicture = true;
            // Redraws the flags now that a picture exists, swapping the big flag for the small one
            // beside the photo.
            onRefreshAlliance();
        }
    }

    /// <summary>
    /// Received panel: with no gift it shows the ask-help button. An unused gift shows the 3D boat
    /// and the time left. A used gift is masked and shows the wait time, plus a used or destroyed
    /// label chosen by ship.alive.
    /// </summary>
    public void displayReceivedGift()
    {
        helpAskedButton.SetActive(false);

        if (giftReceived != null)
        {
            askHelpButton.SetActive(false);
            contenerAsk.SetActive(true);
            receivedShipDeco.updateDecoration(giftReceived.ship.level);
            if (!String.IsNullOrEmpty(giftReceived.ship.name))
            {
                receivedShipName.text = giftReceived.ship.name;
            }
            else
            {
                // Ships without a custom name fall back to the localized title of their type.
                receivedShipName.text = GameLocalization.instance.Get("Research_" + giftReceived.ship.type + "_Title");
            }

            if (!giftReceived.combatDone)
            {
                maskReceived.SetActive(false);

                boatReceived.init3DBoat(giftReceived.ship.type.ToString(), -1, false);

                // Seconds left equals gift date plus gift duration minus server time. For example,
                // a gift at 10:00 with a 60-minute duration, checked at 10:45, gives 900.
                double secondForTimer = (giftReceived.giftDate.AddMinutes(Player.instance.boatGiftDurationInMinutes) - Player.instance.getServerTime()).TotalSeconds;
                receivedShipTimer.text = GameLocalization.instance.Get("Popup_FriendList_TimeLeft").Replace("_TIME", TimeFormatter.formatTimeTruncatedBetter(secondForTimer, false, true, true, false));
            }
            else
            {
                maskReceived.SetActive(true);
                // Rearranged, this is the same value as in the unused case (gift date plus
                // duration minus now), shown with the wait text instead.
                double secondForTimer = (giftReceived.giftDate - Player.instance.getServerTime().AddMinutes(-Player.instance.boatGiftDurationInMinutes)).TotalSeconds;
                receivedShipTimer.text = GameLocalization.instance.Get("Popup_FriendList_Wait").Replace("_TIME", TimeFormatter.formatTimeTruncatedBetter(secondForTimer, false, true, true, false));
                usedLabel.enabled = giftReceived.ship.alive;
                destroyedLabel.enabled = !giftReceived.ship.alive;
            }
        }
        else
        {
            askHelpButton.SetActive(true);
            maskReceived.SetActive(false);
            contenerAsk.SetActive(false);
        }
    }

    /// <summary>
    /// Sent panel, with four states. No gift shows the send button. An unfinished combat shows the
    /// 3D boat and the time left. A finished but unclaimed gift shows a gold or diamond claim
    /// button with the container hidden. A finished and claimed gift is masked and shows the wait
    /// timer.
    /// </summary>
    public void displaySentGift()
    {
        rewardGoldButton.SetActive(false);
        rewardDiamButton.SetActive(false);

        if (giftSent != null)
        {
            
            sendHelpButton.SetActive(false);

            sentShipDeco.updateDecoration(giftSent.ship.level);

            if (!String.IsNullOrEmpty(giftSent.ship.name))
            {
                sentShipName.text = giftSent.ship.name;
            }
            else
            {
                sentShipName.text = GameLocalization.instance.Get("Research_" + giftSent.ship.type + "_Title");
            }

            if (giftSent.combatDone)
            {
                if (!giftSent.isRewarded)
                {
                    //Claim reward button
                    contenerSent.SetActive(false);
                    maskSent.SetActive(false);
                    // Only "gold" and "diamond" get a button; any other reward type leaves neither
                    // a container nor a claim button visible.
                    if (giftSent.rewardType == "gold")
                    {
                        // The gold button shows the amount; for example, 100 appears as "+100".
                        goldPriceReward.text = "+" + giftSent.rewardAmount;
                        rewardGoldButton.SetActive(true);
                    }
                    else if (giftSent.rewardType == "diamond")
                    {
                        rewardDiamButton.SetActive(true);
                    }
                }
                else
                {
                    contenerSent.SetActive(true);
                    maskSent.SetActive(true);
                    double secondForTimer = (giftSent.giftDate - Player.instance.getServerTime().AddMinutes(-Player.instance.boatGiftDurationInMinutes)).TotalSeconds;
                    sentShipTimer.text = GameLocalization.instance.Get("Popup_FriendList_Wait").Replace("_TIME", TimeFormatter.formatTimeTruncatedBetter(secondForTimer, false, true, true, false));
                }
            }
            else
            {
                contenerSent.SetActive(true);
                maskSent.SetActive(false);

                double secondForTimer = (giftSent.giftDate.AddMinutes(Player.instance.boatGiftDurationInMinutes) - Player.instance.getServerTime()).TotalSeconds;
                sentShipTimer.text = GameLocalization.instance.Get("Popup_FriendList_TimeLeft").Replace("_TIME", TimeFormatter.formatTimeTruncatedBetter(secondForTimer, false, true, true, false));

                boatSent.init3DBoat(giftSent.ship.type.ToString(), -1, false);
            }
        }
        else
        {
            sendHelpButton.SetActive(true);
            contenerSent.SetActive(false);
            maskSent.SetActive(false);
        }
    }

    public void askHelp()
    {
        friendListUI.askHelp(friendship.friendId);
        // Swaps the buttons locally without waiting for the server; the next displayReceivedGift
        // call hides helpAskedButton again.
        askHelpButton.SetActive(false);
        helpAskedButton.SetActive(true);
    }

    public void giveShip()
    {
        friendListUI.giveShip(friendship.friendId);
    }

    /// <summary>
    /// Plays the reward sound and shows pleaseWait, with both claim buttons hidden, until
    /// onBoatGiftRewardClaimed answers for this gift id.
    /// </summary>
    public void claimReward()
    {
        GameObject.Instantiate(friendListUI.rewardSound);
        pleaseWait.gameObject.SetActive(true);
        rewardGoldButton.SetActive(false);
        rewardDiamButton.SetActive(false);
        friendListUI.claimReward(giftSent.id);
    }

    public void deleteFriend()
    {
        GameObject confirmPopupGo = GUIManager.instance.displayUIElement("ConfirmPopup",true,true);
        confirmPopupGo.GetComponent<ConfirmMessagePopup>().confirmationTitle = GameLocalization.instance.Get("Warning");
        confirmPopupGo.GetComponent<ConfirmMessagePopup>().confirmationMessage = GameLocalization.instance.Get("Confirm_deleteFriend_Msg");
        confirmPopupGo.GetComponent<ConfirmMessagePopup>().confirmationQuestion = GameLocalization.instance.Get("Confirm_deleteFriend_Question");
        // Pointing the popup at this row is what lets acceptance reach confirm.
        confirmPopupGo.GetComponent<ConfirmMessagePopup>().reciever = this.gameObject;
    }

    public void confirm()//called by messageReceiver
    {
        ServerManager.instance.sendDeleteFriendship(friendship.friendId);
        // Removes the friendship from the local list right after the server request, then fires
        // the refresh event so friend-list listeners can redraw without it.
        SocialManager.instance.friendships.Remove(friendship);

        Events.instance.FireRefreshFriendListEvent();
    }

    public void action()
    {
        GameObject playerInfoPopup = GUIManager.instance.displayUIElement("PlayerInfoPopup",true,true);
        playerInfoPopup.GetComponent<StatisticsPopup>().init(friendship.friendId);
    }


    public void onBoatGiftCreated(String giftId, String friendId)
    {
        if (friendship.friendId == friendId)
        {
            // Only gifts for this friend trigger a reload; the loaded gift comes back through
            // myGiftRefreshed.
            ServerManager.instance.loadSpecificGift(giftId, myGiftRefreshed);
        }
    }

    public void myGiftRefreshed(BoatGift refreshedGift)
    {

        // A destroyed Unity component compares equal to null, so a reply that arrives after the
        // row is gone is skipped.
        if(this != null)
        {
            
            giftSent = refreshedGift;
            displaySentGift();
        }
    }

    public void onBoatGiftRewardClaimed(String giftId, int goldBonus, int manaBonus)
    {
        //Check if we have to remove the boat
        if (giftSent != null && giftSent.id == giftId)
        {
            // Only the matching sent gift is handled. A diamond reward animates one diamond plus
            // any positive gold and mana bonus; any other type plays a fixed 100-gold animation.
            pleaseWait.gameObject.SetActive(false);
            if (ResourcesGUI.instance != null)
            {
                if (giftSent.rewardType == "diamond")
                {
                    ResourcesGUI.instance.animResourceGain("diamond", 1, 1f);
                    if (goldBonus > 0)
                    {
                        ResourcesGUI.instance.animResourceGain("gold", goldBonus, 0.5f);
                    }
                    if (manaBonus > 0)
                    {
                        ResourcesGUI.instance.animResourceGain("mana", manaBonus, 0.5f);
                    }
                }
                else
                {
                    ResourcesGUI.instance.animResourceGain("gold", 100, 0.1f);
                }
            }

            // Once the gift duration has passed, the gift is dropped and the send button returns;
            // before that, it is marked rewarded and shown masked with its wait timer. For
            // example, a gift at 10:00 with 60 minutes, claimed at 11:05, is cleared.
            if (Player.instance.getServerTime().CompareTo(giftSent.giftDate.AddMinutes(Player.instance.boatGiftDurationInMinutes)) > 0)
            {
                giftSent = null;
            }
            else
            {
                giftSent.isRewarded = true;
            }

            displaySentGift();
        }
    }

    /// <summary>
    /// The held friendship is first replaced by the current entry with the same friendId in
    /// SocialManager's list. If that entry is gone, nothing is redrawn.
    /// </summary>
    public void onRefreshConnection()
    {
        //Try to refresh friendship
        if (friendship != null)
        {
            Friendship current = SocialManager.instance.friendships.Find(c => c != null && c.friendId == friendship.friendId);
            if (current == null)
            {
                return;
            }
            friendship = current;

            double secondsSinceDisconnection = (Player.instance.getServerTime() - friendship.lastDeconnection).TotalSeconds;

            // A disconnection year of 2013 or earlier shows no status text.
            if (friendship.lastDeconnection.Year <= 2013)
            {
                lastConnection.text = String.Empty;
            }
            else
            {

                //Connected
                if ((DateTime.Compare(friendship.lastConnection, friendship.lastDeconnection) > 0 || secondsSinceDisconnection <= 0))
                {
                    // The friend counts as connected when the last connection is later than the
                    // last disconnection, or when the disconnection time is not in the past.
                    lastConnection.text = GameLocalization.instance.Get("friendConnected");
                    lastConnection.color = colorForAFK[0];
                }
                else if (secondsSinceDisconnection / 3600 <= afkStepInHours[1])
                {
                    lastConnection.text = GameLocalization.instance.Get("friendDisconnected").Replace("_TIME", TimeFormatter.formatTimeTruncatedLongString(secondsSinceDisconnection, true, true, true, true, true));
                    // The color fades from colorForAFK[0] to [1] by (hours minus
                    // afkStepInHours[0]) divided by afkStepInHours[1], clamped to 0..1. For
                    // example, with steps 0 and 24, 12 hours gives 0.5, halfway between the two
                    // colors.
                    lastConnection.color = Color.Lerp(colorForAFK[0], colorForAFK[1], Mathf.Clamp((float)(secondsSinceDisconnection / 3600 - afkStepInHours[0]) / afkStepInHours[1], 0, 1));
                }
                else
                {
                    lastConnection.text = GameLocalization.instance.Get("friendLongDisconnected").Replace("_TIME", TimeFormatter.formatTimeTruncatedLongString(secondsSinceDisconnection, true, true, true, true, true));
                    // Beyond afkStepInHours[1] hours, the fade runs from colorForAFK[1] to [2],
                    // starting at afkStepInHours[2] hours and lasting afkStepInHours[3] hours.
                    lastConnection.color = Color.Lerp(colorForAFK[1], colorForAFK[2], Mathf.Clamp((float)(secondsSinceDisconnection / 3600 - afkStepInHours[2]) / afkStepInHours[3], 0, 1));
                }
            }
        }
    }

    /// <summary>
    /// Flag display: with a Facebook picture, the small flag sits beside the picture; without one,
    /// only the big flag shows. A negative pictoIndex uses basicFlag.
    /// </summary>
    public void onRefreshAlliance()
    {
        if (friendship != null)
        {
            Friendship current = SocialManager.instance.friendships.Find(c => c != null && c.friendId == friendship.friendId);
            if (current == null)
            {
                return;
            }
            friendship = current;
            // A fully transparent alliance color is replaced by the neutral color, written into
            // the friendship entry found in the list.
            if (friendship.allianceColor.a == 0)
            {
                friendship.allianceColor = BoatsManager.instance.NeutralColor;
            } 

            if (hasAFacebookPicture)
            {
                friendFanion.enabled = true;
                friendFanionBig.enabled = false;

                friendFanion.sprite = friendship.pictoIndex >= 0 ? AllianceManager.instance.getSpriteAvailableFlag(friendship.pictoIndex) : basicFlag;
                friendFanion.color = friendship.allianceColor;
                facebookFriendPic.enabled = true;
            }
            else
            {
                facebookFriendPic.enabled = false;
                friendFanion.enabled = false;
                friendFanionBig.enabled = true;
                friendFanionBig.sprite = friendship.pictoIndex >= 0 ? AllianceManager.instance.getSpriteAvailableFlag(friendship.pictoIndex) : basicFlag;
                friendFanionBig.color = friendship.allianceColor;
            }
        }
    }

    /// <summary>
    /// Applies the same status rules as onRefreshConnection, but to the friendship already held,
    /// without looking it up again.
    /// </summary>
    public void refreshCurrentConnection()
    {
        if (friendship != null)
        {
            double secondsSinceDisconnection = (Player.instance.getServerTime() - friendship.lastDeconnection).TotalSeconds;

            if (friendship.lastDeconnection.Year <= 2013)
            {
                lastConnection.text = String.Empty;
            }
            else
            {

                //Connected
                if ((DateTime.Compare(friendship.lastConnection, friendship.lastDeconnection) > 0 || secondsSinceDisconnection <= 0))
                {
                    lastConnection.text = GameLocalization.instance.Get("friendConnected");
                    lastConnection.color = colorForAFK[0];
                }
                else if (secondsSinceDisconnection / 3600 <= afkStepInHours[1])
                {
                    lastConnection.text = GameLocalization.instance.Get("friendDisconnected").Replace("_TIME", TimeFormatter.formatTimeTruncatedLongString(secondsSinceDisconnection, true, true, true, true, true));
                    lastConnection.color = Color.Lerp(colorForAFK[0], colorForAFK[1], Mathf.Clamp((float)(secondsSinceDisconnection / 3600 - afkStepInHours[0]) / afkStepInHours[1], 0, 1));
                }
                else
                {
                    lastConnection.text = GameLocalization.instance.Get("friendLongDisconnected").Replace("_TIME", TimeFormatter.formatTimeTruncatedLongString(secondsSinceDisconnection, true, true, true, true, true));
                    lastConnection.color = Color.Lerp(colorForAFK[1], colorForAFK[2], Mathf.Clamp((float)(secondsSinceDisconnection / 3600 - afkStepInHours[2]) / afkStepInHours[3], 0, 1));
                }
            }
        }
    }

    /// <summary>
    /// Always shows the big flag with the picture hidden, and uses pictoIndex directly with no
    /// basicFlag fallback.
    /// </summary>
    public void refreshCurrentAlliance()
    {
        facebookFriendPic.enabled = false;
        friendFanion.enabled = false;
        friendFanionBig.enabled = true;
        friendFanionBig.sprite = AllianceManager.instance.getSpriteAvailableFlag(friendship.pictoIndex);
        friendFanionBig.color = friendship.allianceColor;
    }

}
