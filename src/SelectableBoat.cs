using UnityEngine;

/// <summary>
/// The boat's selection collider ("SelectionCollider" under the agent). It points back to its
/// boat; BoatUnit sets the link at Start.
/// </summary>
public class SelectableBoat : MonoBehaviour
{
	[HideInInspector]
	public BoatUnit boatUnit;
	// A boat of the player's side that the player cannot command (campaign allies, VIP, buildings).
	[HideInInspector]
	public bool uncontrolable;
}
