/*
 * Deals damage every frame for its duration, either flat or as a percentage, and totals it in
 * dpscumulate for the log written on removal. At level 2 it may set the target on fire, and at
 * level 3 it also slows the target's attacks.
 */
using UnityEngine;

public class BuffBoilingWater : Buff {
	public float dps;
	private int bonusIndexAtkSpeed;
	
	public float chanceIncendie;
	public float percentIncendie;
	public GameObject buffIncendie;

	public float percentMalusAtkSpeed;

	public float dpscumulate;

	public bool isPercent;

	private float lastTimeChance;

	// Use this for initialization
	void Start () {
		// Backdated by 0.1 s, so the first fire roll comes about 0.9 s after Start.
		lastTimeChance = Time.time - 0.1f;
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
		base.Update();
		if(isPercent){
			// dps is per second, so it is scaled by deltaTime: dps 10 at 50 frames per second
			// gives 0.2 per frame. This relies on applyBuff having set target.
			target.damagePercent(dps*Time.deltaTime);
		}else {
			target.damage(dps*Time.deltaTime, false);
		}

		// At most one roll per second, an integer from 0 to 99 against chanceIncendie; the
		// buffIncendie object is given dps percentIncendie and level 1 before it is applied.
		if(level > 1 && Time.time > lastTimeChance+1f && Random.Range(0,100) < chanceIncendie)
		{
			buffIncendie.GetComponent<BuffBoilingWater>().dps = percentIncendie;
			buffIncendie.GetComponent<BuffBoilingWater>().level = 1;
			target.applyBuff(buffIncendie);
		}

		if(Time.time > lastTimeChance+1f) {
			lastTimeChance = Time.time;
		}

		dpscumulate = dpscumulate + dps*Time.deltaTime;
	}

	public override void applyBuff(CombatComponent newTarget)
	{

		if(effectOnApply != null) {
			Instantiate(effectOnApply,newTarget.transform.position, effectOnApply.transform.rotation);
		}

		if(level > 2) {
			bonusIndexAtkSpeed = newTarget.GetComponent<StatsManager>().addBonus(StatsManager.StatType.AtkSpeedPercent, -percentMalusAtkSpeed);
		}
		base.applyBuff(newTarget);
	}

	public override void removeBuff()
	{
		if(level > 2) {
			target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkSpeedPercent, bonusIndexAtkSpeed);
		}
		TestCombatLogger.instance.logAction(null, null, target, dpscumulate, "receive damage from buff "+name);
		base.removeBuff();
	}
}
