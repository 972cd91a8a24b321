/*
 * Boosts a hero boat: enlarges its model with a bounce, marks its WeaponHero as under leadership,
 * spawns a following effect, flashes the main light black and adds attack, attack speed, speed and
 * half-size shield bonuses; removeBuff shrinks the model back and undoes each change.
 */
using UnityEngine;
using System.Collections;

public class BuffLeadership : Buff {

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
		// A boat whose weapon has no WeaponHero drops the buff at once through base.removeBuff,
		// which skips this class's removeBuff; no bonus or flag has been set at that point.
		if(newTarget.boatUnit.getWeapon().GetComponent<WeaponHero>() == null){
			base.removeBuff();
			return;
		}

		iTween.StopByName(gameObject, "shrinkAnim");
		
		Hashtable anim = new Hashtable();
		anim.Add("name", "shrinkAnim");
		// Targets 1.5 times the base shrink size over 0.5 s; removeBuff animates back to the base
		// size under the same name.
		anim.Add("scale", (newTarget.getBaseSizeShrink() * 1.5f));
		anim.Add("time", 0.5f);
		anim.Add("easetype", iTween.EaseType.easeOutBounce);
		
		iTween.ScaleTo(target.boatUnit.model.transform.parent.gameObject, anim);

		newTarget.boatUnit.getWeapon().GetComponent<WeaponHero>().isUnderLeadership = true;

		if(effectOnApply != null){
			GameObject eff = Instantiate(effectOnApply, newTarget.transform.position,effectOnApply.transform.rotation) as GameObject;
		
			eff.GetComponent<FollowCombatComponent>().followed = newTarget;
			// The effect outlives the buff by 2 seconds.
			eff.GetComponent<DestroyThisTimedEndLoop>().time = buffLenght+2;
		}

		if(MainLightManager.instance != null) MainLightManager.instance.clignLightBlack();


		bonusIndexAtk = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.AtkPercent, bonusPercent);
		bonusIndexAtkSpeed = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.AtkSpeedPercent, bonusPercent);
		// Shield gets half the percent: bonusPercent 20 gives 20 to attack, attack speed and
		// speed, and 10 to shield.
		bonusIndexShield = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.ShieldPercent, bonusPercent/2);
		bonusIndexSpeed = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.SpeedPercent, bonusPercent);
	}

	public override void removeBuff(){

		Hashtable anim = new Hashtable();
		anim.Add("name", "shrinkAnim");
		anim.Add("scale", target.getBaseSizeShrink());
		anim.Add("time", 0.5f);
		anim.Add("easetype", iTween.EaseType.easeOutBounce);
		
		iTween.ScaleTo(target.boatUnit.model.transform.parent.gameObject, anim);

		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkPercent, bonusIndexAtk);
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkSpeedPercent, bonusIndexAtkSpeed);
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.ShieldPercent, bonusIndexShield);
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.SpeedPercent, bonusIndexSpeed);
		target.boatUnit.getWeapon().GetComponent<WeaponHero>().isUnderLeadership = false;

		base.removeBuff ();
	}

}
