using System;

/// <summary>
/// A spell and the level the enemy hero of a campaign level has it at (0: not at all).
/// </summary>
[Serializable]
public class SpellLevelClass
{
	public SpellManager.SpellName spellName;
	public int level;

	public SpellLevelClass()
	{
	}

	public SpellLevelClass(SpellManager.SpellName spellName)
	{
		this.spellName = spellName;
	}
}
