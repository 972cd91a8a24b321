/*
 * Heals each frame by level: a flat healPerSecond at 1, healPercentPerSecond at 2, and at 3 an
 * amount that grows with missing health; other levels heal nothing.
 */
using UnityEngine;

public class BuffRegeneration : Buff {

	public float healPerSecond;
	public float healPercentPerSecond;
	public float healPerLifeLostStep;
	public float lifeLostStep;

	public float healcumulate;

	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
		if(level == 1) {
			target.heal(healPerSecond*Time.deltaTime);
			healcumulate += healPerSecond*Time.deltaTime;
		}
		else if(level == 2) {
			target.healPercent(healPercentPerSecond*Time.deltaTime);
			healcumulate += healPercentPerSecond*Time.deltaTime;
		}
		else if(level == 3) {
			// With 60 percent of health missing and lifeLostStep 10 there are 6 steps, and
			// healPerLifeLostStep 2 then gives 12 per second.
			target.heal(healPerLifeLostStep*(100*((1f-target.health/target.maxHealth)/lifeLostStep))*Time.deltaTime);
			healcumulate += healPerLifeLostStep*Time.deltaTime;
		}
	}
	
	public override void applyBuff (CombatComponent newTarget) {
		base.applyBuff (newTarget);
	}

	public override void removeBuff(){
		TestCombatLogger.instance.logAction(null,null,target, healcumulate, "receive heal from buff " + name);
		base.removeBuff ();
	}
}
