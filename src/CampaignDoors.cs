using System;
using PlayerIOClient;

/// <summary>
/// A door of the campaign map: the level it closes and what opens it (the stars won so far).
/// </summary>
[Serializable]
public class CampaignDoors
{
	public int level;
	public int starsNeeded;
	// The island level (Player.userData.playerLevel) the door also asks for.
	public int levelIslandRequired;

	public CampaignDoors()
	{
	}

	public CampaignDoors(DatabaseObject dbo)
	{
		level = dbo.GetInt("level");
		starsNeeded = dbo.GetInt("starsNeeded", 0);
		levelIslandRequired = dbo.GetInt("levelIslandRequired", 0);
	}
}
