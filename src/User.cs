using System;
using PlayerIOClient;

/// <summary>
/// A player's account record from the Users table (the table is keyed by the user id). Also the
/// type of the local player's own record.
/// </summary>
public class User
{
	public string userId;
	public string userDisplayName;
	public string allianceId;
	public int factionId;
	public int playerRank;
	public int maxCampainLevel;
	public string currentBundle;
	public string userSponsor;
	public int tutoStep;

	/// <summary>
	/// Missing strings become empty (callers test them with IsNullOrEmpty or lower-case them) and
	/// missing numbers become 0 (factionId 0 is "no faction").
	/// </summary>
	public User(DatabaseObject dbo)
	{
		this.userId = dbo.Key;
		this.userDisplayName = dbo.GetString("userDisplayName", string.Empty);
		this.allianceId = dbo.GetString("allianceId", string.Empty);
		this.factionId = dbo.GetInt("factionId", 0);
		this.playerRank = dbo.GetInt("playerRank", 0);
		this.maxCampainLevel = dbo.GetInt("maxCampainLevel", 0);
		this.currentBundle = dbo.GetString("currentBundle", string.Empty);
		this.userSponsor = dbo.GetString("userSponsor", string.Empty);
		this.tutoStep = dbo.GetInt("tutoStep", 0);
	}
}
