using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A campaign level's panel on the player board: its title and one line per battle of the level,
/// green for a win and red for a loss, with its date, power force and ships lost over ships used.
/// </summary>
public class AnalyticsCampainLevelPanel : MonoBehaviour {

	public Text LevelLabel;
	// The battle lines: copies of combatPrefab (a Text), under combatTable, in the order added.
	public Transform combatTable;
	public Text combatPrefab;

	public void AddCombatPrefab(CampainResults result) {
		Text line = Instantiate(combatPrefab) as Text;
		line.transform.SetParent(combatTable, false);
		line.transform.SetAsLastSibling();
		line.color = result.win ? Color.green : Color.red;
		line.text = result.date.ToString("dd/MM/yyyy HH:mm") + " PF " + result.powerForce.ToString("0.0") + " ships lost " + result.shipsLost.Count + "/" + result.shipsUsed.Count;
		line.gameObject.SetActive(true);
	}
}
