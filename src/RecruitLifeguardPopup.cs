/*
 * Prices the next lifeguard from lifeguardPrices by the current lifeguard count and charges
 * diamonds on confirm. It then adds the lifeguard and puts idle lifeguards to work on free buoy
 * slots.
 */
using UnityEngine;

public class RecruitLifeguardPopup : MonoBehaviour {
	public UILabel diamondCost;
	private int newLifeguardDiamondCost;

	void Start () {

		// Closes at once when there is no buoys manager or the lifeguard cap is reached, so the
		// price lookup below only runs under the cap.
		if (Player.instance.buoysManager == null || Player.instance.buoysManager.lifeguards.Count >= Player.instance.maxLifeguard) {
			close();
			return;
		}
		newLifeguardDiamondCost = Player.instance.lifeguardPrices [Player.instance.buoysManager.lifeguards.Count];
		// The custom format groups digits by three with spaces, so 1234567 gives "1 234 567"; Trim
		// drops the leading spaces that unused groups leave behind.
		diamondCost.text = newLifeguardDiamondCost.ToString ("### ### ### ### ##0").Trim (' ');
		}

	public void confirm(){
		if (TipPopupReceiver.instance.isEnoughResources (0,0, newLifeguardDiamondCost)) {
			ServerManager.instance.sendRecruitLifeguard();
			int newIndex = Player.instance.buoysManager.lifeguards.Count;
			Player.instance.buoysManager.lifeguards.Add(new Lifeguard(newIndex));
			// Free slots are the maximum buoys minus the current buoys and the working lifeguards:
			// with 10, 7 and 1, two idle lifeguards are started.
			int remainingBuoys = Player.instance.getMaxBuoys() - Player.instance.buoysManager.count - Player.instance.buoysManager.lifeguards.FindAll(c=>c.isWorking).Count;
			if(remainingBuoys>0){
				for(int i=0;i<Player.instance.buoysManager.lifeguards.Count;i++){
					if(remainingBuoys >0 && !Player.instance.buoysManager.lifeguards[i].isWorking){
						Player.instance.buoysManager.lifeguards[i].dateStartConstruct = Player.instance.getServerTime();
						Player.instance.buoysManager.lifeguards[i].isWorking = true;
						remainingBuoys --;
					}
				}
			}

			TipPopupManager.instance.callTip(TipPopupManager.TypeTip.SUCCESS,new string[]{"NewLifeguard"});
			ServerControlManager.instance.AddVersionControl("addLifeguard",10,41,new int[]{40});
			Events.instance.FireRefreshBuoyDisplayEvent();
		}else{
			TipPopupReceiver.instance.displayResourceMissing(0,0,newLifeguardDiamondCost);
		} 
		close ();
	}

	public void close (){
		GUIManager.instance.hideUIElement (gameObject.name);
	}
}
