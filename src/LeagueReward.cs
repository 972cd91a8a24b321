using PlayerIOClient;

/// <summary>
/// The player's result of the league season that just ended, from LeagueRewards/{userId}, waiting
/// to be claimed: the leagues he moves by (changeRank: -1 down, 0 stays, 1 up), the place he reached,
/// and two rewards, one for taking part and one for his place. A reward is "can" (cans), "gold" or
/// "goldAndMana" (a percentage of the gold the warehouse holds) or "diamond"; an empty participation
/// reward means he did not take part.
/// </summary>
public class LeagueReward
{
	public int changeRank;
	public int rankReached;
	public string participationReward;
	public float valuePReward;
	public string rankReward;
	public float valueRReward;

	public LeagueReward(DatabaseObject dbo)
	{
		changeRank = dbo.GetInt("changeRank", 0);
		rankReached = dbo.GetInt("rankReached", 0);
		participationReward = dbo.GetString("participationReward", string.Empty);
		valuePReward = dbo.GetFloat("valuePReward", 0f);
		rankReward = dbo.GetString("rankReward", string.Empty);
		valueRReward = dbo.GetFloat("valueRReward", 0f);
	}
}
