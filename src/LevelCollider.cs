/*
 * Switches a level marker between its cleared, current-objective and locked views, finding these
 * children under its first child if they are not assigned. It also caches that child's
 * ClickOnLevel and asks the mission screen to show this level when it is clicked.
 */
using UnityEngine;

public class LevelCollider : MonoBehaviour {

	public GameObject objective;
	public GameObject cleared;
	public GameObject locked;
	public GameObject particles;
	public int levelNumber;
	
	private ClickOnLevel clickOnLevel;

	public void changeMode(int mode){

		// for init purpose
		if(objective == null || cleared == null || locked == null){
			objective = transform.GetChild(0).FindChild("Objective").gameObject;
			cleared = transform.GetChild(0).FindChild("Cleared").gameObject;
			locked = transform.GetChild(0).FindChild("Locked").gameObject;
		}

		// Mode 0 shows cleared, 1 shows the objective and 2 shows locked; any other value hides
		// all three.
		objective.SetActive(mode == 1);
		cleared.SetActive(mode == 0);
		locked.SetActive(mode == 2);
	}

	public ClickOnLevel getChild(){
		if(clickOnLevel == null){
			clickOnLevel = transform.GetChild(0).GetComponent<ClickOnLevel>();
		}
		return clickOnLevel;
	}

	public void displayParticles(){

		// for init purpose
		if(particles == null){
			particles = getChild().levelParticle;
		}

		particles.SetActive(true);
	}

	public void levelClicked(){
		// Acts only if another level is selected or the description is hidden: it sets
		// currentLevel to the level before this one, then calls displayNextLevel(false).
		if(NewSelectMissionUI.instance.currentLevel != levelNumber || !NewSelectMissionUI.instance.missionDescRoot.activeInHierarchy){
			NewSelectMissionUI.instance.currentLevel = levelNumber-1;
			NewSelectMissionUI.instance.displayNextLevel(false);
		}
	}
}
