/*
 * Changes the target's Precision stat by precPercent while active.
 */
using UnityEngine;

public class BuffBlind : Buff {
	
	private int bonusIndex;

	public float precPercent;
	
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
		bonusIndex = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.Precision, precPercent);
	}
	
	public override void removeBuff()
	{
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.Precision, bonusIndex);
		base.removeBuff();
	}
}
