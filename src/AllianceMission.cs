using System;

/// <summary>
/// One of the day's alliance challenges as it stands for the player's alliance: the three medal
/// goals and the score reached.
/// </summary>
public class AllianceMission
{
	public string idMission;
	public int bronzeGoal;
	public int silverGoal;
	public int goldGoal;
	public int score;
}
