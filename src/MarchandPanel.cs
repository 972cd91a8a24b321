/*
 * Opens the daily reward popup from the merchant, but only when rewards are ready, progress is not
 * zero and the player is not visiting a friend.
 */
using UnityEngine;

public class MarchandPanel : MonoBehaviour {

	public void talkMarchand(){
		if(Player.instance.dailyRewards == null || !Player.instance.dailyRewards.areReady || Player.instance.dailyRewards.dailyRewardProgress == 0 || SocialManager.instance.isVisitingFriend){return;}

		GUIManager.instance.clearUI();
		GUIManager.instance.displayUIElement("DailyRewardPopup",false, true);

		this.gameObject.SetActive(false);
	}
}
