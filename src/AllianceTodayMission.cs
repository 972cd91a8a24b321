using System;

/// <summary>
/// One of the day's alliance challenges as it stands for every alliance: the best score reached.
/// </summary>
public class AllianceTodayMission
{
	public string idMission;
	public int worldRecord;
}
