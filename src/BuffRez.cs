/*
 * Adds an attack percent bonus and a shield percent bonus while active and deletes both on
 * removal.
 */
using UnityEngine;

public class BuffRez : Buff {

	/// <summary>
	/// Indices returned by addBonus; each must be passed back with the stat type it was added
	/// under, AtkPercent or ShieldPercent.
	/// </summary>
	private int bonusIndexAtk;
	private int bonusIndexDef;

	public float bonusAtkPercent;
	public float bonusDefPercent;
	
	private void Start () {
		base.Start ();
	}
	
	private void Update () {
		base.Update ();
	}

	public override void applyBuff (CombatComponent newTarget) {
		base.applyBuff (newTarget);

		bonusIndexAtk = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.AtkPercent, bonusAtkPercent);
		bonusIndexDef = newTarget.GetComponent<StatsManager>().addBonus (StatsManager.StatType.ShieldPercent, bonusDefPercent);
	}

	public override void removeBuff(){
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.AtkPercent, bonusIndexAtk);
		target.GetComponent<StatsManager>().deleteBonus(StatsManager.StatType.ShieldPercent, bonusIndexDef);

		base.removeBuff ();
	}
}
