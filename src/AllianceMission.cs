using System;
using System.Collections.Generic;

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
	// Each member's share of the score, by display name.
	public Dictionary<string, int> statsUsers = new Dictionary<string, int>();
	// What the medals give (a reward sprite "iconmissions_<type>" and text "Challenge_reward_<type>").
	public string rewardType;
}
