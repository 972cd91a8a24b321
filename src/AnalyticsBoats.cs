using PlayerIOClient;

/// <summary>
/// A player's Boats document as the analytics boards read it: the player's UserBoats, with the
/// owner's id under the name the boards use.
/// </summary>
public class AnalyticsBoats : UserBoats
{
	public string user {
		get { return userId; }
	}

	public AnalyticsBoats(DatabaseObject dbo) : base(dbo)
	{
	}
}
