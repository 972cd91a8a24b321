/*
 * Battle spell button that forwards clicks to BattleUI and shows cooldown and block states. A
 * cooldown disables the button and shows a clock. Blocking has two overlays, one for missing mana
 * and one for a general block. They share blockImage and are tracked so that lifting one does not
 * hide the other.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpellButton : MonoBehaviour {

    public SpellManager.SpellName spellName;
    public int availableAt;

    public BattleUI manager;
    public GameObject activeAura;
    public Button button;
	public Image spellImage;
	public Image clockImage;
    public Image blockImage;

	public Text cooldown;
    public GameObject blocked;

	public GameObject manaBlocked;
	bool manaWasEnable;
	public void callSpell(){
		manager.invokeSpell(this);
	}

	public void goToCooldown(){
		button.interactable = false;
		clockImage.gameObject.SetActive(true);
	}
	public void recoverFromCooldown(){
		button.interactable = true;
		clockImage.gameObject.SetActive(false);
	}

	public void block(bool noMana){

		// A general block hides an active mana overlay and records this in manaWasEnable, so
		// unblock(false) can bring the overlay back.
		if(!noMana && manaBlocked.activeInHierarchy){
			manaWasEnable = true;
			manaBlocked.SetActive(false);
		}
        blockImage.gameObject.SetActive(true);
        if(noMana){
			manaBlocked.SetActive(true);
		}else{
			blocked.SetActive(true);
		}
	}

	public void unblock(bool noMana){
		if(noMana){
			manaBlocked.SetActive(false);
		}else{
			blocked.SetActive(false);
		}

		if(noMana){
			// Lifting the mana block clears the record so a later general unblock does not restore
			// it.
			manaWasEnable = false;
		}else{
			if(manaWasEnable){
				manaBlocked.SetActive(true);
			}
		}
        // The shared block image stays visible while either overlay is still active.
        blockImage.gameObject.SetActive(manaBlocked.activeInHierarchy || blocked.activeInHierarchy);
	}

}
