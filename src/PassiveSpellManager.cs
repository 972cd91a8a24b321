using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The passive spells of both teams that the combat calls on: resurrection, courage and ricochet.
/// </summary>
public class PassiveSpellManager : MonoBehaviour
{
	public static PassiveSpellManager instance;

	// Resurrections each team can still make, by team number (0 is the player's): the rez passive.
	public int[] rezLeft = new int[2];
	// Courage: a brave boat that takes a lethal hit fights on under this buff (BuffCourageInvincible,
	// which sinks the boat when it ends).
	public GameObject courageBuff;
	// Ricochet: put on the attacker whose shot a boat with the ricochet passive dodged.
	public GameObject ricochetBuff;

	// The buff each passive spell puts on its team's boats (callPassive): moral when an opponent
	// sinks, charisma when one of the team sinks.
	[System.Serializable]
	public class PassiveBuff
	{
		public SpellManager.SpellName spellName;
		public GameObject buff;
	}

	public List<PassiveBuff> passiveBuffs = new List<PassiveBuff>();
	// A resurrected boat comes back after rezDelay seconds with rezHealthPercent of its health,
	// under rezBuff.
	public float rezDelay = 3f;
	public float rezHealthPercent = 50f;
	public GameObject rezBuff;

	// Energy pack buffs on each team's boats (dropped when the team switches an aura on).
	private List<GameObject>[] energyPackBuffs = { new List<GameObject>(), new List<GameObject>() };

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	/// <summary>
	/// At the battle's start: each team may resurrect as many boats as its resurection spell's level.
	/// </summary>
	public void initPassives()
	{
		foreach (TeamLayerManager.Hostility team in new[] { TeamLayerManager.Hostility.Friendly, TeamLayerManager.Hostility.Enemy }) {
			Spell rez = SpellManager.instance != null ? SpellManager.instance.getSpell(SpellManager.SpellName.resurection, team) : null;
			rezLeft[(int)team] = rez != null ? rez.level : 0;
		}
	}

	/// <summary>
	/// A passive spell of the team takes effect, when the team has it: its buff, at the spell's
	/// level, on each of the team's boats afloat.
	/// </summary>
	public void callPassive(SpellManager.SpellName spellName, TeamLayerManager.Hostility team)
	{
		Spell spell = SpellManager.instance != null ? SpellManager.instance.getSpell(spellName, team) : null;
		PassiveBuff passive = passiveBuffs.Find(p => p.spellName == spellName);
		if (spell == null || passive == null || passive.buff == null)
			return;
		passive.buff.GetComponent<Buff>().level = spell.level;
		foreach (ShipData boat in BattleBoatsManager.instance.findBoats(team, true)) {
			boat.GetComponent<BoatUnit>().combatComponent.applyBuff(passive.buff);
		}
	}

	/// <summary>
	/// Brings a sunk boat back: one resurrection of its team is used; after rezDelay seconds the boat
	/// floats again with rezHealthPercent of its health and the rez buff.
	/// </summary>
	public IEnumerator resurectBoat(BoatUnit boat)
	{
		TeamLayerManager.Hostility team = boat.GetComponent<TeamLayerManager>().team;
		rezLeft[(int)team]--;
		yield return new WaitForSeconds(rezDelay);
		if (boat == null || boat.combatComponent == null)
			yield break;
		CombatComponent combat = boat.combatComponent;
		combat.healPercent(rezHealthPercent);
		SinkableComponent sinkable = boat.agentManager.GetComponent<SinkableComponent>();
		sinkable.retrieveSinkEffect();
		sinkable.isBeingResurected = false;
		if (rezBuff != null)
			combat.applyBuff(rezBuff);
		TestCombatLogger.instance.logAction(null, null, combat, combat.health, "resurrected");
	}

	public void recordEnergyPackBuff(GameObject buff, TeamLayerManager.Hostility team)
	{
		energyPackBuffs[(int)team].Add(buff);
	}

	public void removeEnergyPackBuff(TeamLayerManager.Hostility team)
	{
		foreach (GameObject buff in energyPackBuffs[(int)team]) {
			if (buff != null)
				buff.GetComponent<Buff>().removeBuff();
		}
		energyPackBuffs[(int)team].Clear();
	}

	public bool canRez(TeamLayerManager.Hostility team)
	{
		return rezLeft[(int)team] > 0;
	}

	public void launchCouragePassive(CombatComponent boat)
	{
		boat.applyBuff(courageBuff);
	}

	public void launchRicochetPassive(CombatComponent attacker)
	{
		// A dodged shot may have no launcher left (sunk meanwhile, or none).
		if (attacker == null)
			return;
		attacker.applyBuff(ricochetBuff);
	}
}
