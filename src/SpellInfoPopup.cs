/*
 * Holds the fields that SpellButtonPopup.displayInfos fills in, and close hides the popup by its
 * object name.
 */
using UnityEngine.UI;
using UnityEngine;

public class SpellInfoPopup : MonoBehaviour {

    public Image spellIcon;
    public Text spellName;
    public Text[] desc ;
    public GameObject[] maskLock;
    public Text[] maskLevel;
    public Text shortDesc;


    public void close()
    {
        GUIManager.instance.hideUIElement(this.gameObject.name);
    }
}
