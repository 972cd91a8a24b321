using PlayerIOClient;

/// <summary>
/// The leagues' rules, from References/LeagueProperties: the top league, where players keep no
/// place unless their points reach one (eternalLeagueID).
/// </summary>
public class LeagueProperties
{
	public int eternalLeagueID;

	public LeagueProperties()
	{
	}

	public LeagueProperties(DatabaseObject dbo)
	{
		eternalLeagueID = dbo.GetInt("eternalLeagueID", 0);
	}
}
