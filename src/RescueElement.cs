using UnityEngine;

/// <summary>
/// A sunk boat shown on the island (its ShipData, and a collider to tap it). It is listed in
/// RescueManager.allElements while enabled.
/// </summary>
public class RescueElement : MonoBehaviour
{
	public ShipData shipData;

	void OnEnable()
	{
		if (RescueManager.instance != null && !RescueManager.instance.allElements.Contains(this)) {
			RescueManager.instance.allElements.Add(this);
		}
	}

	void OnDisable()
	{
		if (RescueManager.instance != null) {
			RescueManager.instance.allElements.Remove(this);
		}
	}
}
