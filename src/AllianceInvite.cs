/// <summary>
/// An alliance's invitation to the player, waiting for an answer.
/// </summary>
public class AllianceInvite
{
	public string allianceId;
	public string allianceName;
}
