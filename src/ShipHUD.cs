/*
 * Drives the floating panel for one ship, showing its name, level, mark icon and lifebar, plus
 * shield, reload and friend panels and a countdown while the ship is dead. Start takes the ship
 * data from the HudSlave's master when none is assigned, fills the panels and subscribes to four
 * global events, which OnDestroy unsubscribes. The dead countdown is shared state:
 * displayDeadInformation sets it, Update lowers it by one about once per second of game time, and
 * addDeadTimeOfPause subtracts the paused time. When the countdown drops below zero, the ship is
 * reported abandoned and the timer stops.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShipHUD : MonoBehaviour {
	public ShipData shipData;
	public GameObject root;
	public GameObject informations;
	public GameObject deadInformations;
	public GameObject lifePanel;
	public GameObject shieldPanel;
	public GameObject reloadPanel;
	public GameObject friendPanel;
	public bool dontHideName;

	public Text boatName;
	public Text kingBoatName;
	public Text kingBoatLevel;
	public DecorationController46 decoController;
	public Image shipGridPower;
	public Image kingGridPower;
	Image currentGridPower;

	public LifebarController shipLifebar;
	public LifebarController kingLifebar;
	LifebarController activeLifebar;
	TeamLayerManager.Hostility team;

	public Sprite allyLifebar;
	public Sprite enemyLifebar;

	public Slider shieldbar;
	public Slider reloadbar;

	public Text deadTimer;
	bool updateTimer;
	double timeLeft;
	float timeLastUpdate = -1000;

	GridPower.GridPowerId currentGBP;

	// Use this for initialization
	void Start () {
		// The team is read only on this fallback path, so a HUD with shipData assigned directly
		// keeps the default hostility until changeLifebarColor is called.
		if (shipData == null && GetComponent<HudSlave>().hudMaster46 != null) { 
			shipData = GetComponent<HudSlave>().hudMaster46.GetComponent<ShipData>();
			if (shipData != null && shipData.GetComponent<TeamLayerManager>() != null)
				team = shipData.GetComponent<TeamLayerManager>().team;
		}
		if (shipData != null) {
			//first child is at bottom of hierarchy
			if (shipData.ship.type != Ship.ShipType.ally)
				transform.SetAsFirstSibling();
			
			// currentGBP still holds its default here unless displayMark ran before Start.
			displayInformations(getBoatName(), shipData.ship.level, shipData.ship.type == Ship.ShipType.hero, currentGBP);
			if (!shipData.ship.alive) {
				// Remaining repair time is lastFight plus the repair duration minus server time;
				// with a 600 s repair and a fight 240 s ago, this gives 360.
				double remainingTime = ((shipData.ship.lastFight + TimeSpan.FromSeconds(Player.instance.secondsToRepairBoat)) - Player.instance.getServerTime()).TotalSeconds;
				displayDeadInformation(true, remainingTime);
			} else {
				displayLife(true, shipData.ship.type == Ship.ShipType.hero);
				// This must follow displayLife, because changeLifebarColor only stores the team
				// while no active lifebar is chosen.
				changeLifebarColor(team);
			}
		}
		Events.instance.BattleStartEvent += onBattleStart;

		Events.instance.BoatNameChangedEvent += onBoatNameChanged;

		Events.instance.ShowLifeBarsEvent += onShowLifeBars;

		Events.instance.PlayEnergyOnPauseEvent += addDeadTimeOfPause;
	}

	void Update(){
		// The initial value of timeLastUpdate of -1000 makes the first tick run on the first
		// frame. The text shows the value before it is decremented, so starting from 1.5 it shows
		// 1.5, then 0.5, and the next tick reaches -0.5 and fires.
		if (updateTimer && Time.time > timeLastUpdate + 1) {
			deadTimer.text = TimeFormatter.formatTime(timeLeft);
			timeLeft--;
			timeLastUpdate = Time.time;

			if (timeLeft < 0) {
				TipPopupReceiver.instance.onDeadBoat(shipData.ship.id);
				Events.instance.FireShipAbandonedEvent(shipData.ship.id);
				updateTimer = false;
			}
		}
	}

	public void addDeadTimeOfPause(){
		if(updateTimer){
			// Time spent paused is removed at once, and it can push the timer below zero without
			// waiting for Update.
			timeLeft -= GameManager.instance.lastPause;
			deadTimer.text = TimeFormatter.formatTime(timeLeft);
			if (timeLeft < 0) {
				TipPopupReceiver.instance.onDeadBoat(shipData.ship.id);
				Events.instance.FireShipAbandonedEvent(shipData.ship.id);
				updateTimer = false;
			}
		}
	}

	void OnDestroy() {
		Events.instance.BattleStartEvent -= onBattleStart;

		Events.instance.BoatNameChangedEvent -= onBoatNameChanged;

		Events.instance.ShowLifeBarsEvent -= onShowLifeBars;

		Events.instance.PlayEnergyOnPauseEvent -= addDeadTimeOfPause;
	}

	public void onBattleStart() {
		// During battle the name stays visible only when dontHideName is set.
		boatName.enabled = dontHideName;
		if (shipData.currentPower != GridPower.GridPowerId.none) {
			displayMark(shipData.currentPower);
		}
	}

	public void onBoatNameChanged(string id) {
		if (shipData.ship.id == id) {
			boatName.text = getBoatName();
			kingBoatName.text = boatName.text;
		}
	}

	public void onShowLifeBars(bool onOff) {
		root.SetActive(onOff);
	}

	public string getBoatName() {
		// An unnamed ship falls back to a localized title keyed by its type; for example, a hero
		// becomes "Research_hero_Title".
		return string.IsNullOrEmpty(shipData.ship.name) ? GameLocalization.instance.Get("Research_" + shipData.ship.type.ToString() + "_Title") : shipData.ship.name;
	}

	public void displayInformations (string name, int level, bool isKing = false, GridPower.GridPowerId gbp = GridPower.GridPowerId.none) {
		informations.SetActive(true);
		// Only the matching child is enabled; hideInformation is what disables both.
		informations.transform.FindChild(isKing ? "King" : "Ship").gameObject.SetActive(true);
		boatName.text = name;
		kingBoatName.text = name;
		kingBoatLevel.text = level.ToString();
		//change level deco
		decoController.updateDecoration(level);
		displayMark(gbp);
	}

	public void changeLevelWithShipData(){
		if (shipData != null) {
			kingBoatLevel.text = shipData.ship.level.ToString();
			//change level deco
			decoController.updateDecoration(shipData.ship.level);
		}
	}
	
	public void displayMark(GridPower.GridPowerId gbp){
		if (shipData != null) {
			displayMark (gbp, shipData.ship.type == Ship.ShipType.hero);
		} else {
			displayMark(gbp, false);
		}
	}
	
	public void displayMark(GridPower.GridPowerId gbp, bool isKing) {
		// The icon is chosen on the first call only; later calls ignore isKing and keep the first
		// choice.
		if (currentGridPower == null) {
			currentGridPower = isKing ? kingGridPower : shipGridPower;
		}
		currentGBP = gbp;

		if (gbp != GridPower.GridPowerId.none) {
			currentGridPower.transform.parent.gameObject.SetActive(true);
			currentGridPower.sprite = GUIContentManager.instance.getMarkSprite(gbp.ToString());
		} else {
			currentGridPower.transform.parent.gameObject.SetActive(false);
		}
	}

	public void hideInformation() {
		informations.SetActive(false);
		informations.transform.FindChild("King").gameObject.SetActive(false);
		informations.transform.FindChild("Ship").gameObject.SetActive(false);
	}
	
	public void displayDeadInformation (bool active, double timeLeft = 0) {
		deadInformations.SetActive(active);
		updateTimer = active;
		this.timeLeft = timeLeft;
	}
	
	public void displayLife(bool active, bool isKing = false) {
		lifePanel.SetActive(active);
		// Exactly one of the King and Ship bars is shown when active, and both are hidden
		// otherwise.
		lifePanel.transform.FindChild("King").gameObject.SetActive(active && isKing);
		lifePanel.transform.FindChild("Ship").gameObject.SetActive(active && !isKing);

		if (active) {
			activeLifebar = isKing ? kingLifebar : shipLifebar;
		}
	}

	public void updateLifebar (float value, bool hideHighDamageBar = false) {
		// Until displayLife picks a bar, both are updated so that whichever is shown later is
		// already current.
		if (activeLifebar == null) {
			kingLifebar.updateLifeBar(value, hideHighDamageBar);
			shipLifebar.updateLifeBar(value, hideHighDamageBar);
		} else {
			activeLifebar.updateLifeBar(value, hideHighDamageBar);
		}
	}

	public void changeLifebarColor (TeamLayerManager.Hostility team) {
		if (activeLifebar == null) {
			// The team is saved for later, and Start applies it once displayLife has chosen a bar.
			this.team = team;
			return;
		}
		activeLifebar.lifebar.fillRect.GetComponent<Image>().sprite = team == TeamLayerManager.Hostility.Friendly ? allyLifebar : enemyLifebar;
	}

	public void displayShield(bool active) {
		shieldPanel.SetActive(active);
	}	
	
	public void displayReload(bool active) {
		reloadPanel.SetActive(active);
	}

	public void displayFriendPanel (bool active) {
		friendPanel.SetActive(active);
		// The panel takes clicks only while the friend panel is shown.
		GetComponent<CanvasGroup>().interactable = active;
		GetComponent<CanvasGroup>().blocksRaycasts = active;
	}
}
