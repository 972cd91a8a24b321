using PlayerIOClient;

/// <summary>
/// A player's place in the PvP ranking, from the PlayerRankings table (keyed by user id): his
/// league and his score, negative while he is unranked.
/// </summary>
public class PlayerRanking
{
	public int leagueID;
	public int totalScore;

	public PlayerRanking(DatabaseObject dbo)
	{
		leagueID = dbo.GetInt("leagueID", 0);
		totalScore = dbo.GetInt("totalScore", -1);
	}
}
