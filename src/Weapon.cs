using UnityEngine;

/// <summary>
/// Base of a boat's weapon. The weapon object sits under the boat's WeaponSlot, on the team's
/// weapon range layer; its SphereCollider radius is the weapon's range (BoatUnit.getRange).
/// </summary>
public class Weapon : MonoBehaviour
{
	// Damage per second; a shot deals dps times the cooldown.
	public float dps;
	// Seconds between two shots, so a larger value means slower attacks.
	public float cooldown;

	// Set by WeaponSlot when the weapon is mounted, before its Start.
	[HideInInspector]
	public int projectileLayer;
	[HideInInspector]
	public BoatUnit boatUnit;
}
