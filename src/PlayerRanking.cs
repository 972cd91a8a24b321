using PlayerIOClient;

/// <summary>
/// A player's place in the PvP ranking, from the PlayerRankings table (keyed by user id): his
/// league and his score, negative while he is unranked. leagueKey names the group of players of
/// that league he is ranked among this season; a new key means he was moved to another league.
/// </summary>
public class PlayerRanking
{
	public int leagueID;
	public int totalScore;
	public string leagueKey;

	public PlayerRanking(DatabaseObject dbo)
	{
		leagueID = dbo.GetInt("leagueID", 0);
		totalScore = dbo.GetInt("totalScore", -1);
		leagueKey = dbo.GetString("leagueKey", string.Empty);
	}
}
