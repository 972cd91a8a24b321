/*
 * Sets up the campaign map in Awake. It numbers the children whose names contain "Level", sets
 * each one's state from the player's highest finished level, and hides the levels past the allowed
 * count. Between each pair of neighbouring levels it lays out a path of copies of dotPoint. Last,
 * it asks the server for the friends' users and puts up to five friend pictures on each level.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelController : MonoBehaviour {

	public GameObject dotPoint;
	
	/// <summary>
	/// Angle in degrees between two dots on a path; a smaller value places more dots.
	/// </summary>
	public float angleBetweenPoints;

	[HideInInspector]
	public List<LevelCollider> allLevels;

	void Awake () {
	
		allLevels = new List<LevelCollider>();

		for (int i = 0; i < transform.childCount; i++) {
			if(transform.GetChild(i).name.Contains("Level")){
				// The number comes from the name, e.g. "Level07" gives 7; a matching name with no
				// number after "Level" makes int.Parse throw.
				int objectiveNumber = int.Parse(transform.GetChild(i).name.Replace("Level",string.Empty));
				LevelCollider level = transform.GetChild(i).GetComponent<LevelCollider>();
				level.levelNumber = objectiveNumber;
				level.transform.GetChild(0).GetComponent<ClickOnLevel>().levelText.text = objectiveNumber+".";
				allLevels.Add(level);

				// Levels up to maxCampainLevel are done, the next one is in progress and the rest
				// are locked.
				if(objectiveNumber <= Player.instance.userData.maxCampainLevel){
					level.changeMode(0); // done
				}
				else if(objectiveNumber == Player.instance.userData.maxCampainLevel+1){
					level.changeMode(1); // in progress
				}
				else{
					level.changeMode(2); // locked
				}
			}
		}

		// in order to spawn levels in order
		allLevels.Sort(delegate(LevelCollider x, LevelCollider y) {
			// Sorting makes allLevels[i] follow level order, which the path and friend loops rely
			// on.
			return x.levelNumber.CompareTo(y.levelNumber);
		});



		// Temporary objects used only to turn level positions into rotations; they are destroyed
		// after the paths are built.
		GameObject up1 = new GameObject("LT1");
		GameObject up2 = new GameObject("LT2");

		// CHOSE thre real count depending on whether we want the user to se the whole campain, or not
		int numberOfLevelOnCampain = allLevels.Count;
		int numberOfLevelComplitGame = CombatCreatorManager.instance.campainLevels.FindAll(delegate(CampainLevel level) {
			return level.levelNum < 9990;
		}).Count;
		// Below level 46 the map shows up to 46 levels. From 46 to 49 it shows one level past the
		// player's progress, e.g. 47 shows 48. Otherwise all children are shown.
		if(Player.instance.userData.maxCampainLevel < 46){
			numberOfLevelOnCampain = Mathf.Clamp(46,0,allLevels.Count);
		}
		else if(Player.instance.userData.maxCampainLevel < 50){
			numberOfLevelOnCampain = Mathf.Clamp(Player.instance.userData.maxCampainLevel+1,0,allLevels.Count); // no campain map
		}
		else{
			numberOfLevelOnCampain = allLevels.Count;
		}


		// Also capped by the number of campaign levels whose levelNum is below 9990.
		numberOfLevelOnCampain = Mathf.Clamp(numberOfLevelOnCampain,0,numberOfLevelComplitGame);


		// disable every un played level
		if(numberOfLevelOnCampain < allLevels.Count){
			// Hides the children numbered from count+1 to allLevels.Count by their two-digit
			// names.
			for (int i = numberOfLevelOnCampain+1; i <= allLevels.Count; i++) {
				transform.FindChild("Level"+i.ToString("00")).gameObject.SetActive(false);
			}
		}


		for (int i = 1; i < numberOfLevelOnCampain; i++)
        {
			// Each rotation points its up axis from the origin toward the level's first child.
			up1.transform.up = Vector3.Normalize(allLevels[i-1].transform.GetChild(0).position);
			up2.transform.up = Vector3.Normalize(allLevels[i].transform.GetChild(0).position);
			float angle = Quaternion.Angle(up1.transform.rotation,up2.transform.rotation);
			// Trims 0.4 degrees from each end of the arc: e.g. a 10.8 degree gap gives a to b of
			// 10 degrees.
			Quaternion a = Quaternion.Slerp(up1.transform.rotation, up2.transform.rotation, ((0.4f)/angle));
			Quaternion b = Quaternion.Slerp(up1.transform.rotation, up2.transform.rotation, 1f-((0.4f)/angle));
			Vector3 p2 = allLevels[i].transform.GetChild(0).position;
			// With angleBetweenPoints 2, that gives 5 dots, placed at 1/6 to 5/6 of the way; with
			// fewer than 2 dots the path is left empty.
			int nbrOfPoints = (int)(Quaternion.Angle(a,b)/angleBetweenPoints);
			float sign = 1f;
            if (nbrOfPoints >= 2)
	for (int j = 1; j <= nbrOfPoints; j++){
						GameObject dotPointTemp = Instantiate(dotPoint,dotPoint.transform.position,dotPoint.transform.rotation) as GameObject;
						dotPointTemp.transform.parent = dotPoint.transform.parent;
						dotPointTemp.transform.rotation = Quaternion.Slerp(a,b,1f/(nbrOfPoints+1)*j);
						dotPointTemp.SetActive(true);
						Transform t = dotPointTemp.transform.GetChild(0).GetChild(0).transform;
						t.LookAt(p2);
						// The dot's inner child faces the next level and keeps only its yaw.
						t.localEulerAngles = t.localEulerAngles.y * Vector3.up;
						if(j != 1 && j != nbrOfPoints){
							// Dots other than the first and last turn by 3 to 10 degrees,
							// alternating left and right.
							t.Rotate(Vector3.up*Random.Range(3f,10f)*sign);
							sign*=-1f;
						}

						// The path leading into allLevels[i] is marked done, in progress or locked
						// by comparing i with maxCampainLevel.
						if(i < Player.instance.userData.maxCampainLevel){
							dotPointTemp.GetComponent<LevelCollider>().changeMode(0); // done
						}
						else if(i == Player.instance.userData.maxCampainLevel){
							dotPointTemp.GetComponent<LevelCollider>().changeMode(1); // in progress
						}
						else{
							dotPointTemp.GetComponent<LevelCollider>().changeMode(2); // locked
						}
		
		}
		}
		
		Destroy(up1);
		Destroy(up2);

		List<string> friendIds = new List<string>();
		foreach (Friendship f in SocialManager.instance.friendships) {
			friendIds.Add(f.friendId);
		}
		// The player's own ID is removed so that only friends are requested.
		if(friendIds.Contains(Player.instance.userData.userId)){
			friendIds.Remove(Player.instance.userData.userId);
		}

		ServerManager.instance.getFriendshipUsers(friendIds, delegate(List<User> userList) {
			// Index 0 is skipped; friends whose maxCampainLevel equals i go on allLevels[i], and
			// friends with no display name are left out.
			for (int i = 1; i < allLevels.Count; i++) {

				List<User> allUserHere = userList.FindAll(delegate(User c) {
					return c.maxCampainLevel == i && !string.IsNullOrEmpty(c.userDisplayName);
				});
				if(allUserHere.Count>0){
					
					// Shows at most five friends per level; the others are dropped.
					for (int j = 0; j < Mathf.Clamp(allUserHere.Count,1,5); j++){

						allLevels[i].getChild().friendPicto[j].gameObject.SetActive(true);

						// With Facebook login and a Facebook ID, the picture comes from Facebook
						// with the "fb" prefix removed, and the flag is hidden.
						if(SocialManager.instance.isLoggedOnFacebook && !string.IsNullOrEmpty(allUserHere[j].userFacebookId)){
							allLevels[i].getChild().friendPicto[j].id = allUserHere[j].userFacebookId.Replace("fb",string.Empty);
							SocialManager.instance.getFriendTexture(allUserHere[j].userFacebookId.Replace("fb",string.Empty));
							allLevels[i].getChild().friendPicto[j].flagSprite.enabled = false;
						}
						else{
							// Otherwise the friend's alliance flag and colour are shown, or the
							// neutral flag when there is no alliance, and the picture is hidden.
							Friendship f = SocialManager.instance.friendships.Find(delegate(Friendship c) {
								return c.friendId == allUserHere[j].userId;
							});
							if(f != null && !string.IsNullOrEmpty(f.allianceId)){
								allLevels[i].getChild().friendPicto[j].flagSprite.sprite = GUIContentManager.instance.getFlagSprite(int.Parse(AllianceManager.instance.getSpriteAvailableFlag(f.pictoIndex).name.Replace("pictos_voiles_",string.Empty)));
								allLevels[i].getChild().friendPicto[j].flagSprite.color = f.allianceColor;
							}
							else{
								allLevels[i].getChild().friendPicto[j].flagSprite.sprite = AllianceManager.instance.neutralFlag;
								allLevels[i].getChild().friendPicto[j].flagSprite.color = BoatsManager.instance.NeutralColor;
							}
							allLevels[i].getChild().friendPicto[j].texture.enabled = false;
						}

						allLevels[i].getChild().friendPicto[j].username.text = allUserHere[j].userDisplayName;
					}
				}
			}
		});

	}

}
