/*
 * Shows one day's tile in a daily reward list.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class DailyRewardObject : MonoBehaviour {
	
	public Animation animCompleted;
	public GameObject cache;
	public Image rewardPicto;
	public Text dayCount;
	public GameObject infoPanel;
	public Text textInfoPanel;
	public GameObject finishedObj;

	public void init(Sprite pictoSprite,int dayCount,string ressourceName,int ressourcesGain,bool isValidated)
	{
		rewardPicto.sprite = pictoSprite;
		this.dayCount.text = dayCount.ToString();
		// The text key joins the resource name and the gain, and _VALUE in it is replaced by the
		// gain.
		textInfoPanel.text = GameLocalization.instance.Get("Popup_DailyReward_Desc_"+ressourceName+ressourcesGain).Replace("_VALUE",ressourcesGain.ToString());
		// finishedObj and cache always take opposite states.
		finishedObj.SetActive(isValidated);
		cache.SetActive(!isValidated);
	}
}
