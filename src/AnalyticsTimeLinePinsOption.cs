/*
 * A toggle row for one action kind in the timeline legend. show and hide swap which button is
 * visible, tint the pictogram white or grey, and tell the master to show or hide that action's
 * pins.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalyticsTimeLinePinsOption : MonoBehaviour {

	public AnalyticsDisplayTimeLine master;
	public ActionDisplay actionDisplay;
	
	public GameObject buttonShow;
	public GameObject buttonHide;

	public Image picto;
	public Text text;
	
	public void show(){
		this.picto.color = Color.white;
		this.buttonShow.SetActive(false);
		this.buttonHide.SetActive(true);
		this.master.showAction(this.actionDisplay,true);
	}
	

	public void hide(){
		this.picto.color = Color.grey;
		this.buttonShow.SetActive(true);
		this.buttonHide.SetActive(false);
		this.master.showAction(this.actionDisplay,false);
	}
	
}
