/*
 * One chat line. Clicking it can open the options popup for its author.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatObject : MonoBehaviour {
	public string username;
	public bool menuAccessible;
	public GameObject dateAndNameObj;
	public Text dateAndName;
    public Text alliance;
    public Image fanion;
    public Image fanionBis;
    public Text chatMessage;
    public GameObject top;
    public GameObject bot;

	public void click()
	{
		// When menuAccessible is false, the click does nothing.
		if ( menuAccessible )
		{
			GameObject win = GUIManager.instance.displayUIElement("ChatOptionPopup", false, true);
			// Hands the author and the message text to the new popup.
			win.GetComponent<ChatOptionPopup>().username = username;
			win.GetComponent<ChatOptionPopup>().message = chatMessage.text;
		}
	}

}
