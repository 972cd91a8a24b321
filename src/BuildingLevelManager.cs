using UnityEngine;

/// <summary>
/// Sits on a building beside its Affectable and shows the building's model for its level: entry L
/// of levelModels at level L (entry 0 before the building is built; a level past the end shows the
/// last model). BuildingsManager sends it "setBuildingLevel" when a level-up is granted.
/// </summary>
public class BuildingLevelManager : MonoBehaviour
{
	public GameObject[] levelModels = new GameObject[0];
	public int currentLevel;

	void Start() {
		if (ServerManager.instance.islandReady) {
			init();
		} else {
			Events.instance.IslandReadyEvent += init;
		}
	}

	void OnDestroy() {
		if (Events.instance != null) {
			Events.instance.IslandReadyEvent -= init;
		}
	}

	void init() {
		Events.instance.IslandReadyEvent -= init;
		setBuildingLevel(Player.instance.getBuilding(GetComponent<Affectable>().buildingId).level);
	}

	public void setBuildingLevel(int level) {
		currentLevel = level;
		int shown = levelModels.Length == 0 ? -1 : Mathf.Clamp(level, 0, levelModels.Length - 1);
		for (int i = 0; i < levelModels.Length; i++) {
			if (levelModels[i] != null) {
				levelModels[i].SetActive(i == shown);
			}
		}
	}

	/// <summary>
	/// The building can go no higher: its level has reached its upgrade research's max level, or it
	/// has no upgrade research (the research that shares its id).
	/// </summary>
	public bool isMaxLevel() {
		string buildingId = GetComponent<Affectable>().buildingId;
		Research upgrade = Player.instance.getResearch(buildingId);
		return upgrade == null || Player.instance.getBuilding(buildingId).level >= upgrade.maxLevel;
	}
}
