using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The kings' spells in a battle: each team's spells at their levels, the mana they cost (paid from
/// the team's king), their casting, and what keeps a king from casting (stunned, channelling, dead).
/// The player's spells show on BattleUI's buttons.
/// </summary>
public class SpellManager : MonoBehaviour
{
	// In the order of the levels' spell templates ("l1,l2,...", one level per name).
	public enum SpellName
	{
		berserk, boilingwater, charisma, courage, deathlaser, deathmeteor, doteffect, energypack, healthpack, invisibility,
		kingshield, mist, moral, regeneration, resurection, ricochet, sacrifice, vision, voudoushield, wind
	}

	public static SpellManager instance;

	// One prefab for each spell (a Spell component of that spellName).
	public List<GameObject> allSpells = new List<GameObject>();
	// Range, around the king, of a spell that is not an aura (the AI's Close_ conditions).
	public float defaultSpellRange = 150f;

	// Spells cast by each team in this battle (team number).
	[HideInInspector]
	public int[] spellLaunchedCounter = new int[2];

	private List<Spell>[] teamSpells = { new List<Spell>(), new List<Spell>() };
	private bool[] heroStunned = new bool[2];
	private bool[] heroChannelling = new bool[2];

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	/// <summary>
	/// Gives each team's king his spells: the player's at the levels of the player's hero template,
	/// the enemy's at the levels of the campaign level's template (none in a fight against a
	/// player, whose spells the game does not get).
	/// </summary>
	public void initSpells(CampainLevel level)
	{
		Hero playerHero = Player.instance != null ? Player.instance.hero : null;
		initTeam(TeamLayerManager.Hostility.Friendly, name => playerHero != null ? playerHero.getSpellLevel((int)name) : 0);

		int[] enemyLevels = level != null ? templateLevels(level.heroTemplate) : new int[0];
		initTeam(TeamLayerManager.Hostility.Enemy, name => (int)name < enemyLevels.Length ? enemyLevels[(int)name] : 0);
	}

	/// <summary>
	/// A template's levels by SpellName number; a placeholder ("lvl03") or a blank is level 0.
	/// </summary>
	public static int[] templateLevels(string template)
	{
		if (string.IsNullOrEmpty(template))
			return new int[0];
		return template.Split(',').Select(t => { int l; return int.TryParse(t.Trim(), out l) ? l : 0; }).ToArray();
	}

	/// <summary>
	/// Makes the team's spells of a level above 0 under this object, for the team's king.
	/// </summary>
	public void initTeam(TeamLayerManager.Hostility team, Func<SpellName, int> levelOf)
	{
		foreach (Spell old in teamSpells[(int)team].Where(s => s != null))
			Destroy(old.gameObject);
		teamSpells[(int)team].Clear();

		CombatComponent king = getHero(team);
		foreach (GameObject prefab in allSpells) {
			Spell model = prefab.GetComponent<Spell>();
			int level = levelOf(model.spellName);
			if (level <= 0)
				continue;
			GameObject go = Instantiate(prefab);
			go.transform.SetParent(transform);
			Spell spell = go.GetComponent<Spell>();
			spell.team = team;
			spell.level = level;
			spell.hero = king;
			spell.manager = this;
			if (team == TeamLayerManager.Hostility.Friendly && BattleUI.instance != null)
				spell.buttonAssociated = BattleUI.instance.getButton(spell.spellName);
			teamSpells[(int)team].Add(spell);
		}
	}

	public CombatComponent getHero(TeamLayerManager.Hostility team)
	{
		if (BattleBoatsManager.instance == null)
			return null;
		ShipData king = BattleBoatsManager.instance.findBoats(team, true).FirstOrDefault(s => s.ship.type == Ship.ShipType.hero);
		return king != null ? king.GetComponent<BoatUnit>().combatComponent : null;
	}

	public Spell getSpell(SpellName name, TeamLayerManager.Hostility team)
	{
		return teamSpells[(int)team].FirstOrDefault(s => s != null && s.spellName == name);
	}

	public bool haveSpell(TeamLayerManager.Hostility team, SpellName name, int levelMini = 1)
	{
		Spell spell = getSpell(name, team);
		return spell != null && spell.level >= levelMini;
	}

	/// <summary>
	/// The spell's kind, from the team's spell or else its prefab; Passive for a spell unknown here.
	/// </summary>
	public Spell.SpellType getType(SpellName name)
	{
		Spell spell = getSpell(name, TeamLayerManager.Hostility.Friendly) ?? getSpell(name, TeamLayerManager.Hostility.Enemy);
		if (spell == null) {
			GameObject prefab = allSpells.Find(p => p.GetComponent<Spell>().spellName == name);
			spell = prefab != null ? prefab.GetComponent<Spell>() : null;
		}
		return spell != null ? spell.type : Spell.SpellType.Passive;
	}

	/// <summary>
	/// The king can cast: alive, not stunned, not channelling (and, for the player, the battle's
	/// time not stopped for a dialog).
	/// </summary>
	public bool isAllowedToInvoke(TeamLayerManager.Hostility team)
	{
		CombatComponent king = getHero(team);
		if (king == null || heroStunned[(int)team] || heroChannelling[(int)team])
			return false;
		return team != TeamLayerManager.Hostility.Friendly || BattleUI.instance == null || !BattleUI.instance.timeStopped;
	}

	public bool isOnCooldown(Spell spell)
	{
		AttackSpell active = spell as AttackSpell;
		return active != null && Time.time - active.getTimeLastShot() < active.getCooldown();
	}

	/// <summary>
	/// The team has the spell, may cast, the spell is not cooling down and, with checkMana, the king
	/// has its mana (an active aura can always be switched off).
	/// </summary>
	public bool canSpellBeCalled(SpellName name, TeamLayerManager.Hostility team, bool checkMana)
	{
		Spell spell = getSpell(name, team);
		if (spell == null || spell.type == Spell.SpellType.Passive || !isAllowedToInvoke(team) || isOnCooldown(spell))
			return false;
		AuraSpell aura = spell as AuraSpell;
		if (aura != null && aura.activated)
			return true;
		return !checkMana || canBeLaunched(spell.manaCost, team);
	}

	/// <summary>
	/// Casts the team's spell when it can be. An active spell's mana is paid here and its level may be
	/// raised for the cast (AttackSpell.beginCall/endCall); an aura pays when switched on.
	/// </summary>
	public void invokeSpell(SpellName name, TeamLayerManager.Hostility team)
	{
		Spell spell = getSpell(name, team);
		if (spell == null)
			return;
		if (!canSpellBeCalled(name, team, true)) {
			spell.showError(isOnCooldown(spell), !canBeLaunched(spell.manaCost, team));
			return;
		}
		AttackSpell active = spell as AttackSpell;
		if (active != null) {
			applyManaCost(spell.manaCost, team);
			active.beginCall();
			active.call();
			active.endCall();
			active.applyCallPassiveEffect();
		} else {
			spell.call();
		}
	}

	public bool canBeLaunched(float manaCost, TeamLayerManager.Hostility team)
	{
		CombatComponent king = getHero(team);
		return king != null && king.mana >= manaCost;
	}

	public void applyManaCost(float manaCost, TeamLayerManager.Hostility team)
	{
		CombatComponent king = getHero(team);
		if (king != null)
			king.applyManaCost(manaCost);
	}

	/// <summary>
	/// The name of the team's aura now on, or an empty string.
	/// </summary>
	public string getAuraActivated(TeamLayerManager.Hostility team)
	{
		AuraSpell aura = teamSpells[(int)team].OfType<AuraSpell>().FirstOrDefault(a => a.activated);
		return aura != null ? aura.spellName.ToString() : string.Empty;
	}

	/// <summary>
	/// The reach of the team's spell: an aura's range, else defaultSpellRange.
	/// </summary>
	public float getRangeOfAura(TeamLayerManager.Hostility team, SpellName name)
	{
		AuraSpell aura = getSpell(name, team) as AuraSpell;
		return aura != null ? aura.getRangeAura() : defaultSpellRange;
	}

	public bool isSpellUsed(SpellName name, TeamLayerManager.Hostility team)
	{
		Spell spell = getSpell(name, team);
		return spell != null && spell.isUsed();
	}

	/// <summary>
	/// When the team's active spell was last cast; long ago for any other.
	/// </summary>
	public float getTimeLastShot(SpellName name, TeamLayerManager.Hostility team)
	{
		AttackSpell active = getSpell(name, team) as AttackSpell;
		return active != null ? active.getTimeLastShot() : -10000f;
	}

	/// <summary>
	/// The share (0 to 1) of the team's spells it could cast now; 0 with none.
	/// </summary>
	public float ratioSpellAvailable(TeamLayerManager.Hostility team)
	{
		List<Spell> castable = teamSpells[(int)team].Where(s => s != null && s.type != Spell.SpellType.Passive).ToList();
		if (castable.Count == 0)
			return 0f;
		return castable.Count(s => canSpellBeCalled(s.spellName, team, true)) / (float)castable.Count;
	}

	public void disableAllAuraSpell(TeamLayerManager.Hostility team)
	{
		foreach (AuraSpell aura in teamSpells[(int)team].OfType<AuraSpell>().Where(a => a.activated).ToList())
			aura.call();
	}

	public void disableAllAuraSpellBut(TeamLayerManager.Hostility team, SpellName name)
	{
		foreach (AuraSpell aura in teamSpells[(int)team].OfType<AuraSpell>().Where(a => a.activated && a.spellName != name).ToList())
			aura.call();
	}

	/// <summary>
	/// A stunned king casts nothing; the player's buttons show it.
	/// </summary>
	public void stunHero(TeamLayerManager.Hostility team)
	{
		heroStunned[(int)team] = true;
		blockButtons(team, true);
	}

	public void exitStunHero(TeamLayerManager.Hostility team)
	{
		heroStunned[(int)team] = false;
		blockButtons(team, heroChannelling[(int)team]);
	}

	/// <summary>
	/// A king channelling mana (BuffMana) casts nothing until it ends.
	/// </summary>
	public void heroCanalising(TeamLayerManager.Hostility team)
	{
		heroChannelling[(int)team] = true;
		blockButtons(team, true);
	}

	public void exitheroCanalising(TeamLayerManager.Hostility team)
	{
		heroChannelling[(int)team] = false;
		blockButtons(team, heroStunned[(int)team]);
	}

	public void stopRecover(TeamLayerManager.Hostility team)
	{
		CombatComponent king = getHero(team);
		if (king != null)
			king.canRecover = false;
	}

	public void startRecover(TeamLayerManager.Hostility team)
	{
		CombatComponent king = getHero(team);
		if (king != null)
			king.canRecover = true;
	}

	private void blockButtons(TeamLayerManager.Hostility team, bool block)
	{
		foreach (Spell spell in teamSpells[(int)team].Where(s => s != null && s.buttonAssociated != null)) {
			if (block)
				spell.buttonAssociated.block(false);
			else
				spell.buttonAssociated.unblock(false);
		}
	}
}
