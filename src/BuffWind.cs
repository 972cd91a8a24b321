using UnityEngine;

/// <summary>
/// Wind in the sails: +speedPercent speed for the buff's length (the sniper's reload research sets
/// the length).
/// </summary>
public class BuffWind : Buff
{
	public float speedPercent = 50f;

	private int bonusIndex;

	private void Start()
	{
		base.Start();
	}

	private void Update()
	{
		base.Update();
	}

	public override void applyBuff(CombatComponent newTarget)
	{
		base.applyBuff(newTarget);
		bonusIndex = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.SpeedPercent, speedPercent);
	}

	public override void removeBuff()
	{
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.SpeedPercent, bonusIndex);
		base.removeBuff();
	}
}
