using System;

/// <summary>
/// The outcome of the previous alliance challenge for the player's alliance.
/// </summary>
public class AllianceRewardMission
{
	public enum RewardType { NOTHING, NORMAL, CHAMPION, WORLDRECORD, BANNED }
}
