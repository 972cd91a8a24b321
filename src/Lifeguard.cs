using System;
using PlayerIOClient;

/// <summary>
/// A lifeguard of the beach: while working he makes a buoy, ready the buoy duration after
/// dateStartConstruct (server time). His id is his place in the player's list.
/// </summary>
public class Lifeguard
{
	public int id;
	public bool isWorking;
	public DateTime dateStartConstruct;

	public Lifeguard(int index)
	{
		id = index;
	}

	/// <summary>
	/// An entry of the Buoy document's "lifeguards": id, isWorking, dateStartConstruct.
	/// </summary>
	public Lifeguard(DatabaseObject dbo)
	{
		id = dbo.GetInt("id", 0);
		isWorking = dbo.GetBool("isWorking", false);
		dateStartConstruct = dbo.GetDateTime("dateStartConstruct", DateTime.MinValue);
	}
}
