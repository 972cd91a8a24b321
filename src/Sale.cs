using System;

/// <summary>
/// A sale an admin sets up for one player: the item put on sale, from when, and for how long.
/// AdministrationManager.sendCreateSale sends it to the server.
/// </summary>
public class Sale
{
	public string userId;
	public string itemId;
	public DateTime startDate;
	public int duration;
}
