/*
 * Accepting asks the server to claim the event reward, spawns a sound object, and hides this popup
 * by name.
 */
using UnityEngine;

public class SpecialEventPopup : MonoBehaviour {

    public GameObject sound;
	public void accept () {
        ServerManager.instance.sendClaimEventReward();

        GameObject.Instantiate(sound);
        GUIManager.instance.hideUIElement(this.gameObject.name);
	}

 
}
