using PlayerIOClient;

/// <summary>
/// The player's daily rewards, from his DailyRewards document (keyed by his user id):
/// dailyRewardProgress is the day of the reward waiting to be claimed, 0 when none waits.
/// areReady once the document is read.
/// </summary>
public class DailyRewards
{
	public bool areReady;
	public int dailyRewardProgress;

	public DailyRewards(DatabaseObject dbo)
	{
		dailyRewardProgress = dbo != null ? dbo.GetInt("dailyRewardProgress", 0) : 0;
		areReady = true;
	}
}
