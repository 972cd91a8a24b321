/*
 * Asks the spell popup to focus this medal's level and plays the "Error" trigger when it refuses;
 * clicks are ignored while visiting a friend.
 */
using UnityEngine;
using UnityEngine.UI;

public class MedalController : MonoBehaviour {

	public SpellButtonPopup manager;
	public Animator medalOff;
	public Image medalOn;

	public int levelAssociate;

	public void onClickMedal(){
		
		if(SocialManager.instance.isVisitingFriend){return;}

		bool isFocused = manager.clickSpell(levelAssociate);
		if(!isFocused){
			medalOff.SetTrigger("Error");
		}
	}
}
