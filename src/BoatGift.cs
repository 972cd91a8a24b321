using System;
using PlayerIOClient;

/// <summary>
/// A ship lent by a player (giver) to a friend (reciever) for Player.boatGiftDurationInMinutes from
/// giftDate: a row of the BoatGifts table, keyed by the gift id. Once the friend fought with it
/// (combatDone), the giver can claim rewardAmount of rewardType ("gold" or "diamond").
/// </summary>
public class BoatGift
{
	public string id;
	public string giverUserId;
	public string recieverUserId;
	public DateTime giftDate;
	public Ship ship;
	public bool combatDone;
	public bool isRewarded;
	public string rewardType;
	public int rewardAmount;

	public BoatGift(DatabaseObject dbo)
	{
		id = dbo.Key;
		giverUserId = dbo.GetString("giverUserId");
		recieverUserId = dbo.GetString("recieverUserId");
		giftDate = dbo.GetDateTime("giftDate");
		ship = new Ship(dbo.GetObject("ship"));
		combatDone = dbo.GetBool("combatDone", false);
		isRewarded = dbo.GetBool("isRewarded", false);
		rewardType = dbo.GetString("rewardType", string.Empty);
		rewardAmount = dbo.GetInt("rewardAmount", 0);
	}
}
