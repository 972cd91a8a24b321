/*
 * Opens the add-friend popup and closes itself, or just closes.
 */
using UnityEngine;
using UnityEngine.UI;

public class HookPopup : MonoBehaviour {

	public void hook() {
		GUIManager.instance.displayUIElement ("AddFriendPopup");
		close ();
	}

	public void close() {
		GUIManager.instance.hideUIElement (gameObject.name);
	}
}
