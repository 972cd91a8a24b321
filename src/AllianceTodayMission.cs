using System;
using PlayerIOClient;

/// <summary>
/// One of the day's alliance challenges as it stands for every alliance: the best score reached.
/// A row of the AllianceTodayMissions table, keyed by idMission.
/// </summary>
public class AllianceTodayMission
{
	public string idMission;
	public int worldRecord;
	// The alliance (id) first to each medal today; empty while nobody reached it.
	public string firstBronze = string.Empty;
	public string firstSilver = string.Empty;
	public string firstGold = string.Empty;
	// The alliance holding the world record (its id and name); null while there is no record.
	public string idWorldRecord;
	public string allianceWorldRecord;

	public AllianceTodayMission()
	{
	}

	public AllianceTodayMission(DatabaseObject dbo)
	{
		idMission = dbo.Key;
		worldRecord = dbo.GetInt("worldRecord", 0);
		firstBronze = dbo.GetString("firstBronze", string.Empty);
		firstSilver = dbo.GetString("firstSilver", string.Empty);
		firstGold = dbo.GetString("firstGold", string.Empty);
		idWorldRecord = dbo.GetString("idWorldRecord", null);
		allianceWorldRecord = dbo.GetString("allianceWorldRecord", null);
	}
}
