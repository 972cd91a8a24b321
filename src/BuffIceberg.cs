/*
 * Slows the target's attack speed with a negative AtkSpeedPercent bonus and stacks with an earlier
 * buff of the same buffID, up to maxSlowAtkSpeed.
 */
using UnityEngine;

public class BuffIceberg : Buff {

	public int indexSlowAtkSpeed = 0;

	public float slowAtkSpeedPercent;
	public float maxSlowAtkSpeed;

	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
	}

	public override void applyBuff (CombatComponent newTarget) {



		Buff foundBuff = newTarget.activeBuffs.Find(c => c.buffID == buffID);

		// Stacking adds the percents and clamps to [0, maxSlowAtkSpeed]: 10 + 10 with a max of 25
		// gives 20, and a third stack gives 25; the old bonus and old buff are then dropped.
		if(foundBuff != null){

			slowAtkSpeedPercent = Mathf.Clamp(slowAtkSpeedPercent + ((BuffIceberg)foundBuff).slowAtkSpeedPercent,0f,maxSlowAtkSpeed); 

			newTarget.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkSpeedPercent, ((BuffIceberg)foundBuff).indexSlowAtkSpeed);
			
			removeOldVersion(newTarget);
		}

		indexSlowAtkSpeed = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.AtkSpeedPercent, -slowAtkSpeedPercent);

		base.applyBuff (newTarget);

	}
	
	public override void removeBuff(){
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkSpeedPercent, indexSlowAtkSpeed);
		
		base.removeBuff ();
	}
}
