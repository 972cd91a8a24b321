using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sea around the islands: one passing fleet at a time (boatIsMoving), each island's fleet
/// passing once (alreadyPlayed, by the island's index), and the name labels over the passing boats.
/// </summary>
public class EnvironnementManager : MonoBehaviour
{
	public static EnvironnementManager instance;

	public bool boatIsMoving;
	public bool[] alreadyPlayed = new bool[0];
	// A boat's label: its texts get the player's name, then the boat's.
	public GameObject labelPrefab;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	/// <summary>
	/// Shows a label over the anchor: the player's name (empty for an escort) and the boat's name.
	/// </summary>
	public void putLabel(GameObject anchor, string playerName, string boatName)
	{
		if (labelPrefab == null) {
			return;
		}
		GameObject label = Instantiate(labelPrefab);
		label.transform.SetParent(anchor.transform, false);
		Text[] texts = label.GetComponentsInChildren<Text>(true);
		if (texts.Length > 0) {
			texts[0].text = playerName;
		}
		if (texts.Length > 1) {
			texts[1].text = boatName;
		}
	}

	public void setBoatMoverPlayed(int index)
	{
		alreadyPlayed[index] = true;
	}
}
