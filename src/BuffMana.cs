/*
 * Channels mana: restores the target's energy by a percentage spread over buffLenght, pauses
 * normal recovery, and for the friendly team shows a channeling bar filled by elapsed time.
 */
using UnityEngine;

public class BuffMana : Buff {

	public float mana;
	public float manacumulate;

	private float timePassed;
	
	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
		target.energyPercentRecover(mana*Time.deltaTime/buffLenght);

		timePassed += Time.deltaTime;
		if( target != null && target.team == TeamLayerManager.Hostility.Friendly){
			// Fill is elapsed time over length, clamped to 0..1: 1.5 s into a 3 s buff shows 0.5.
			BattleUI.instance.canalisationSlider.value = Mathf.Clamp(timePassed/buffLenght,0f,1f);
		}

		manacumulate += mana*Time.deltaTime / buffLenght;
	}
	
	public override void applyBuff (CombatComponent newTarget) {
		base.applyBuff (newTarget);
		if(newTarget.team == TeamLayerManager.Hostility.Friendly) BattleUI.instance.canalisation.SetActive(true);
		SpellManager.instance.stopRecover (newTarget.team);
		SpellManager.instance.heroCanalising (newTarget.team);
	}

	public override void removeBuff(){
		TestCombatLogger.instance.logAction(null,null,target, manacumulate, "receive mana from buff " + name);
		// Reverses applyBuff: leaves channeling, resumes recovery and hides the bar.
		SpellManager.instance.exitheroCanalising (target.team);
		SpellManager.instance.startRecover (target.team);
		if(target.team == TeamLayerManager.Hostility.Friendly) BattleUI.instance.canalisation.SetActive(false);
		base.removeBuff ();
	}
}
