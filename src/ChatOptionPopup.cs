/*
 * Actions on a chat message's author: view their profile, add them as a friend, open the alliance
 * list, or report the message.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatOptionPopup : MonoBehaviour {
    public string username;
    public string message;
    public bool isAlliancePopup;

    public GameObject signalButton;
	public GameObject signalButtonDone;

	public Button addFriendButton;
	public Button shareBoatButton;
	public Button signalButtonObj;

	void Start()
	{
		// Reporting and adding yourself are turned off.
		if(username.Equals(Player.instance.userData.userDisplayName) )
		{
			this.signalButtonObj.interactable = false;
			this.addFriendButton.interactable = false;
		}

		// In alliance chat, the add-friend button is swapped for the share-boat button.
		if(ChatUI.instance.isInAllianceChat())
		{
			this.addFriendButton.gameObject.SetActive(false);
			this.shareBoatButton.gameObject.SetActive(true);
		}
		else
		{
			this.addFriendButton.gameObject.SetActive(true);
			this.shareBoatButton.gameObject.SetActive(false);
		}
	}

	public void seeProfile(){

        GameObject win = GUIManager.instance.displayUIElement("PlayerInfoPopup", true , true );
		// The profile is looked up by the lowercased name.
		win.GetComponent<StatisticsPopup>().initByName(username.ToLower());
	}

	public void addFriend()
	{
		GameObject win = GUIManager.instance.displayUIElement("AddFriendPopup", true, true);
		win.GetComponent<AddFriendByNameGUI>().startWithAutoName = true;
		win.GetComponent<AddFriendByNameGUI>().autoName = username;
	}

	public void seeFriend()
	{
		GameObject win = GUIManager.instance.displayUIElement("FriendListPopup", true, true);
		win.GetComponent<FriendListUI>().onglets.changeOngletById("Alliance",true);
	}

	public void report()
	{
		// Shows the done state right away, before the request is sent.
		signalButton.SetActive(false);
		signalButtonDone.SetActive(true);

        // Sends the trimmed, lowercased name together with the reported message.
        ServerManager.instance.sendTribunalRequest( this.username.Trim().ToLower(), this.message );
    }

    public void close() {
        GUIManager.instance.hideUIElement(gameObject.name, false, false);
    }

}
