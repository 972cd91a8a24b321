/*
 * Heals the target by a percentage spread evenly over the buff's length, with healBonus added at
 * levels above 2, and logs the total on removal.
 */
using UnityEngine;

/// <summary>
/// Buff heal.
/// </summary>
public class BuffHeal : Buff {

	public float heal;
	public float healBonus;
	public float healcumulate;

	private float finalheal;
	
	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
		// finalheal is rebuilt each frame: heal 20 and healBonus 10 at level 3 give 30 over
		// buffLenght.
		finalheal = heal;
		if(level > 2 && target != null ) {
			finalheal += healBonus;
		}
		target.healPercent(finalheal*Time.deltaTime/buffLenght);
		healcumulate += finalheal * Time.deltaTime / buffLenght;
	}
	
	public override void applyBuff (CombatComponent newTarget) {
		base.applyBuff (newTarget);
	}

	public override void removeBuff(){

		TestCombatLogger.instance.logAction(null,null,target, healcumulate, "receive heal from buff " + name);

		base.removeBuff ();
	}
}
