/*
 * Restores mana at manaPerSecond by passing a negative cost to applyManaCost each frame, rather
 * than spreading an amount over buffLenght as BuffMana does, and logs the total on removal.
 */
using UnityEngine;

public class BuffRegenMana : Buff {

	public float manaPerSecond;

	public float manacumulate;

	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
		target.applyManaCost(-manaPerSecond*Time.deltaTime);
		manacumulate += manaPerSecond * Time.deltaTime;
	}
	
	public override void applyBuff (CombatComponent newTarget) {
		base.applyBuff (newTarget);
	}

	public override void removeBuff(){
		TestCombatLogger.instance.logAction(null,null,target, manacumulate, "receive mana from buff " + name);
		base.removeBuff ();
	}
}
