/*
 * Every period seconds, heals by a flat amount the living boat in boats with the lowest health
 * fraction, logging the heal and spawning an effect on that boat.
 */
using UnityEngine;
using System.Linq;

public class BuffNurse : Buff {

	public float heal;
	public float period;

	private float lastPeriod;

	public System.Collections.Generic.List<CombatComponent> boats;

	
	private void Start () {
		base.Start ();
		lastPeriod = Time.time;
	}
	
	private void Update () {

		if (Time.time > lastPeriod + period) {

			// Starts at 2 so any boat under twice its max health qualifies; strict < keeps the
			// earlier of equal ratios, and 0.4 beats 0.7.
			float ratioHP = 2;
			CombatComponent boatToHeal = null;

			boatToHeal = null;

			foreach(CombatComponent boat in boats.Where(c => c != null && c.boatUnit.GetComponent<ShipData>().ship.alive)){

				if(boat != null && boat.health/boat.maxHealth < ratioHP ){
					ratioHP = boat.health/boat.maxHealth;
					boatToHeal = boat;
				}
			}

			if(boatToHeal != null) {
				TestCombatLogger.instance.logAction(null,null,boatToHeal, heal, "receive heal from buff " + name);
				boatToHeal.heal(heal);

				GameObject eff = Instantiate(effectOnApply,boatToHeal.transform.position,boatToHeal.transform.rotation) as GameObject;
				eff.transform.SetParent(InstancesSingleton.instance.transform);
			}

			// Reset even when no boat was healed.
			lastPeriod = Time.time;
		}

		base.Update ();
	}

}
