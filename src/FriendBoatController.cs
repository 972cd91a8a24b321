/*
 * Shows who gave a boat gift, with name, alliance flag and, when available, a Facebook picture;
 * next and previous forward to FriendBoatGrid. changeFriendInfo finds the giver in the friendship
 * list or, failing that, in the player's alliance. A missing picture is requested and applied
 * later by onFriendFacebookPictureReceived, which matches it against currentFriendFacebookId. That
 * handler is attached in Awake and detached in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FriendBoatController : MonoBehaviour
{
    public RawImage friendPic;
    public Image miniFanion;
    public Image fanion;

    public Text username;

    public GameObject nextButton;
    public GameObject previousButton;

    /// <summary>
    /// Number of gifts that can be browsed; at 1 or less, Update hides both navigation buttons.
    /// </summary>
    public int giftCount = 0;

    /// <summary>
    /// Facebook id whose picture is still awaited; it is empty when none is pending.
    /// </summary>
    private string currentFriendFacebookId;
    public Sprite basicFlag;

    void Awake()
    {
        Events.instance.FriendFacebookPictureReceived += onFriendFacebookPictureReceived;
    }

    // Use this for initialization
    void Start()
    {
        // Counts gifts whose ship is alive, whose combat is not done and whose giver is a friend,
        // plus every gift from an alliance member whatever its state. For example, two live gifts
        // from friends and one used gift from an ally give 3. The count is computed only here, in
        // Start.
        giftCount = Player.instance.giftsFromMyFriends.FindAll((c) => ((c.ship.alive && !c.combatDone && SocialManager.instance.friendships.Exists((d) => d.friendId.Equals(c.giverUserId)))
                                                              || (AllianceManager.instance.playerHasAnAlliance() && AllianceManager.instance.alliance.players.Exists((d) => d.Equals(c.giverUserId)))) 
                                                              ).Count;
    }

    public void changeFriendInfo(BoatGift gift)
    {
        Friendship friend = SocialManager.instance.friendships.Find(c => c.friendId == gift.giverUserId);

        // A giver who is not a friend but is in the player's alliance gets a temporary Friendship
        // built from alliance data. If that ally is missing from the allies list, the id and name
        // are left empty.
        if(friend == null && AllianceManager.instance.playerHasAnAlliance() && AllianceManager.instance.alliance.players.Exists(d => d.Equals(gift.giverUserId)))
        {
            friend = new Friendship();
            User user = AllianceManager.instance.allies.Find(c => c.userId == gift.giverUserId);
            friend.allianceColor = AllianceManager.instance.getColorFromHexCode(AllianceManager.instance.alliance.colorHexa);
            friend.pictoIndex = AllianceManager.instance.alliance.pictoIndex;
            friend.friendId = user != null ?  user.userId : string.Empty;
            friend.friendDisplayName = user != null ?  user.userDisplayName : string.Empty;
            friend.playerId = Player.instance.userData.userId;

        }

        // Resetting the pending id first means a late picture reply for a previously shown giver
        // is ignored.
        currentFriendFacebookId = String.Empty;
        friendPic.gameObject.SetActive(false);
        fanion.gameObject.SetActive(true);
        miniFanion.color = friend != null ? friend.allianceColor : Color.white;
        fanion.color = friend != null ? friend.allianceColor : Color.white;
        // A negative pictoIndex falls back to basicFlag.
        miniFanion.sprite = friend != null  && friend.pictoIndex >= 0 ? AllianceManager.instance.getSpriteAvailableFlag(friend.pictoIndex) : basicFlag;
        fanion.sprite = friend != null  && friend.pictoIndex >= 0 ? AllianceManager.instance.getSpriteAvailableFlag(friend.pictoIndex) : basicFlag;

        if (friend != null)
        {
            username.text = friend.friendDisplayName;

            if (SocialManager.instance.isLoggedOnFacebook 
                && !String.IsNullOrEmpty(friend.friendFacebookId))
            {
                // A cached texture replaces the flag at once; otherwise the id is remembered and a
                // download is requested.
                if (SocialManager.instance.friendsPicturesRequested.ContainsKey(friend.friendFacebookId))
                {
                    friendPic.texture = SocialManager.instance.friendsPicturesRequested[friend.friendFacebookId];
                    friendPic.gameObject.SetActive(true);
                    fanion.gameObject.SetActive(false);
                }
                else
                {
                    currentFriendFacebookId = friend.friendFacebookId;
                    SocialManager.instance.getFriendTexture(friend.friendFacebookId);
                }
            }

        }

    }

    void OnDestroy()
    {
        Events.instance.FriendFacebookPictureReceived -= onFriendFacebookPictureReceived;
    }

    public void onFriendFacebookPictureReceived(String id, Texture2D tetxure)
    {
        if (id.Equals(currentFriendFacebookId))
        {
            friendPic.texture = tetxure;
            friendPic.gameObject.SetActive(true);
            fanion.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        // The buttons are only ever hidden here, never shown again.
        if (nextButton.activeInHierarchy && giftCount <= 1)
        {
            nextButton.SetActive(false);
        }

        if (previousButton.activeInHierarchy && giftCount <= 1)
        {
            previousButton.SetActive(false);
        }
    }

    public void nextFriend()
    {
        FriendBoatGrid.instance.nextFriend();
    }

    public void previousFriend()
    {
        FriendBoatGrid.instance.previousFriend();
    }
}
