/*
 * Makes the target nearly untouchable with a 10000 shield bonus and extra attack, then kills it
 * when the buff ends.
 */
using UnityEngine;

public class BuffCourageInvincible : Buff {
	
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
		newTarget.bonusShieldPercent = 10000;
		newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.AtkPercent, percentBonusAtk);
		base.applyBuff(newTarget);

	}
	
	public override void removeBuff()
	{
		// Ending the buff always ends the ship: the shield bonus goes back to 0 and kill is
		// called.
		target.bonusShieldPercent = 0;
		target.kill();
		base.removeBuff();
	}
}
