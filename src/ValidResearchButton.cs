using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The button above a building that asks for a tap: "GOLDReceived" or "MANAReceived" when its mine
/// has gathered enough (Affectable sets it up and enables it). Tapping it (valid) collects what the
/// mines gathered and hides it.
/// </summary>
public class ValidResearchButton : MonoBehaviour
{
	public Notification notif;
	public Research res;
	public string buildingId;
	// True while the button is shown and waits for a tap.
	public bool setActivation;
	public Image icon;
	// The part shown and hidden; the button's own object when not set.
	public GameObject display;

	/// <summary>
	/// Shows the icon of this sprite name, or hides the icon.
	/// </summary>
	public void setIcon(string spriteName, bool visible) {
		if (icon != null) {
			icon.sprite = GUIContentManager.instance.getSprite(spriteName);
			icon.enabled = visible;
		}
	}

	public void enable() {
		setActivation = true;
		getDisplay().SetActive(true);
	}

	/// <summary>
	/// The tap: collects the gathered gold or mana its notice is about, then hides the button and
	/// drops the notice, so the building sets it up again for the next gathering.
	/// </summary>
	public void valid() {
		if (notif != null && notif.typeId == "GOLDReceived") {
			collect(true);
		} else if (notif != null && notif.typeId == "MANAReceived") {
			collect(false);
		}
		notif = null;
		setActivation = false;
		getDisplay().SetActive(false);
	}

	/// <summary>
	/// The awaiting amount joins the stock at once and is kept as "silent" until the server confirms
	/// it; the building shows no new gathering notice meanwhile (Affectable).
	/// </summary>
	void collect(bool isGold) {
		Player player = Player.instance;
		string resourceId = isGold ? "gold" : "mana";
		float amount = isGold ? player.goldGatheredAwaiting : player.manaGatheredAwaiting;
		if (amount <= 0) {
			return;
		}
		if (isGold) {
			player.goldGatheredAwaiting = 0;
			player.goldGatheredAwaitingSilent += amount;
		} else {
			player.manaGatheredAwaiting = 0;
			player.manaGatheredAwaitingSilent += amount;
		}
		player.setResourceQuantity(resourceId, player.getResourceQuantity(resourceId) + amount);
		ServerManager.instance.sendGatherResource(resourceId, amount);
		Events.instance.FireRefreshResourceDisplayEvent();

		// The burst grows with the share of the storage cap collected.
		float max = isGold ? player.getCurrentMaxGold() : player.getCurrentMaxMana();
		BuildingsManager.instance.playAnimationGather(BuildingsManager.instance.getBuildingById(buildingId), isGold, max > 0 ? amount / max : 1f);
	}

	GameObject getDisplay() {
		return display != null ? display : gameObject;
	}
}
