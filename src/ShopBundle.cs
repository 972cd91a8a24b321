using System;
using PlayerIOClient;

/// <summary>
/// A bundle of the shop's catalogue (the "bundles" of References/Shop): what it gives, sold for
/// real money for duration seconds from the moment it is offered to the player. Its store product
/// ids contain bundleId.
/// </summary>
public class ShopBundle
{
	public string bundleId;
	public int duration;
	public int medals;
	public int diamonds;
	public int workerNumber;
	public int lifeguards;
	public int canNumber;
	// Share of the usual price saved, 0 to 1.
	public float discount;

	public ShopBundle(DatabaseObject dbo)
	{
		bundleId = dbo.GetString("bundleId", dbo.Key);
		duration = dbo.GetInt("duration", 0);
		medals = dbo.GetInt("medals", 0);
		diamonds = dbo.GetInt("diamonds", 0);
		workerNumber = dbo.GetInt("workerNumber", 0);
		lifeguards = dbo.GetInt("lifeguards", 0);
		canNumber = dbo.GetInt("canNumber", 0);
		discount = dbo.GetFloat("discount", 0f);
	}
}
