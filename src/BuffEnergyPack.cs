/*
 * Grants the target a dodge bonus while the buff lasts and reports the buff to PassiveSpellManager
 * with the target's team.
 */
using UnityEngine;

public class BuffEnergyPack : Buff {

	public float dodgeBonus;
	
	/// <summary>
	/// Handle returned by addBonus; removeBuff needs it to delete this exact bonus.
	/// </summary>
	private int bonusIndex;
	
	private void Start () {
		base.Start ();
	}
	
	private void Update () {
		base.Update ();
	}

	public override void applyBuff (CombatComponent newTarget) {
		PassiveSpellManager.instance.recordEnergyPackBuff (gameObject, newTarget.team);
		bonusIndex = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.Dodge, dodgeBonus);
		base.applyBuff (newTarget);
	}

	public override void removeBuff (){
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.Dodge, bonusIndex);
		base.removeBuff ();
	}
}
