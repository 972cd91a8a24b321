/*
 * Shows one dead ship from RescueManager.deadBoatsToCheck and offers to revive it with a buoy,
 * diamonds, gold or a rewarded video, or to abandon it. Start fills the labels and picks which pay
 * buttons show, and Update keeps the video button in step with its cooldown. Each successful
 * payment tells the server, removes the ship from the shared list, raises fleetSize and calls
 * next, which opens a new popup for the following ship. The locked flag, set by next, previous and
 * close, makes later presses on this instance do nothing.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using UnityEngine.Advertisements;

public class RezBoatPopup : UnityEngine.MonoBehaviour
{
	//gui
	public Text boatName;

	public Ship ship;

	public ResearchButton button;

	public DecorationController46 deco;
	public Text level;
	public Slider xpSlider;
	public Text xpLeft;
	public Text fightDone;
	public Text saveCount;

	public GameObject videoButton;
	public GameObject videoOffButton;
	public GameObject buoyButton;
	public GameObject diamButton;
	public GameObject goldButton;
	public GameObject goldButtonOff;
	public GameObject closeButton;
	public GameObject nextButton;
	public GameObject previousButton;
	
	public GameObject abandonButton;

	public Text videoTimeLeft;
	public Text buoyLeft;
	public GameObject infiniteBuoys;
	public Text diamondPrice;
	public Text goldPrice;
	public Text goldPriceOff;

	public GameObject buttonPanel;
	public GameObject fleetFullPanel;

	public bool locked = false;
	
	void Start()
	{
		// An empty ship name falls back to the localized title for the ship's type.
		boatName.text = string.IsNullOrEmpty(ship.name) ? GameLocalization.instance.Get("Research_" + ship.type + "_Title") : ship.name;
		level.text = GameLocalization.instance.Get("lvlKingReachDisplay").Replace("_LEVEL",ship.level+"");
		deco.updateDecoration(ship.level);

		button.init3DBoat (ship.type.ToString (), -1, true);

		// Below level 10 the bar is xp over the step for the current level, e.g. xp 150 with a
		// step of 300 gives 0.5 and "50%"; level 10 and above shows a full bar.
		if (ship.level < 10)
		{
			xpSlider.value = ((float)ship.xp / (float)Player.instance.shipXpSteps[ship.level]);
			xpLeft.text = (xpSlider.value * 100f).ToString("0")+"%";
		}
		else
		{
			xpLeft.text = "100%";
			xpSlider.value = 1;
		}
		fightDone.text = ship.fights.ToString ();
		saveCount.text = ship.rezCounter.ToString ();

		// With the infinite-buoys consumable the count label is replaced by the infinite marker.
		if (Player.instance.hasConsumable(Consumable.ConsumableType.city_infiniteBuoys, false))
		{
			buoyLeft.gameObject.SetActive(false);
			infiniteBuoys.gameObject.SetActive(true);
		}
		else
		{
			buoyLeft.text = Player.instance.buoysManager.count.ToString();
		}

		// The format groups digits in threes with spaces, so 1234567 becomes "1 234 567"; Trim
		// removes the leading spaces left for small numbers.
		diamondPrice.text = ship.rezCost.ToString("### ### ### ### ##0").Trim(new char[] { ' ' });
		var goldCost = RescueManager.getGoldCostForRez(ship);
		goldPrice.text = goldCost.ToString("### ### ### ### ##0").Trim(new char[] { ' ' });
		goldPriceOff.text = goldPrice.text;
		
		goldButtonOff.gameObject.SetActive (false);

		// The index is looked up by id so next and previous step from this ship's place in the
		// shared list.
		currentIndexShip = RescueManager.instance.deadBoatsToCheck.IndexOf(RescueManager.instance.deadBoatsToCheck.Find(c => c.id == ship.id));

		// With buoys in stock only the buoy button is offered; otherwise both the diamond and gold
		// buttons are.
		if (Player.instance.buoysManager.count > 0)
		{
			diamButton.SetActive(false);
			goldButton.SetActive(false);
			buoyButton.SetActive(true);
		}
		else
		{
			diamButton.SetActive(true);
			goldButton.SetActive(true);
			buoyButton.SetActive(false);
		}
		
		// The greyed gold button replaces the live one only when the gold path is shown and the
		// gold cost can't be met.
		if (goldButton.activeInHierarchy && !TipPopupReceiver.instance.isEnoughResources(goldCost,0,0))
		{
			goldButton.gameObject.SetActive (false);
			goldButtonOff.gameObject.SetActive (true);
		}

		// A full fleet hides every pay button and shows the fleet-full panel instead.
		if (isFleetFull())
		{
			buttonPanel.gameObject.SetActive(false);
			fleetFullPanel.gameObject.SetActive(true);
		}

		videoButton.SetActive(Advertisement.isSupported);

		if (Advertisement.isSupported)
		{
			// A video is offered once the minutes since the last one exceed timeBetweenVideos;
			// otherwise the countdown is timeBetweenVideos in seconds minus the seconds elapsed,
			// e.g. 30 minutes with 10 elapsed leaves 1200 seconds.
			if ((Player.instance.getServerTime().Subtract(Player.instance.userData.lastVideoUsed).TotalMinutes > Player.instance.timeBetweenVideos))
			{
				videoButton.SetActive(true);
				videoOffButton.SetActive(false);
			}
			else
			{
				videoButton.SetActive(false);
				videoOffButton.SetActive(true);
				videoTimeLeft.text = GameLocalization.instance.Get("Popup_RezBoatPopup_VideoOff").Replace("_TIME", TimeFormatter.formatTime((Player.instance.timeBetweenVideos * 60f) - Player.instance.getServerTime().Subtract(Player.instance.userData.lastVideoUsed).TotalSeconds));
			}
		}
		else
		{
			videoButton.SetActive(false);
			videoOffButton.SetActive(true);
			videoTimeLeft.text = GameLocalization.instance.Get("Popup_RezBoatPopup_VideoUni");
		}
	}

	/// <summary>
	/// Buttons are toggled only when their state must change, while the countdown text is rewritten
	/// every frame.
	/// </summary>
	public void Update()
	{
		if (Advertisement.isSupported)
		{
			if (Player.instance.getServerTime().Subtract(Player.instance.userData.lastVideoUsed).TotalMinutes > Player.instance.timeBetweenVideos)
			{
				if (!videoButton.activeInHierarchy)
				{
					videoButton.SetActive(true);
					videoOffButton.SetActive(false);
				}
			}
			else
			{
				if (!videoOffButton.activeInHierarchy)
				{
					videoButton.SetActive(false);
					videoOffButton.SetActive(true);
				}
				videoTimeLeft.text = GameLocalization.instance.Get("Popup_RezBoatPopup_VideoOff").Replace("_TIME", TimeFormatter.formatTime((Player.instance.timeBetweenVideos * 60f) - Player.instance.getServerTime().Subtract(Player.instance.userData.lastVideoUsed).TotalSeconds));
			}
		}
		else
		{
			if (videoButton.activeInHierarchy)
			{
				videoButton.SetActive(false);
				videoOffButton.SetActive(true);
				videoTimeLeft.text = GameLocalization.instance.Get("Popup_RezBoatPopup_VideoUni");
			}
		}
	}
	
	/// <summary>
	/// Diamonds are the third resource argument; the ship is removed from the list before next so
	/// next indexes the updated list.
	/// </summary>
	public void payDiamond()
	{
		if (locked) return;
		if (TipPopupReceiver.instance.isEnoughResources(0,0,ship.rezCost))
		{
			disableColliderOfElement();
			ServerManager.instance.sendRescueShip(ship.id, ship.rezCost);
			RescueManager.instance.deadBoatsToCheck.RemoveAll(c => c.id == ship.id);
			RescueManager.instance.fleetSize++;
			next();
		}
		else
		{
			TipPopupReceiver.instance.displayResourceMissing(0,0,ship.rezCost);
		}
	}

	public void payGold()
	{
		if (locked) return;
		// The gold cost is computed again here, not reused from Start.
		var goldCost = RescueManager.getGoldCostForRez(ship);
		if (TipPopupReceiver.instance.isEnoughResources(goldCost, 0, 0))
		{
			disableColliderOfElement();
			ServerManager.instance.sendRescueShipGold(ship.id, goldCost);
			RescueManager.instance.deadBoatsToCheck.RemoveAll(c => c.id == ship.id);
			RescueManager.instance.fleetSize++;
			next();
		}
		else
		{
			TipPopupReceiver.instance.displayResourceMissing(goldCost,0,0);
		}
	}
	
	public void payBuoy()
	{
		if (locked) return;
		if (Player.instance.buoysManager.count > 0)
		{
			// With infinite buoys no buoy is spent and no lifeguard is started.
			if (!Player.instance.hasConsumable(Consumable.ConsumableType.city_infiniteBuoys, false))
			{
				//the buoy is just gone
				Player.instance.buoysManager.count--;

				// Idle lifeguards are started to make up the missing buoys: e.g. 5 max, 1 working
				// and 2 left after the decrement gives 2, so two idle lifeguards start from the
				// current server time.
				var tmpCount = Player.instance.getMaxBuoys() - Player.instance.buoysManager.lifeguards.FindAll(c => c.isWorking).Count - Player.instance.buoysManager.count;
				if (tmpCount > 0)
				{
					for (var i = 0; i < Player.instance.buoysManager.lifeguards.Count; i++)
					{
						if (!Player.instance.buoysManager.lifeguards[i].isWorking && tmpCount > 0)
						{
							Player.instance.buoysManager.lifeguards[i].isWorking = true;
							Player.instance.buoysManager.lifeguards[i].dateStartConstruct = Player.instance.getServerTime();
							tmpCount--;
						}
					}
				}
			}
			// Runs only when at least one buoy was available; with none the popup stays as it is.
			SwimmerManager.instance.refreshAllTimeEnd();
			disableColliderOfElement();
			ServerManager.instance.sendRescueWithBuoy(ship.id);
			RescueManager.instance.deadBoatsToCheck.RemoveAll(c => c.id == ship.id);
			RescueManager.instance.fleetSize++;
			next();
			if (ResourcesGUI.instance != null) ResourcesGUI.instance.refreshBuoys();
		}
	}
	
	/// <summary>
	/// The cooldown is checked again here, so a press before it ends shows no video.
	/// </summary>
	public void payVideo()
	{
		if (locked) return;
		Debug.Log("Rez with video");
		if (Player.instance.getServerTime().Subtract(Player.instance.userData.lastVideoUsed).TotalMinutes > Player.instance.timeBetweenVideos)
		{
			UnityAdsTWManager.instance.showVideo(videoResult);
		}
	}
	
	/// <summary>
	/// Only a finished video rescues the ship; a failed or skipped one leaves the popup unchanged.
	/// </summary>
	private void videoResult(ShowResult result)
	{
		Debug.Log(result);
		switch (result)
		{
		case ShowResult.Failed:
			break;
		case ShowResult.Finished:
			disableColliderOfElement();
			ServerManager.instance.sendRescueWithVideo(ship.id);
			RescueManager.instance.deadBoatsToCheck.RemoveAll(c => c.id == ship.id);
			RescueManager.instance.fleetSize++;
			next();
			ApsalarManager.instance.sendAdView();
			break;
		case ShowResult.Skipped:
			break;
		default:
			break;
		}
	}

	public void delete()
	{
		if (locked) return;
		// The confirm popup gets this game object as its receiver.
		GameObject tmp = GUIManager.instance.displayUIElement ("ConfirmPopup", true, true);
		tmp.GetComponent<ConfirmMessagePopup> ().confirmationTitle = GameLocalization.instance.Get ("Warning");
		tmp.GetComponent<ConfirmMessagePopup> ().confirmationMessage = GameLocalization.instance.Get ("Confirm_giveUpBoat_Msg");
		tmp.GetComponent<ConfirmMessagePopup> ().confirmationQuestion = GameLocalization.instance.Get ("Confirm_giveUpBoat_Question");
		tmp.GetComponent<ConfirmMessagePopup> ().reciever = gameObject;
	}

	/// <summary>
	/// Abandoning does not raise fleetSize, and next runs after a 0.8 second delay through Invoke
	/// by method name.
	/// </summary>
	public void confirm()
	{
		TipPopupReceiver.instance.onDeadBoat(ship.id);
		disableColliderOfElement();
		ServerManager.instance.sendAbandonShip(ship.id);
		RescueManager.instance.deadBoatsToCheck.RemoveAll(c => c.id == ship.id);
		Invoke("next",0.8f);
	}

	/// <summary>
	/// Setting fleetSize to -1 happens once, since locked stops a second call.
	/// </summary>
	public void close()
	{
		if (locked) return;
		this.locked = true;
		RescueManager.instance.fleetSize = -1;
		GUIManager.instance.hideUIElement (this.gameObject.name,false,false);
	}

	int currentIndexShip = 0;
	/// <summary>
	/// An empty list closes the popup before the locked check; otherwise the index wraps to the
	/// last ship, e.g. index 0 in a list of 3 becomes 2, and this popup swipes right while the new
	/// one enters from the left.
	/// </summary>
	public void previous()
	{
		if (RescueManager.instance.deadBoatsToCheck.Count <= 0)
		{
			close();
			return;
		}

		if (locked) return;
		locked = true;
		currentIndexShip--;
		if (currentIndexShip < 0)
		{
			currentIndexShip = RescueManager.instance.deadBoatsToCheck.Count -1;
		}
		GetComponent<UIAnimationController>().swipeRight();
		GameObject tmp = GUIManager.instance.displayUIElement ("RezBoatPopup", false, true);
		tmp.GetComponent<RezBoatPopup>().ship = RescueManager.instance.deadBoatsToCheck[currentIndexShip];
		tmp.GetComponent<UIAnimationController>().fromLeft = true;
	}
	/// <summary>
	/// Mirrors previous: past the last ship the index wraps to 0, this popup swipes left and the
	/// new one enters from the right.
	/// </summary>
	public void next()
	{
		if (RescueManager.instance.deadBoatsToCheck.Count <= 0)
		{
			close();
			return;
		}

		if (locked) return;
		locked = true;
		currentIndexShip++;
		if (currentIndexShip >= RescueManager.instance.deadBoatsToCheck.Count)
		{
			currentIndexShip = 0;
		}
		GetComponent<UIAnimationController>().swipeLeft();
		GameObject tmp = GUIManager.instance.displayUIElement ("RezBoatPopup", false, true);
		tmp.GetComponent<RezBoatPopup>().ship = RescueManager.instance.deadBoatsToCheck[currentIndexShip];
		tmp.GetComponent<UIAnimationController>().fromRight = true;
	}

	/// <summary>
	/// Finds the scene element for this ship by id and turns off its collider; no match leaves
	/// everything unchanged.
	/// </summary>
	public void disableColliderOfElement()
	{
		var tmp = RescueManager.instance.allElements.Find(c => c.shipData.ship.id.Equals(ship.id));
		if (tmp != null) tmp.GetComponent<Collider>().enabled = false;
	}

	/// <summary>
	/// Full when the free slots, getMaxBoats minus fleetSize, are zero or fewer, e.g. 10 max with
	/// fleetSize 10.
	/// </summary>
	public bool isFleetFull()
	{
		return Player.instance.getMaxBoats() - RescueManager.instance.fleetSize <= 0;
	}
}
