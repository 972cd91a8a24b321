/*
 * Shows a friend's entry and swaps in their profile picture when one arrives for the matching id.
 */
using UnityEngine;
using UnityEngine.UI;

public class CampaignFriendObject : MonoBehaviour {
    public string id;
    public RawImage texture;
    public Image flagSprite;
    public Text username;


    void Awake () {
        // Subscribed for the object's whole life and removed in OnDestroy.
        Events.instance.FriendFacebookPictureReceived += pictureReceived;
    }
    
    public void pictureReceived (string idUser, Texture2D tex)
    {
        if (this.id.Equals( idUser ))
        {
            this.texture.texture = tex;
            // The flag is hidden once a real picture replaces it.
            flagSprite.enabled = false;
        }
    }

    void OnDestroy ()
     {
        Events.instance.FriendFacebookPictureReceived -= pictureReceived;
     }

}
