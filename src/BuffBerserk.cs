/*
 * Trades defence for attack speed, with more attack at higher levels. Level 2 adds percentAtk, and
 * level 3 adds percentBonusAtk if the target's health is low when the buff is applied.
 */
using UnityEngine;

public class BuffBerserk : Buff {

	private int bonusIndexDef;
	private int bonusIndexAtkSpeed;
	private int bonusIndexAtk;
	private int bonusIndexAtkMax;
	private bool hasBonusAtkMax;

	public float percentDefMalus;
	public float percentAtkSpeedUp;

	public float percentAtk;
	public float percentBonusAtk;
	public float defLowLife;
	
	// Use this for initialization
	void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
		base.Update();
	}

	public override void applyBuff(CombatComponent newTarget)
	{
		base.applyBuff(newTarget);
		bonusIndexAtkSpeed = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.AtkSpeedPercent, percentAtkSpeedUp);
		// Negative bonus: percentDefMalus lowers the shield stat.
		bonusIndexDef = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.ShieldPercent, -percentDefMalus);

		if(level > 1) {
			bonusIndexAtk = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.AtkPercent, percentAtk);
		}

		hasBonusAtkMax = false;
		// Health is checked only once, at apply time: with defLowLife 30, a target at 250 of 1000
		// health (0.25 ≤ 0.30) gets the extra attack.
		if(level > 2 && newTarget.health/newTarget.maxHealth <= (defLowLife/100f)) {
			bonusIndexAtkMax = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.AtkPercent, percentBonusAtk);
			hasBonusAtkMax = true;
		}
	}
	
	public override void removeBuff()
	{
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkSpeedPercent, bonusIndexAtkSpeed);
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.ShieldPercent, bonusIndexDef);

		// Mirrors the level checks in applyBuff, so level must not change between apply and
		// remove; hasBonusAtkMax records whether the low-health bonus was added.
		if(level > 1) {
			target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkPercent, bonusIndexAtk);
		}

		if(level > 2 && hasBonusAtkMax) {
			target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkPercent, bonusIndexAtkMax);
			hasBonusAtkMax = false;
		}

		base.removeBuff();
	}

}
