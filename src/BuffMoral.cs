/*
 * Raises the target's attack percent by bonusAtk while active, storing the bonus index so
 * removeBuff can delete that exact bonus.
 */
using UnityEngine;

public class BuffMoral : Buff {

	private int bonusIndex;

	public float bonusAtk;
	
	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
	}
	
	public override void applyBuff (CombatComponent newTarget) {
		base.applyBuff (newTarget);
		bonusIndex = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.AtkPercent, bonusAtk);

	}
	
	public override void removeBuff (){
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkPercent, bonusIndex);

		base.removeBuff ();
	}
}
