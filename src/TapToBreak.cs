using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A boat of a fleet passing the island, which the player breaks by tapping it: after life taps it
/// sinks (with swimmers under its flag, pictoIndex and colorIndex), its label and the labels linked
/// to it (hudOthers: the captain's escorts, or an escort's captain) go, and the boat is gone
/// destroyingTime later. A friend's captain (isAFriend) is not broken.
/// </summary>
public class TapToBreak : MonoBehaviour
{
	public int life;
	public Ship.ShipType type;
	public GameObject hudAnchor;
	public int pictoIndex;
	public Color colorIndex;
	public List<GameObject> hudOthers = new List<GameObject>();
	public float destroyingTime;
	public bool isAFriend;

	// A tap on the boat's collider.
	void OnMouseUpAsButton()
	{
		if (isAFriend || life <= 0) {
			return;
		}
		life--;
		if (life > 0) {
			return;
		}
		SinkableComponent boat = GetComponentInParent<SinkableComponent>();
		boat.sinkSimple(type, pictoIndex, colorIndex);
		hudAnchor.SetActive(false);
		foreach (GameObject other in hudOthers) {
			if (other != null) {
				other.SetActive(false);
			}
		}
		Destroy(boat.gameObject, destroyingTime);
	}
}
