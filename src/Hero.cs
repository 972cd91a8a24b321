using System;
using System.Collections.Generic;

/// <summary>
/// The player's hero (king): his ship and his spell template, the level he gave each spell
/// (spells by their SpellManager.SpellName number). Each level of a spell takes one medal.
/// The template is stored as two comma-separated lists, the spells and their levels, as
/// ServerManager.sendChangeHeroTemplate sends it.
/// </summary>
public class Hero
{
	public Ship heroShip;
	private Dictionary<int, int> template = new Dictionary<int, int>();

	public Hero(Ship heroShip, string spellIds, string spellLevels)
	{
		this.heroShip = heroShip;
		if (string.IsNullOrEmpty(spellIds)) {
			return;
		}
		string[] ids = spellIds.Split(',');
		string[] levels = spellLevels.Split(',');
		for (int i = 0; i < ids.Length && i < levels.Length; i++) {
			template[int.Parse(ids[i])] = int.Parse(levels[i]);
		}
	}

	/// <summary>
	/// 0 for a spell not in the template.
	/// </summary>
	public int getSpellLevel(int spellId)
	{
		int level;
		return template.TryGetValue(spellId, out level) ? level : 0;
	}

	/// <summary>
	/// Medals spent: the levels of all the spells.
	/// </summary>
	public int getPointSpent()
	{
		int spent = 0;
		foreach (int level in template.Values) {
			spent += level;
		}
		return spent;
	}

	public void modifyTemplate(int spellId, int level)
	{
		template[spellId] = level;
	}
}
