/*
 * Holds references to one boat's parts and derives its weapon range and life bar from them.
 */
using UnityEngine;

public class BoatUnit : MonoBehaviour {

	public AgentManager agentManager;
	public CombatComponent combatComponent;
	public SelectableBoat selectionCollider;
	public WeaponSlot weaponSlot;
	
	public HUDMaster46 hudMaster;
	private ShipHUD lifebar;
	
	public GameObject resizable;
	
	public GameObject model;
	
	public GameObject targetLifeBar;
	public GameObject shootPosition;

	void Start () {
		// Gives the selection collider a back-reference to this unit.
		selectionCollider.boatUnit = this;
	}

	public Weapon getWeapon() 
	{
		return weaponSlot != null && weaponSlot.transform.childCount > 0 ? weaponSlot.transform.GetChild(0).GetComponent<Weapon>() : null;
	}

	public Weapon getWeaponPrefab() 
	{
		return weaponSlot != null && weaponSlot.boatWeapon != null ? weaponSlot.boatWeapon.GetComponent<Weapon>() : null;
	}

	/// <summary>
	/// The range is the SphereCollider radius of the equipped weapon, or else of the slot's weapon
	/// prefab, and -1 when there is neither.
	/// </summary>
	public float getRange()
	{
		Weapon w = getWeapon();
		if(w == null) {
			w = getWeaponPrefab();
		}
		if(w != null)
		{
			return w.gameObject.GetComponent<SphereCollider>().radius;
		}

		return -1;
	}

	public ShipHUD getLifebar()
	{
		// Looked up once from the HUD slave, then cached.
		if(lifebar == null && hudMaster != null && hudMaster.hudSlave != null){
			lifebar = hudMaster.hudSlave.GetComponent<ShipHUD>();
		}
		return lifebar;
	}
}
