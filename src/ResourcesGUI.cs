using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The resources bar of the island; it exists only while the island is shown.
/// </summary>
public class ResourcesGUI : MonoBehaviour
{
	public static ResourcesGUI instance;

	// Where a gain shows, one label a resource, named after the resource ("gold", "mana", "diamond").
	public List<Text> gainLabels = new List<Text>();
	// The buoys the player holds.
	public Text buoyQuantity;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	public void refreshBuoys()
	{
		if (buoyQuantity != null) {
			buoyQuantity.text = Player.instance.buoysManager.count.ToString();
		}
	}

	/// <summary>
	/// Shows "+amount" on the resource's gain label for the given seconds.
	/// </summary>
	public void animResourceGain(string resourceId, int amount, float seconds)
	{
		animResourceGain(resourceId, amount, seconds, false);
	}

	/// <summary>
	/// The same; with addToStock the amount is also added to the player's stock at once, before the
	/// server's count (ressourceChanged) confirms it.
	/// </summary>
	public void animResourceGain(string resourceId, int amount, float seconds, bool addToStock)
	{
		if (addToStock) {
			Player.instance.setResourceQuantity(resourceId, Player.instance.getResourceQuantity(resourceId) + amount);
			Events.instance.FireRefreshResourceDisplayEvent();
		}
		Text label = gainLabels.Find(l => l != null && l.name == resourceId);
		if (label != null) {
			StartCoroutine(showGain(label, "+" + amount, seconds));
		}
	}

	IEnumerator showGain(Text label, string text, float seconds)
	{
		label.text = text;
		label.gameObject.SetActive(true);
		yield return new WaitForSeconds(seconds);
		label.gameObject.SetActive(false);
	}
}
