using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// The effects of the researches: their values per level (from the "Researches" reference table),
/// the research levels of each side in a battle, and the passive research effects in combat.
/// </summary>
public class ResearchesEffectManager : MonoBehaviour
{
	public static ResearchesEffectManager instance;

	// The researches the combat and the weapons call by name; a value's name is the research id.
	public enum Researches
	{
		// Passives called by the combat.
		onelastchance, isawanangel, specialtraining, fearorstrategy, clemency, barbarianact, revenge,
		allhailtheking, leadership, solucky,
		// Chances rolled by the boats and their weapons (ReserchesTriggers).
		deflect, blind, lastwish, shrink, iceberg, freezezone, shield, boost, fragmentation, twins,
		explosion, oneshot, reload, pierce,
		// The chance that a spell is cast one level higher (AttackSpell.setAdjustedLevel).
		whereismymana,
		// The king's overpowered shot after spellCount casts (BattleBoatsManager, WeaponHero).
		whalebars
	}

	/// <summary>
	/// One research's effect, read from its row of the "Researches" reference table:
	/// effectivenessBase (float, -1 or missing = no formula), effectivenessBonus (float),
	/// effectivenessPercent (bool), variables (object: variable name to an array of values, entry
	/// L - 1 for level L).
	/// </summary>
	[Serializable]
	public class ResearchEffect
	{
		public string id;
		// What the research menu shows: base * bonus^(level - 1); a base of -1 means no formula.
		public float effectivenessBase = -1f;
		public float effectivenessBonus = 1f;
		public bool effectivenessPercent;
		public List<ResearchVariable> variables = new List<ResearchVariable>();

		public ResearchEffect()
		{
		}

		public ResearchEffect(DatabaseObject reference)
		{
			id = reference.GetString("id", reference.Key);
			effectivenessBase = reference.GetFloat("effectivenessBase", -1f);
			effectivenessBonus = reference.GetFloat("effectivenessBonus", 1f);
			effectivenessPercent = reference.GetBool("effectivenessPercent", false);
			DatabaseObject vars = reference.GetObject("variables");
			if (vars != null) {
				foreach (string name in vars.Properties) {
					DatabaseArray levels = vars.GetArray(name);
					ResearchVariable variable = new ResearchVariable();
					variable.name = name;
					variable.values = new float[levels.Count];
					for (int i = 0; i < levels.Count; i++) {
						variable.values[i] = levels.GetFloat(i);
					}
					variables.Add(variable);
				}
			}
		}
	}

	[Serializable]
	public class ResearchVariable
	{
		public string name;
		// Value at level 1, 2, ...; a level past the end takes the last value.
		public float[] values = new float[0];
	}

	/// <summary>
	/// The buff a passive research puts on the boats it affects (callPassiveResearch).
	/// </summary>
	[Serializable]
	public class PassiveBuff
	{
		public Researches research;
		public GameObject buff;
	}

	public List<ResearchEffect> researchEffects = new List<ResearchEffect>();
	public List<PassiveBuff> passiveBuffs = new List<PassiveBuff>();
	// The opposing side's research levels in this battle (the rival's, or the campaign level's).
	// The player's side uses the player's own researches, or playerResearches when set.
	public List<Research> enemyResearches = new List<Research>();
	// The player's side's research levels in a PREBUILD level (the level's own); null: his own.
	public List<Research> playerResearches;

	// Kept across scenes: the island's menus and the battles both read it.
	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	private ResearchEffect getEffect(string id)
	{
		return researchEffects.Find(e => e.id == id);
	}

	/// <summary>
	/// A research's value at a level: 0 at level 0 (not learned) and for a research or variable with
	/// no value. Example: chanceClemency with values 5, 7, 9 gives 7 at level 2 and 9 at level 10.
	/// </summary>
	public float getVariable(string id, string var, int level)
	{
		if (level <= 0)
			return 0f;
		ResearchEffect effect = getEffect(id);
		if (effect == null)
			return 0f;
		ResearchVariable variable = effect.variables.Find(v => v.name == var);
		if (variable == null || variable.values.Length == 0)
			return 0f;
		return variable.values[Mathf.Min(level, variable.values.Length) - 1];
	}

	/// <summary>
	/// The percent a grid spot gives (bonus) or takes (malus) of the boat standing on it, from the
	/// player's grid powers; 0 for a spot he does not have.
	/// </summary>
	public float giveBonusValue(GridPower.GridPowerId spot, bool bonus)
	{
		GridPower power = Player.instance.gridPowers.Find(p => p.id == spot);
		if (power == null)
			return 0f;
		return bonus ? power.bonus : power.malus;
	}

