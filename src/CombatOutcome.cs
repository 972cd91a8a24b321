using System;
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// How a fight ended, the "outcome" entry of a Combats document (absent while the fight was not
/// played out): the attacker's boats used and lost, the length in seconds, the win, the rating and
/// the xp won.
/// </summary>
public class CombatOutcome
{
	public List<Ship> shipsUsed;
	public List<Ship> shipsLost;
	public float duration;
	public bool win;
	public float rating;
	public int xpWon;

	public CombatOutcome(DatabaseObject dbo)
	{
		shipsUsed = CampainResults.Ships(dbo.GetArray("shipsUsed"));
		shipsLost = CampainResults.Ships(dbo.GetArray("shipsLost"));
		duration = dbo.GetFloat("duration", 0f);
		win = dbo.GetBool("win", false);
		rating = dbo.GetFloat("rating", 0f);
		xpWon = dbo.GetInt("xpWon", 0);
	}
}
