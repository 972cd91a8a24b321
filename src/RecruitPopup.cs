/*
 * Prices the next worker from workerPrices and asks the server to buy it if the player has enough
 * diamonds.
 */
using UnityEngine;

public class RecruitPopup : MonoBehaviour {
	public UILabel diamondCost;
	private int newWorkerDiamondCost;

	void Start () {
		int currentWorker =	Player.instance.peasants.Count;
		// The index is at least 1, so zero or one current worker both use workerPrices[1].
		int index = Mathf.Max(1,currentWorker);
		newWorkerDiamondCost = Player.instance.workerPrices [index];
		diamondCost.text = newWorkerDiamondCost.ToString ("### ### ### ### ##0").Trim (' ');
	}

	public void confirm(){
		if (TipPopupReceiver.instance.isEnoughResources (0, 0, newWorkerDiamondCost)) {
			ServerManager.instance.sendBuyPeasant();
		}else{
			TipPopupReceiver.instance.displayResourceMissing(0,0, newWorkerDiamondCost);
		} 
		close ();
	}

	public void close (){
		GUIManager.instance.hideUIElement (gameObject.name);
	}
}
