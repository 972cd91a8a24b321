/*
 * Grants dodge at every level, adds a ReturnDamage bonus from level 2 and enables block from level
 * 3; higher levels keep the lower levels' effects.
 */
using UnityEngine;

public class BuffRicochet : Buff 
{

	private int bonusIndexDodge;
	private int bonusIndexReturn;

	public float dodgePercent;
	public float returnPercent;

	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
	}

	public override void applyBuff (CombatComponent newTarget) {
		base.applyBuff (newTarget);
		bonusIndexDodge = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.Dodge, dodgePercent);
		if(level > 1){
			bonusIndexReturn = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.ReturnDamage, returnPercent);
		}
		if(level > 2){
			newTarget.enableCapacityBlock();
		}
	}

	public override void removeBuff(){
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.Dodge, bonusIndexDodge);
		// Uses the same level checks as applyBuff; bonusIndexReturn is only set when level is
		// above 1.
		if(level > 1){
			target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.ReturnDamage, bonusIndexReturn);
		}
		if(level > 2){
			target.disableCapacityBlock();
		}
		base.removeBuff ();
	}
}
