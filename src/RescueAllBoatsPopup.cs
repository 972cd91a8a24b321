/*
 * Lists the dead boats held by the scene's RescueManager and shows diamond and gold prices for
 * rescuing all of them. If the rescued boats would exceed the player's boat cap, it shows an error
 * and hides the OK button instead. Each rescue handler checks its resource, asks the manager to
 * repair every boat, and closes the popup either way.
 */
using UnityEngine;
using System.Collections.Generic;

public class RescueAllBoatsPopup : MonoBehaviour {
	public GameObject shipObject;
	public UIGrid shipGrid;
	public UILabel diamondCost;
	public UILabel goldCostLabel;
	public GameObject okButton;
	public GameObject errorMessage;

	public RescueManager rescueMgr;
	private int cost;
	private int goldCost;
	private int numberOfBoatConcerned;

	void Start () {
		rescueMgr = FindObjectOfType (typeof(RescueManager)) as RescueManager;

		if (rescueMgr != null) {
			numberOfBoatConcerned = 0;
			refreshGrid (rescueMgr.deadBoats);
			int nbBoatPlayer = Player.instance.ships.FindAll (c => c.alive).Count;

			// A started boatProduction research counts as one extra boat against the cap.
			if(Player.instance.researches.Find(c=>c.type =="boatProduction" && c.started == 1)!=null){
				nbBoatPlayer ++;
			}

			// numberOfBoatConcerned is filled by refreshGrid above, so the grid must be built
			// before this check; 3 dead plus 8 alive against a cap of 10 shows the error.
			if (numberOfBoatConcerned + nbBoatPlayer <= Player.instance.getMaxBoats ()) {
				cost = rescueMgr.getTotalRezCost ();
				goldCost = rescueMgr.getTotalRezCostGold();
				diamondCost.text = cost.ToString ("### ### ### ### ##0").Trim (' ');
				goldCostLabel.text = goldCost.ToString ("### ### ### ### ##0").Trim (' ');
			} else {
				okButton.SetActive (false);
				errorMessage.SetActive (true);
			}
		}
	}

	public void refreshGrid(List<Ship> ships){
		foreach (Ship sh in ships) {
			GameObject temp = Instantiate (shipObject)as GameObject;
			temp.transform.SetParent (shipGrid.transform);
			temp.transform.localPosition = Vector3.zero;
			temp.transform.localScale = Vector3.one;
			// Each entry is named after its numeric ship type.
			temp.name = string.Empty + (int)sh.type;
			temp.transform.Find ("XpSection").GetComponent<DecorationController> ().updateDecoration (sh.level);

			temp.SetActive (true);
			numberOfBoatConcerned ++;
		}

		shipGrid.repositionNow = true;
	}
	
	void rescueAllDiamond () {
		if (rescueMgr != null) {
			if (TipPopupReceiver.instance.isEnoughResources (0, 0, cost)) {
				rescueMgr.repairAllBoats();
			} else {
				TipPopupReceiver.instance.displayResourceMissing (0,0, cost);
			}
		}
		close ();
	}

	void rescueAllGold () {
		if (rescueMgr != null) {
			if (TipPopupReceiver.instance.isEnoughResources (goldCost, 0, 0)) {
				rescueMgr.repairAllBoatsGold();
			} else {
				TipPopupReceiver.instance.displayResourceMissing (goldCost, 0, 0);
			}
		}
		close ();
	}
	
	public void close (){
		GUIManager.instance.hideUIElement (gameObject.name);
	}
}
