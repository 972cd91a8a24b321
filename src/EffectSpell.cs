using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An active spell whose prefab says what its cast gives and to whom: each effect is a prefab put
/// on one side's boats. The cast starts the cooldown (and the player's button clock).
/// </summary>
public class EffectSpell : AttackSpell
{
	// The king, the king's boats afloat, or the enemy boats within SpellManager.defaultSpellRange
	// of the king.
	public enum Side { Hero, OwnBoats, EnemiesInRange }

	[System.Serializable]
	public class Effect
	{
		// A Buff (put on each boat at the spell's level), a Projectile (a shot of the king that hits
		// each boat) or a VoudouShield (a puppet that protects each boat).
		public GameObject prefab;
		public Side side;
	}

	public List<Effect> effects = new List<Effect>();

	public override void call()
	{
		base.call();
		timeLastShot = Time.time;
		applyUsedEffect();
		foreach (Effect effect in effects) {
			targets = reached(effect.side);
			foreach (CombatComponent boat in targets)
				give(effect.prefab, boat);
		}
	}

	private List<CombatComponent> reached(Side side)
	{
		if (side == Side.Hero)
			return new List<CombatComponent> { hero };
		if (side == Side.OwnBoats)
			return BattleBoatsManager.instance.findBoats(team, true).Select(s => s.GetComponent<BoatUnit>().combatComponent).ToList();
		int mask = 1 << LayerMask.NameToLayer(TeamLayerManager.getEnemiesCombatBoatLayerToThis(team));
		return Physics.OverlapSphere(hero.transform.position, manager.defaultSpellRange, mask).Select(c => c.GetComponent<CombatComponent>()).Where(c => c != null && c.health > 0).ToList();
	}

	private void give(GameObject prefab, CombatComponent boat)
	{
		if (prefab.GetComponent<Buff>() != null) {
			prefab.GetComponent<Buff>().level = level;
			boat.applyBuff(prefab);
		} else if (prefab.GetComponent<Projectile>() != null) {
			GameObject shot = Instantiate(prefab, boat.transform.position, Quaternion.identity) as GameObject;
			shot.GetComponent<Projectile>().launcher = hero;
			shot.GetComponent<Projectile>().target = boat;
			boat.forceTrigger(shot);
			// Spent on that boat: it does not fly on to meet others.
			shot.SetActive(false);
			Destroy(shot);
		} else {
			GameObject puppet = Instantiate(prefab, boat.transform.position, Quaternion.identity) as GameObject;
			puppet.transform.SetParent(boat.transform);
			boat.enableVoudouProtection(puppet);
		}
	}
}
