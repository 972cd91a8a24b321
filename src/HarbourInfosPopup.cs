/*
 * Lists ships lost in combat that can still be rescued, shows a countdown for the selected one and
 * sends a paid rescue request. Start builds one DeadShipButton per eligible ship and records it in
 * linker so its row can be destroyed later. Update moves the countdown once a second and drops
 * ships whose time has run out. showShipDetails fills the detail pane, and rescue removes the
 * ship, tells the server and puts the ship back in the harbour.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Globalization;

public class HarbourInfosPopup : MonoBehaviour {
	public UILabel buildingName;
	public UISprite buildingIcon;
	public UILabel buildingRomanLevel;
	public GameObject shipListRoot;
	public GameObject defaultShipObject;
	public UISprite focusShipIcon;
	public UILabel focusShipDescription;
	public UILabel focusShipTitle;
	public UILabel focusShipTime;
	public UILabel gemCost;
	public GameObject rescueButton;
	public GameObject detailsObject;
	public UILabel errorMessage;
	public Affectable affectable;
	public ShipData selectedShip;
	public double newTime;
	public float startTime;

	private List<Ship> deadBoats;
	private Dictionary<Ship, GameObject> linker;
	private string focusShipTemplate;
	
	void Start () {

		// Nothing is listed unless affectable is set.
		if (affectable != null) {
			GUIManager.instance.hideUIElement("ActionsUIElement");
			buildingName.text = GameLocalization.instance.Get("Research_" + affectable.buildingId + "Popup_Title");
			buildingRomanLevel.text = Player.instance.getBuilding (affectable.buildingId).level + "";

			// A ship qualifies when it is dead, is not a hero, and its lastFight plus one day is
			// still after server time: lost 10 hours ago it is listed with 14 hours left, lost 25
			// hours ago it is not.
			deadBoats = Player.instance.ships.Where(c => !c.alive && (DateTime.Compare((c.lastFight.AddDays(1)), Player.instance.getServerTime())) > 0 && !(c.type == Ship.ShipType.hero)).ToList();
			linker = new Dictionary<Ship, GameObject>();

			foreach (Ship s in deadBoats){
				
				GameObject go = Instantiate(defaultShipObject);
				go.transform.SetParent(shipListRoot.transform);
				go.transform.localScale = Vector3.one;
				go.transform.localPosition = Vector3.zero;
				DeadShipButton dsb = go.GetComponent<DeadShipButton>();
				dsb.ship = new ShipData();
				dsb.ship.ship = s;
				
				// Copies the display data from the prefab boat of the same type.
				dsb.ship.cloneShipDataUI(BoatsManager.instance.getGameboatByType(s.type).GetComponent<ShipData>());

				dsb.gemCost.text = s.rezCost.ToString(); 
				// Without a custom name, the lower-cased type name is shown in title case.
				dsb.description.text = dsb.description.text.Replace("_VALUENAME", string.IsNullOrEmpty(dsb.ship.ship.name) ? CultureInfo.CurrentCulture.TextInfo.ToTitleCase(dsb.ship.ship.type.ToString().ToLower()) : dsb.ship.ship.name).Replace("_VALUELVL", "" + dsb.ship.ship.level);
				dsb.shipIcon.spriteName = dsb.ship.shipIcon.name;
				linker.Add(s, dsb.gameObject);

				DateTime tempTimer = Player.instance.getServerTime();
				tempTimer = tempTimer.AddHours (-24);
				tempTimer = tempTimer.AddSeconds (UnityEngine.Random.Range (1000f, 30000f));
			}
			shipListRoot.GetComponent<UITable>().Reposition();

			detailsObject.SetActive(false);
		}
	}



	void Update() {

		// Runs about once a second while details are open; newTime counts down from the value set
		// in showShipDetails.
		if (detailsObject.activeSelf && Time.time > startTime + 1) {
			startTime = Time.time;
			newTime-=1;
			focusShipTime.text = TimeFormatter.formatTime((float)newTime);

			for(int i = 0; i < deadBoats.Count; i++){
				Ship s = deadBoats[i];
				TimeSpan dateS = Player.instance.getServerTime() - s.lastFight;
				// Ships past 24 hours are removed from the popup and from Player.instance.ships.
				// i-- makes up for removeShipFromPopup taking the same entry out of deadBoats.
				if (1*24*3600 - dateS.TotalSeconds <= 0) {
					removeShipFromPopup(s);
					Player.instance.ships.Remove(s);
					i--;
				}
			}
		}
	}

	void reposition() {
		shipListRoot.GetComponent<UITable>().Reposition();
	}

	private void removeShipFromPopup(Ship ship) {
		Destroy(linker[ship]);
		linker.Remove(ship);
		// Destroy takes effect at the end of the frame, so the table is laid out again a little
		// later.
		Invoke("reposition", 0.02f);
		if(selectedShip.ship.id == ship.id)
			detailsObject.SetActive(false);

		deadBoats.Remove(ship);

	}

	public void showShipDetails(ShipData ship) {
		detailsObject.SetActive(true);

		focusShipIcon.spriteName = ship.shipIcon.name;
		if (focusShipTemplate == null)
			focusShipTemplate = focusShipDescription.text;
		focusShipDescription.text = focusShipTemplate.Replace("_VALUELVL", "" + ship.ship.level).Replace("_VALUECBT", "n/a").Replace("_VALUELIFE", "" + ship.ship.level);
		focusShipTitle.text = string.IsNullOrEmpty(ship.ship.name) ? CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ship.ship.type.ToString().ToLower()) : ship.ship.name;

		TimeSpan dateS = Player.instance.getServerTime() - ship.ship.lastFight;
		// Remaining seconds are 86400 minus the time elapsed: lost 20 hours (72000 s) ago leaves
		// 14400 s.
		focusShipTime.text = TimeFormatter.formatTime(1*24*3600 - (float)dateS.TotalSeconds);
		newTime = 1*24*3600 - dateS.TotalSeconds;
		startTime = Time.time;
		gemCost.text = ship.ship.rezCost.ToString();

		selectedShip = ship;

		activeLaunchButtonOrNot(ship.ship.rezCost);
	}

	public void close() {
		GUIManager.instance.hideUIElement(gameObject.name);
	}

	public void rescue() {
		// The ship is taken off the list first; the server request and the harbour call still read
		// selectedShip, which this removal does not change.
		removeShipFromPopup(selectedShip.ship);
		ServerManager.instance.sendRescueShip(selectedShip.ship.id, selectedShip.ship.rezCost);
		BoatGridManager.instance.addBoatToHarbour(selectedShip.ship, selectedShip.ship.position, true);
		close();
	}

	void activeLaunchButtonOrNot(int cost) {

		errorMessage.text = string.Empty;
		rescueButton.SetActive (true);

		// If no diamond resource is found the button stays on. More than 10 boats in the harbour
		// also turns it off, and that message replaces the gem message.
		Resource res = Player.instance.resources.Where (c => c.id == "diamond").FirstOrDefault();

		if (res != null && res.quantity < cost) {
			errorMessage.text = GameLocalization.instance.Get("notEnoughGem");
			rescueButton.SetActive (false);
		}

		if (BoatGridManager.instance.getAllBoatsInHarbour (false).Count > 10) {
			errorMessage.text = GameLocalization.instance.Get ("tooManyBoat");
			rescueButton.SetActive (false);
		}
	}

}
