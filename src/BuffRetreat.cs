/*
 * Disables the target's weapon and calls setFalseRetreatOnShip with true for its ship while
 * active; removeBuff re-enables the weapon and calls it with false.
 */
using UnityEngine;

public class BuffRetreat : Buff {

	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
	}

	public override void applyBuff (CombatComponent newTarget) {
		base.applyBuff (newTarget);
		newTarget.boatUnit.getWeapon().enabled = false;
		BattleBoatsManager.instance.setFalseRetreatOnShip(newTarget.boatUnit.GetComponent<ShipData>(),true);
	}

	public override void removeBuff(){
		target.boatUnit.getWeapon().enabled = true;
		BattleBoatsManager.instance.setFalseRetreatOnShip(target.boatUnit.GetComponent<ShipData>(),false);
		base.removeBuff ();
	}
}
