/*
 * Adds a dodge bonus at every level plus one level-specific shield: a max damage shield at level 2
 * or an avoid-damage chance at level 3.
 */
using UnityEngine;

public class BuffMist : Buff {

	private int bonusIndex;

	public float dodgePercent;
	public float maxDamageShieldPercent;
	public float chanceAvoidDamage;

	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
	}
	
	public override void applyBuff (CombatComponent newTarget) {
		base.applyBuff (newTarget);
		bonusIndex = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.Dodge, dodgePercent);

		if(level == 2) {
			newTarget.giveMaxDamageShield(maxDamageShieldPercent);
		}else if(level == 3) {
			newTarget.giveAvoidShield(chanceAvoidDamage);
		}
	}
	
	public override void removeBuff (){
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.Dodge, bonusIndex);

		// Mirrors the apply branch, so level must be the same as when the buff was applied.
		if(level == 2) {
			target.removeMaxDamageShield();
		}else if(level == 3) {
			target.removeAvoidShield();
		}
		base.removeBuff ();
	}
}
