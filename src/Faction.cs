using PlayerIOClient;

/// <summary>
/// A faction's standing, from the Factions table (its "factionId": 1 and up; 0 is "no faction").
/// </summary>
public class Faction
{
	public int factionId;
	public int playerCount;
	public int combatWonThisDay;
	public int combatWonYesterday;
	public int combatWonTotal;

	public Faction(DatabaseObject dbo)
	{
		factionId = dbo.GetInt("factionId");
		playerCount = dbo.GetInt("playerCount", 0);
		combatWonThisDay = dbo.GetInt("combatWonThisDay", 0);
		combatWonYesterday = dbo.GetInt("combatWonYesterday", 0);
		combatWonTotal = dbo.GetInt("combatWonTotal", 0);
	}
}
