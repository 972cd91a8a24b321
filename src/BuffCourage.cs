/*
 * Raises the target's AtkPercent stat by percentBonusAtk while active.
 */
using UnityEngine;

public class BuffCourage : Buff {
	private int bonusIndex;

	public float percentBonusAtk;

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
		// The index is kept so removeBuff deletes this same bonus.
		bonusIndex = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.AtkPercent, percentBonusAtk);
	}

	public override void removeBuff()
	{
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkPercent, bonusIndex);
		base.removeBuff();
	}
}
