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

	public Mission(DatabaseObject dbo)
	{
		id = dbo.GetString("id", dbo.Key);
		isDone = dbo.GetBool("isDone", false);
		isRewarded = dbo.GetBool("isRewarded", false);
	}
}
