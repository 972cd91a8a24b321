/*
 * Adds a Handling stat bonus of handlingPercent while active and deletes it by its stored index on
 * removal.
 */
using UnityEngine;

public class BuffHandling : Buff {

	private int indexBonus;

	public float handlingPercent;

	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
	}

	public override void applyBuff (CombatComponent newTarget) {
		base.applyBuff (newTarget);
		// The returned index is the only way removeBuff can find this bonus again.
		indexBonus = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.Handling, handlingPercent);

	}

	public override void removeBuff (){
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.Handling, indexBonus);
		base.removeBuff ();
	}
}
