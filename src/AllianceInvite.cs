using PlayerIOClient;

/// <summary>
/// An alliance's invitation to the player, waiting for an answer: a row of the AllianceInvites
/// table.
/// </summary>
public class AllianceInvite
{
	public string allianceId;
	public string allianceName;

	public AllianceInvite()
	{
	}

	public AllianceInvite(DatabaseObject dbo)
	{
		allianceId = dbo.GetString("allianceId");
		allianceName = dbo.GetString("allianceName", string.Empty);
	}
}
