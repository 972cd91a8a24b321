/*
 * Swaps the first panel for a create or connect panel, sends the typed label text to ServerManager
 * to register or log in, and writes a localized result into the matching callback label. The
 * unlink methods clear a stored link and then reload through GameManager, and close hides the
 * popup by its GameObject name.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class AccountPopup : MonoBehaviour {

	public GameObject panel1;
	public GameObject panelCreate;
	public GameObject panelConnect;

	public UILabel createName;
	public UILabel createPwd;
	public UILabel createMail;
	public UILabel createCallback;

	public UILabel connectName;
	public UILabel connectPwd;
	public UILabel connectCallback;

	public UITexture texture;



	public void Start () {
		texture.mainTexture = SocialManager.instance.userTexture;
	}

	public void displayCreate () {
		panel1.SetActive (false);
		panelCreate.SetActive (true);
	}
	public void displayConnect () {
		panel1.SetActive (false);
		panelConnect.SetActive (true);
	}

	private void connect () {
		Debug.Log ("Name : " + connectName.text);
		// The name is sent before the login is attempted, and the failure handler sends an empty
		// string to clear it again.
		ServerManager.instance.sendConnectedQuickConnectAccount (connectName.text);
		ServerManager.instance.simpleConnectUser(connectName.text, connectPwd.text, true, delegate(string name) {
			connectCallback.text = GameLocalization.instance.Get("Success");
			Player.instance.properties.saveQuickCOnnect(connectName.text, connectPwd.text, false);
		}, delegate(PlayerIOClient.PlayerIOError error) {
			// Only these two error codes set a message, so any other failure leaves the label
			// showing its previous text.
			if(error.ErrorCode.Equals (PlayerIOClient.ErrorCode.InvalidPassword))
				connectCallback.text = GameLocalization.instance.Get("InvalidPassword");
			if(error.ErrorCode.Equals (PlayerIOClient.ErrorCode.UnknownUser))
				connectCallback.text = GameLocalization.instance.Get("ServerMessage_16");//User not found
			ServerManager.instance.sendConnectedQuickConnectAccount(string.Empty);
        });
	}
	private void create () {
		 // Names must be one or more ASCII letters or digits. For example, "Abc12" passes, while
		 // "ab c", "é1" or an empty name shows the alphanum message and nothing is sent to the
		 // server.
		 if (!Regex.Match(createName.text, @"^[a-zA-Z0-9]+$").Success){
			createCallback.text = GameLocalization.instance.Get("alphanum");
		} else {
			ServerManager.instance.registerUser (createName.text, createPwd.text, createMail.text, delegate (string name) {
				createCallback.text = GameLocalization.instance.Get("Success");
			}, delegate (PlayerIOClient.PlayerIORegistrationError error) {
				// Registration errors show the server's message text as it is, not a localized
				// string.
				createCallback.text = error.Message;
			});
		}
	}


		
	public void unlinkQuickConnect() {
		// On the main quick-connect device this returns at once, so the link stays and no
		// reconnect happens.
		if(Player.instance.properties.mainQuickConnectDevice) {
			return;
		}
		Player.instance.properties.unlinkQuickConnect();
		GameManager.instance.goToLoadingAndReconnect();
	}


	private void facebookConnect() {
		if(string.IsNullOrEmpty(Player.instance.properties.facebookId)) {
			SocialManager.instance.facebookInitAndLogin();
		}
	}
	public void unlinkFacebook() {
		Player.instance.properties.unlinkFacebook();
		FB.Logout();
		GameManager.instance.goToLoadingAndReconnect();
	}

	public void close()
	{
		GUIManager.instance.hideUIElement(gameObject.name, false);
	}

}//end class
