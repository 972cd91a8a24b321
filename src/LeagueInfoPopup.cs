using UnityEngine;
using UnityEngine.UI;

public class LeagueInfoPopup : MonoBehaviour {
	
	public GameObject[] divisions;
	public Color colorDivisionPlayer;


	private bool isClosing = false;

	void Start () {

		// affiche la ligue
		if(Player.instance.currentLeague != null){
			// league numeric value
			int division = (int)(Player.instance.currentLeague.leagueID/3f)+1;
			// League IDs come in threes: division is leagueID/3 + 1 and the branch counts down
			// from 3. For example, leagueID 4 gives division 2 and "Div2", and leagueID 0 gives
			// division 1 and "Div3".
			int branchID = 3 - Player.instance.currentLeague.leagueID%3;
			for (int i = 0; i < divisions.Length; i++) {
				if(division-1 == i){
					divisions[i].SetActive(true);
					divisions[i].transform.FindChild("Div"+branchID).GetComponent<Image>().color = colorDivisionPlayer;
				}
			}
		}
		else{
			// if null, means we have meat a friend of different league, but no battle yet happened
			for (int i = 0; i < divisions.Length; i++) {
				divisions[i].SetActive(false);
			}
		}
	}

	public void close(){
		// Ignores repeated clicks until disable runs after the close animation.
		if(isClosing){
			return;
		}
		isClosing = true;
		gameObject.GetComponent<Animation>().Play("CloseInfoLeague");
		Invoke("disable",0.25f);
	}

	public void disable(){
		isClosing = false;
		gameObject.SetActive(false);
	}
}
