/*
 * Raises the target's attack and attack speed by percentages while active.
 */
using UnityEngine;

public class BuffAllhailtheking : Buff {

	private int bonusIndexAtk;
	private int bonusIndexAtkSpeed;

	public float bonusAtkPercent;
	public float bonusAtkSpeedPercent;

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

		// addBonus returns an index, which removeBuff passes to deleteBonus to take back this
		// exact bonus.
		bonusIndexAtk = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.AtkPercent, bonusAtkPercent);
		bonusIndexAtkSpeed = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.AtkSpeedPercent, bonusAtkSpeedPercent);
	}

	public override void removeBuff()
	{
		// The stat bonuses are deleted before base.removeBuff destroys the object.
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkPercent, bonusIndexAtk);
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkSpeedPercent, bonusIndexAtkSpeed);
		base.removeBuff();
	}
}
