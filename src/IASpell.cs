using System;
using System.Collections.Generic;

/// <summary>
/// A spell the enemy king may cast (IASpellOpponent): from which level, its priority (0 first) in
/// each profile, and the conditions to cast it in each (all of them with And, any without).
/// </summary>
[Serializable]
public class IASpell
{
	public enum Priority { P0, P1, P2, P3, P4, P5 }

	public SpellManager.SpellName name;
	public int levelMini = 1;
	public Priority offensivePriority;
	public Priority defensivePriority;
	// The offensive conditions are used in both profiles.
	public bool offensiveIsDefensive;
	public bool And;
	public List<ConditionalTerms> offensiveConditions = new List<ConditionalTerms>();
	public List<ConditionalTerms> defensiveConditions = new List<ConditionalTerms>();
}
