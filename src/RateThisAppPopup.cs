/*
 * Rate popup with two buttons: one records the rating and opens the store review page in the
 * player's language, and the other calls refillBattleBeforeRatePopup with 50 and closes.
 */
using UnityEngine;

public class RateThisAppPopup : MonoBehaviour {

	public void rateNow(){
		Player.instance.properties.rateTheApp ();
		Application.OpenURL ("https://play.google.com/store/apps/details?id=YOUR_PACKAGE_ID&write_review=true&hl=" + Player.instance.properties.language.ToLower ());
		GUIManager.instance.hideUIElement (gameObject.name);
	}

	public void close(){
		Player.instance.properties.refillBattleBeforeRatePopup (50);
		GUIManager.instance.hideUIElement (gameObject.name);
	}

}
