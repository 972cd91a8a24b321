/*
 * Deals damage over time, passing true to damage, spawns effectOnApply at the target when applied,
 * and logs the total dealt when removed.
 */
using UnityEngine;

/// <summary>
/// Buff dot.
/// </summary>
public class BuffDotBrut : Buff {

	public float dps;
	public float dpscumulate;
	
	private void Start () {
		base.Start ();
		
	}
	
	private void Update () {
		base.Update ();
		// dps is the total spread over buffLenght: 50 over 5 s gives 0.2 per 0.02 s frame.
		target.damage(dps*Time.deltaTime/buffLenght, true);
		dpscumulate += dps*Time.deltaTime / buffLenght;
	}
	
	public override void applyBuff (CombatComponent newTarget) {
		Instantiate(effectOnApply, newTarget.transform.position, effectOnApply.transform.rotation);
	
		base.applyBuff (newTarget);
	}

	public override void removeBuff(){
		TestCombatLogger.instance.logAction(null,null,target, dpscumulate, "receive damage from buff " + name);
		base.removeBuff ();
	}
}
