/*
 * Builds the research list for one campaign level by copying the player's laboratory and command
 * center researches at levels read from a ten-slot curve.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CampainResearchGenerator : MonoBehaviour {

	public List<Vector3> allLevels = new List<Vector3>();
	public bool enableTestResearch;
	public int researchLevelForPlayer;

	void Start () 
	{
	}


	public List<Research> getResearchForLevel(int level) 
	{

		List<Research> finalRes = new List<Research>();
		List<Research> allRes = Player.instance.researches.FindAll(m => m.building == "laboratory" || m.building == "commandCenter");

		// A level at or past the end of allLevels gives null rather than an empty list.
		if(level < allLevels.Count)
		{

			int[] levelResearches = new int[10];

			for (int i = 0; i < 10; i++) {
				// Slots up to (int)x get z; later slots get z/(i-x)-y, set to 0 when under 1, then
				// rounded up. With x=2, y=1, z=10 the slots are 10, 10, 10, 9, 4, 3, 2, 1, 0, 0.
				levelResearches[i] = Mathf.CeilToInt((int)allLevels[level].x >= i ? allLevels[level].z : allLevels[level].z / (i - allLevels[level].x) - allLevels[level].y >= 1 ? allLevels[level].z / (i - allLevels[level].x) - allLevels[level].y : 0) ;
			}

			foreach (Research r in allRes) 
			{
				if(r.type == Research.researchType.research.ToString() )
				{
					// buildingLevel picks the slot, so it must be between 1 and 10.
					Research a = new Research(r.id,  levelResearches[r.buildingLevel-1]  , r.type,0);
					a.building = r.building;
					a.buildingLevel = r.buildingLevel;
					finalRes.Add(a);
				}

			}

			return finalRes;
		}
		else 
		{
			return null;
		}
	
	}

}
