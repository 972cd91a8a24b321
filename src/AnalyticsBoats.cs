using System;
using System.Linq;
using PlayerIOClient;

/// <summary>
/// A player's Boats document as the analytics boards read it: the player's UserBoats, with the
/// owner's id under the name the boards use.
/// </summary>
public class AnalyticsBoats : UserBoats
{
	public string user {
		get { return userId; }
	}

	// The hero's spells as a template of one level per SpellName, in their order ("0,2,1,...",
	// read with Hero.parseSpellString), from the document's spell ids and their levels.
	public string heroTemplate;

	public AnalyticsBoats(DatabaseObject dbo) : base(dbo)
	{
		Hero hero = new Hero(null, dbo.GetString("heroSpellIds", string.Empty), dbo.GetString("heroSpellLevels", string.Empty));
		heroTemplate = string.Join(",", Enum.GetValues(typeof(SpellManager.SpellName)).Cast<int>().Select(spell => hero.getSpellLevel(spell).ToString()));
	}
}
