/// <summary>
/// A campaign level where the player fights with the level's army (CampainLevel.prebuildArmy), at
/// a research level set by the level's act: playerResearchLevel[i] for levels 10 i to 10 i + 9.
/// </summary>
public class PrebuildGameMode : GameMode
{
	public int[] playerResearchLevel = new int[5];
}
