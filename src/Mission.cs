using System;
using UnityEngine;
using PlayerIOClient;

/// <summary>
/// One of the player's active missions ("city_*" or "combat_*"). A done mission waits for the
/// player to claim its reward.
/// </summary>
public class Mission
{
	public string id;
	public bool isDone;
	public bool isRewarded;
	// Diamonds given when the reward is claimed, and the mission's place on the board.
	public int reward;
	public int position;

	public Mission(DatabaseObject dbo)
	{
		id = dbo.GetString("id", dbo.Key);
		isDone = dbo.GetBool("isDone", false);
		isRewarded = dbo.GetBool("isRewarded", false);
		reward = dbo.GetInt("reward", 0);
		position = dbo.GetInt("position", 0);
	}
}
