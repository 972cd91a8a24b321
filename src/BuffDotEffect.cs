/*
 * Works like BuffDotBrut but passes false to damage and spawns no effect; the accumulated total is
 * logged when removed.
 */
using UnityEngine;

/// <summary>
/// Buff dot.
/// </summary>
public class BuffDotEffect : Buff {

	public float dps;
	public float dpscumulate;
	
	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
		target.damage(dps*Time.deltaTime/buffLenght, false);
		// Adds the same amount dealt above, so the logged total matches.
		dpscumulate += dps*Time.deltaTime / buffLenght;
	}
	
	public override void applyBuff (CombatComponent newTarget) {

		base.applyBuff (newTarget);
	}

	public override void removeBuff(){

		TestCombatLogger.instance.logAction(null,null,target, dpscumulate, "receive damage from buff " + name);

		base.removeBuff ();
	}
}
