/*
 * Adds attack, attack speed, speed and shield percent bonuses while the buff lasts, with shield at
 * half of bonusPercent, and deletes all four on removal.
 */
using UnityEngine;

public class BuffPreparation : Buff {

	/// <summary>
	/// Each index is the handle addBonus returned for one stat type; deleteBonus needs it together
	/// with that same type.
	/// </summary>
	private int bonusIndexAtk;
	private int bonusIndexShield;
	private int bonusIndexAtkSpeed;
	private int bonusIndexSpeed;



	public float bonusPercent;

	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
	}

	public override void applyBuff (CombatComponent newTarget) {
		base.applyBuff (newTarget);

		bonusIndexAtk = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.AtkPercent, bonusPercent);
		bonusIndexAtkSpeed = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.AtkSpeedPercent, bonusPercent);
		// Half the percent: bonusPercent 30 gives a 15 shield bonus.
		bonusIndexShield = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.ShieldPercent, bonusPercent/2);
		bonusIndexSpeed = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.SpeedPercent, bonusPercent);
	}

	public override void removeBuff(){
		// Removal deletes every bonus added in applyBuff, each paired with its own stat type.
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkPercent, bonusIndexAtk);
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkSpeedPercent, bonusIndexAtkSpeed);
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.ShieldPercent, bonusIndexShield);
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.SpeedPercent, bonusIndexSpeed);

		base.removeBuff ();
	}

}
