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

	/// <summary>
	/// A template with one entry per SpellName, in their order ("1,0,lvl03,..."): the level of each
	/// spell, 0 for a placeholder or a spell past the template's end.
	/// </summary>
	public static int[] parseSpellString(string template)
	{
		int[] levels = new int[Enum.GetValues(typeof(SpellManager.SpellName)).Length];
		int[] read = SpellManager.templateLevels(template);
		Array.Copy(read, levels, Math.Min(read.Length, levels.Length));
		return levels;
	}

	public void modifyTemplate(int spellId, int level)
	{
		template[spellId] = level;
	}
}
