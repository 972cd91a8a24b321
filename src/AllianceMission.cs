using System;
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// One of the day's alliance challenges as it stands for the player's alliance: the three medal
/// goals and the score reached. An entry of the alliance's AllianceMissions document.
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

	public AllianceMission()
	{
	}

	public AllianceMission(DatabaseObject dbo)
	{
		idMission = dbo.GetString("idMission");
		bronzeGoal = dbo.GetInt("bronzeGoal", 0);
		silverGoal = dbo.GetInt("silverGoal", 0);
		goldGoal = dbo.GetInt("goldGoal", 0);
		score = dbo.GetInt("score", 0);
		rewardType = dbo.GetString("rewardType", string.Empty);
		DatabaseObject stats = dbo.GetObject("statsUsers");
		if (stats != null) {
			foreach (string name in stats.Properties) {
				statsUsers[name] = stats.GetInt(name);
			}
		}
	}
}
