/*
 * Stores one campaign level's settings as Unity serialized fields and has no behavior of its own.
 * The fields cover the game mode, boss captain, research level, opponent spell profile, map, power
 * factor, allied ships, and gold, mana and XP loot.
 */
using UnityEngine;
using System.Collections.Generic;

public class CampaignLevelBuilder : MonoBehaviour {
	
	public GameMode.MODE mode;
	public CampaignLevelBuilder.CaptainType bossID;
	public int researchLevel;
	public IASpellOpponent.ProfileSpell badHeroProfile;
	public int levelMap;
	public float powerForce;
	public List<Ship> allyShips;
	public int lootGold;
	public int lootMana;
	public int lootXP;
	
	/// <summary>
	/// Starts with one SpellLevelClass per spell name, twenty entries in all. Values saved on the
	/// component in the editor replace this initial list.
	/// </summary>
	public List<SpellLevelClass> levelSpell = new List<SpellLevelClass>() { 
		new SpellLevelClass(SpellManager.SpellName.berserk),
		new SpellLevelClass(SpellManager.SpellName.boilingwater),
		new SpellLevelClass(SpellManager.SpellName.charisma),
		new SpellLevelClass(SpellManager.SpellName.courage),
		new SpellLevelClass(SpellManager.SpellName.deathlaser),
		new SpellLevelClass(SpellManager.SpellName.deathmeteor),
		new SpellLevelClass(SpellManager.SpellName.doteffect),
		new SpellLevelClass(SpellManager.SpellName.energypack),
		new SpellLevelClass(SpellManager.SpellName.healthpack),
		new SpellLevelClass(SpellManager.SpellName.invisibility),
		new SpellLevelClass(SpellManager.SpellName.kingshield),
		new SpellLevelClass(SpellManager.SpellName.mist),
		new SpellLevelClass(SpellManager.SpellName.moral),
		new SpellLevelClass(SpellManager.SpellName.regeneration),
		new SpellLevelClass(SpellManager.SpellName.resurection),
		new SpellLevelClass(SpellManager.SpellName.ricochet),
		new SpellLevelClass(SpellManager.SpellName.sacrifice),
		new SpellLevelClass(SpellManager.SpellName.vision),
		new SpellLevelClass(SpellManager.SpellName.voudoushield),
		new SpellLevelClass(SpellManager.SpellName.wind)
	};

	/// <summary>
	/// NONE is the first member, so a bossID that is never set (value 0) reads as NONE.
	/// </summary>
	public enum CaptainType
	{
		NONE,
		DANNY,
		KWAK,
		KRAKEN,
		CRABY,
		PACONTAN
	}
}
