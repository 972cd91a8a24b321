using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps a target for a random time drawn from rangeTimeChange, then takes a random live target of
/// the weapon. It falls back to the closest enemy.
/// </summary>
public class IATargetBehavior : AgentManagerIA {

	//Prevent to return to much boatweapon 
	private Weapon boatWeapon;
	float timeLastChange;
	public Vector2 rangeTimeChange;
	float timeChangeSelected;

	CombatComponent currentTarget;

	// Use this for initialization
	new void Start () {
		base.Start ();
		timeLastChange = Time.time;

		timeChangeSelected = UnityEngine.Random.Range(rangeTimeChange.x, rangeTimeChange.y);
	}
	
	// Update is called once per frame
	new void  Update () {
		base.Update ();
	}

	public override CombatComponent getAutoBoatTarget() {
		//Wake up enemies
		startRefresh ();

		//RefreshWeapon
		if( boatWeapon == null ) {
			boatWeapon = boatUnit.getWeapon ();
		}

		//Target with time !
		CombatComponent target = null;
		//Prevent to crash if no enemy found
		if (enemies == null) {
			return null;
		}

		//If no enemies
		if (currentTarget == null || boatWeapon == null || boatWeapon.targets.Count<=0) {
			//Find the closest enemy
			float distance = 10000f;
			foreach (CombatComponent enemy in enemies) {
				if (enemy != null && Vector3.Distance (enemy.transform.position, transform.position) < distance) {
						target = enemy;
					distance = Vector3.Distance (enemy.transform.position, transform.position);
				}
			}
		} else {
			//Change in range time
			if (Time.time > timeLastChange + timeChangeSelected) {
				//Pick an aleatory enemy
				List<CombatComponent> targets = boatWeapon.targets.FindAll(c => c != null);
				target = targets.Count > 0 ? targets [UnityEngine.Random.Range (0, targets.Count)] : null;
				timeLastChange = Time.time;
				timeChangeSelected = UnityEngine.Random.Range (rangeTimeChange.x, rangeTimeChange.y);
			}  else {
				target = currentTarget;
			}

			// Reached when the timer expired and the weapon had no non-null target.
			if (target == null) {
				//Find the closest enemy
				float distance = 10000f;
				foreach (CombatComponent enemy in enemies) {
					if (enemy != null && Vector3.Distance (enemy.transform.position, transform.position) < distance) {
						target = enemy;
						distance = Vector3.Distance (enemy.transform.position, transform.position);
					}
				}
			}
		}

		currentTarget = target;

		return target;
	}
}
