/*
 * Fills one line of the mail list with the sender, a short preview, an icon for sent or received
 * mail, and the mail's age. Clicking it marks the mail read and opens it in the message popup.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using PlayerIOClient;

public class MessageLine : MonoBehaviour {

	public NotificationBoardUI master;
	public Mail mail;
	public Text title;
	public Text messageShort;
	public Image logo;
	public Text date;

	private bool fromMe;
	
	public void init () {

		title.text = mail.fromUserName;

		// msg courte
		if(mail.message.Length > 75){
			messageShort.text = mail.message.Substring(0,75);
			messageShort.text+="...";
		}
		else{
			messageShort.text = mail.message;
		}

		if(mail.read){
			// Read mail has its icon dimmed to half opacity.
			logo.color = new Color(logo.color.r,logo.color.g,logo.color.b,0.5f);
		}

		// The creation date is treated as UTC and subtracted from the server time.
		TimeSpan t = Player.instance.getServerTime()- new DateTime(mail.dateCreation.Ticks,DateTimeKind.Utc);
		date.text = TimeFormatter.formatTimeTruncated(t.TotalSeconds,true,true,false);

		// When the age formats to nothing, it is shown as "< 01" followed by the short word for
		// hour.
		if(string.IsNullOrEmpty(date.text)){
			date.text = "< 01"+GameLocalization.instance.Get("hourShort") ;
		}
						
		fromMe = mail.fromUserId.Equals(Player.instance.userData.userId);

		// For mail the player sent, the title names the recipient instead of the sender.
		if(fromMe){
			logo.sprite = GUIContentManager.instance.getSprite("iconsend");
			title.text = GameLocalization.instance.Get("toMessage")+" "+mail.toUserName ;
		}
		else{
			logo.sprite = GUIContentManager.instance.getSprite("iconreceive");
		}
	}

	public void read(){

		// The read notice goes to the server only the first time.
		if(!mail.read){
			ServerManager.instance.sendMailRead(mail.key);
		}

		mail.read=true;
		logo.color = new Color(logo.color.r,logo.color.g,logo.color.b,0.5f);

		GameObject go = GUIManager.instance.displayUIElement("MessagePopup",true,true);
		go.GetComponent<WriteOrReadMessagePopup>().init(mail.toUserName,mail.toUserId,mail.fromUserName,mail.fromUserId,true,mail.message);
	}
}
