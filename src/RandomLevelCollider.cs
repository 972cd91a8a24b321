/*
 * Represents one random-level map point whose act and difficulty drive its sprite and the mission
 * panel it opens.
 */
using UnityEngine;

public class RandomLevelCollider : MonoBehaviour {
	public LevelController lc;
	public int actNumber;
	public int difficulty;
	public ClickOnRandomLevel crl;
	
	public void init () {
		// The act is the integer before the first 'p' in the object name, so "3p2" gives 3;
		// int.Parse throws if that part is not numeric.
		actNumber = int.Parse (gameObject.name.Split ('p')[0]);
		crl = transform.GetChild (0).GetComponent<ClickOnRandomLevel>();
	}
	
	public void changeDifficulty(int difficulty){
		this.difficulty = difficulty;
		crl.imageToSwitch.sprite = crl.difficultySprites [difficulty];
	}
	
	public void clickOnLevel(){
		if (NewSelectMissionUI.instance.currentDifficulty != difficulty || !NewSelectMissionUI.instance.missionDescRoot.activeInHierarchy) {
			NewSelectMissionUI.instance.displayRandomLevel (this);
		}
	}
}
