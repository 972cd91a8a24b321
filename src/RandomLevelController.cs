/*
 * Once the player has reached campaign level 5, activates the three random points of the player's
 * current act nearest to the next campaign level, and gives them difficulties 0, 1 and 2 by
 * closeness.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomLevelController : MonoBehaviour {
	public LevelController lc;
	public List<RandomLevelCollider> allRandomPoints;
	public List<RandomLevelCollider> activeCollider;
	
	void Start () {
		foreach (RandomLevelCollider rlc in allRandomPoints) {
			// init must run first so that every point's actNumber is parsed before the act filter
			// below.
			rlc.init();
		}

		if(Player.instance.userData.maxCampainLevel >= 5){

			//lets exclude bosses levels (even crested ones
			int maxLevelAllowed = CombatCreatorManager.instance.campainLevels.FindAll(c=>c.levelNum<9990).Count;
			int levelPlayer = Mathf.Clamp(Player.instance.userData.maxCampainLevel, 0, maxLevelAllowed);
			// Groups levels by ten: level 23 gives (22/10)+1 = 3, level 10 gives 1, and level 11
			// gives 2.
			int actNumber = (int)((levelPlayer -1)/10.0f) +1;

			//lvl 50 is the maximum
			if(actNumber >5){
				actNumber = 5;
			}
				List<RandomLevelCollider> temp = allRandomPoints.FindAll (c=>c.actNumber==actNumber);

				LevelCollider play = lc.allLevels.Find(c=>c.levelNumber==Mathf.Clamp(levelPlayer+1,1,maxLevelAllowed));
				if(play!=null){
					//get the 3 closer location from the available ones
					for(int i=0;i<3;i++){
						if(temp.Count>0){
							// Picking and removing the nearest point three times orders
							// activeCollider from closest to farthest, and that order sets the
							// difficulties below.
							RandomLevelCollider t = findCloser(temp, play.transform.GetChild(0));
							activeCollider.Add(t);
							temp.Remove(t);
						}
					}
					
					int j=0;
					foreach(RandomLevelCollider rlc in activeCollider){
						rlc.gameObject.SetActive(true);
						rlc.changeDifficulty(j);
						j++;
					}
				}
		}
	}
	
	public RandomLevelCollider findCloser (List<RandomLevelCollider> selected, Transform t ){
		RandomLevelCollider res = null;
		// Only points closer than 100000 units can be picked, and an empty list returns null.
		float lastdistance = 100000;
		
		foreach(RandomLevelCollider rlc in selected){
			float check = Vector3.Distance(rlc.transform.GetChild(0).position, t.GetChild(0).position);
			if( check < lastdistance){
				lastdistance = check;
				res = rlc;
			}
		}
		return res;
	}
}
