/*
 * Raises the target's Dodge stat by dodgePercent while active.
 */
using UnityEngine;

public class BuffDodge : Buff {
	
	private int bonusIndex;
	
	public float dodgePercent;
	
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
		bonusIndex = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.Dodge, dodgePercent);
	}
	
	public override void removeBuff()
	{
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.Dodge, bonusIndex);
		base.removeBuff();
	}
}
