using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Mail popup: reads a mail, or writes one to a player.
/// </summary>
public class WriteOrReadMessagePopup : MonoBehaviour
{
	public Text title;
	public Text messageText;      // the mail read
	public InputField messageInput; // the mail written
	public GameObject sendButton;

	public string toName;
	public string toId;
	public string fromName;
	public string fromId;
	public bool readMode;

	/// <summary>
	/// The title is the sender, or "toMessage" and the recipient when the player is the sender
	/// (as MessageLine titles a mail). Read mode shows msg; write mode shows an empty field to write in.
	/// </summary>
	public void init(string toName, string toId, string fromName, string fromId, bool readMode, string msg)
	{
		this.toName = toName;
		this.toId = toId;
		this.fromName = fromName;
		this.fromId = fromId;
		this.readMode = readMode;

		if (fromId == Player.instance.userData.userId) {
			title.text = GameLocalization.instance.Get("toMessage") + " " + toName;
		} else {
			title.text = fromName;
		}

		messageText.gameObject.SetActive(readMode);
		messageInput.gameObject.SetActive(!readMode);
		sendButton.SetActive(!readMode);

		messageText.text = readMode ? msg : string.Empty;
		messageInput.text = readMode ? string.Empty : msg;
	}
}