	/// <summary>
	/// A research's value at the level the player has it.
	/// </summary>
	public float getVariable(string id, string var)
	{
		Research research = Player.instance.getResearch(id);
		return getVariable(id, var, research != null ? research.researchLevel : 0);
	}

	public float getResearchEffectivenessBase(string id)
	{
		ResearchEffect effect = getEffect(id);
		return effect != null ? effect.effectivenessBase : -1f;
	}

	public float getResearchEffectivenessBonus(string id)
	{
		ResearchEffect effect = getEffect(id);
		return effect != null ? effect.effectivenessBonus : 1f;
	}

	public bool isResearchEffectivenessPercent(string id)
	{
		ResearchEffect effect = getEffect(id);
		return effect != null && effect.effectivenessPercent;
	}

	/// <summary>
	/// A side's research: the player's own for Friendly (playerResearches when set), enemyResearches
	/// for Enemy. With learnedOnly, null unless its level is above 0.
	/// </summary>
	public Research getResearch(Researches research, TeamLayerManager.Hostility team, bool learnedOnly)
	{
		string id = research.ToString();
		Research found = team == TeamLayerManager.Hostility.Friendly ? (playerResearches != null ? playerResearches.Find(r => r.id == id) : Player.instance.getResearch(id)) : enemyResearches.Find(r => r.id == id);
		if (learnedOnly && (found == null || found.researchLevel <= 0))
			return null;
		return found;
	}

	/// <summary>
	/// Runs a passive research of team, when that side has learned it. target is the boat it
	/// concerns (null: the whole team). onelastchance: the team's king, about to sink, gets
	/// healthPercent of its health back, once a battle. specialtraining marks the boat trained,
	/// clemency marks it spared. Then the research's buff (passiveBuffs), if it has one, goes on the
	/// boat, or on every live boat of the team.
	/// </summary>
	public void callPassiveResearch(Researches research, TeamLayerManager.Hostility team, GameObject target = null)
	{
		Research learned = getResearch(research, team, true);
		if (learned == null)
			return;

		CombatComponent boat = target != null ? target.GetComponent<CombatComponent>() : null;
		switch (research) {
		case Researches.onelastchance:
			// The target is the projectile of the hit: the king, at 0 health, is found by team.
			boat = teamBoats(team).FirstOrDefault(c => c.type == Ship.ShipType.hero);
			if (boat == null || boat.hasUsedOneLastChance())
				return;
			boat.oneLastChanceUsed();
			boat.healPercent(getVariable(learned.id, "healthPercent", learned.researchLevel));
			break;
		case Researches.specialtraining:
			boat.launchSpecialTraining();
			break;
		case Researches.clemency:
			boat.underClemency();
			break;
		}

		PassiveBuff passive = passiveBuffs.Find(p => p.research == research);
		if (passive == null)
			return;
		if (boat != null) {
			boat.applyBuff(passive.buff);
		} else {
			foreach (CombatComponent teamBoat in teamBoats(team).Where(c => c.health > 0).ToList()) {
				teamBoat.applyBuff(passive.buff);
			}
		}
	}

	/// <summary>
	/// The side's chance, in percent, that a spell is cast one level higher (whereismymana); -1 when
	/// the side has not learned it.
	/// </summary>
	public float getChanceWhereIsMyMana(TeamLayerManager.Hostility team)
	{
		Research learned = getResearch(Researches.whereismymana, team, true);
		return learned == null ? -1f : getVariable(learned.id, "chance", learned.researchLevel);
	}

	/// <summary>
	/// Shows a rival boat's grid mark on its HUD, once the HUD is made, without the mark's effect
	/// (the rival's marks do not act on the player's battle).
	/// </summary>
	public IEnumerator setGridPowerMarkWithoutApply(BoatUnit boat)
	{
		yield return null;
		if (boat == null)
			yield break;
		ShipHUD hud = boat.getLifebar();
		if (hud != null)
			hud.displayMark(boat.GetComponent<ShipData>().currentPower);
	}

	private IEnumerable<CombatComponent> teamBoats(TeamLayerManager.Hostility team)
	{
		// Destroyed boats and parts compare equal to null and are left out.
		return BattleBoatsManager.instance.allInstantiateBoats
			.Where(s => s != null && s.GetComponent<TeamLayerManager>().team == team)
			.Select(s => s.GetComponent<BoatUnit>().combatComponent)
			.Where(c => c != null);
	}
}
