/*
 * Starts a campaign mission whose level number is the clicked object's name.
 */
using UnityEngine;

public class CampainUI : MonoBehaviour {
	

	public void missionClicked(GameObject missionGo)
	{
		string name = missionGo.name;

		// The object name must be an integer string, because int.Parse throws otherwise.
		int levelAsked = int.Parse (name);

		if ( GameManager.instance != null )
		{
			GameManager.instance.campaignMode = true;
			GameManager.instance.levelAsked = levelAsked;
		}

		// The popup is hidden, and then the battle starts if a game manager exists.
		GUIManager.instance.hideUIElement (gameObject.name, false, false);
		if ( GameManager.instance != null )
		{
			GameManager.instance.battleScene = GameManager.BattleScene.CAMPAIGN;
			GameManager.instance.goToBattle (0);
		}

        Destroy(gameObject);
		
	}

	public void close()
    {
        Destroy(gameObject);
    }

}
