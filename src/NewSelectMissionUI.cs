using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The campaign map's screen: the description of the level picked on the map (or of a random
/// battle), and its launch. A level can be played up to the one after the player's best
/// (maxCampainLevel + 1), unless a door closes it: a door of that level opens with enough stars won
/// on the campaign and the island's level it asks for.
/// </summary>
public class NewSelectMissionUI : MonoBehaviour
{
	public static NewSelectMissionUI instance;

	public LevelController levelController;

	// The level described, or the difficulty of the random battle described (-1: none).
	public int currentLevel;
	public int currentDifficulty = -1;
	public bool randomLevelSelected;

	public GameObject missionDescRoot;
	public Text levelTitle;
	public Text lootGold;
	public Text lootMana;
	public Text lootXP;
	public Text powerForce;
	// The stars won on the level, one object a star.
	public List<GameObject> stars = new List<GameObject>();
	public Button launchButton;
	public GameObject lockedInfo;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	/// <summary>
	/// The map opens on the level to play next, highlighted.
	/// </summary>
	void Start()
	{
		currentLevel = Player.instance.userData.maxCampainLevel;
		displayNextLevel(true);
	}

	/// <summary>
	/// Describes the level after currentLevel (the campaign's last at most); highlight makes it
	/// sparkle on the map.
	/// </summary>
	public void displayNextLevel(bool highlight)
	{
		currentLevel = Mathf.Clamp(currentLevel + 1, 1, Mathf.Max(1, campaignLength()));
		randomLevelSelected = false;
		currentDifficulty = -1;

		CampainLevel level = CombatCreatorManager.instance.campainLevels.Find(l => l.levelNum == currentLevel);
		levelTitle.text = GameLocalization.instance.Get("level") + " " + currentLevel;
		lootGold.text = level != null ? level.lootGold.ToString() : "0";
		lootMana.text = level != null ? level.lootMana.ToString() : "0";
		lootXP.text = level != null ? level.lootXP.ToString() : "0";
		powerForce.text = level != null ? ((int)level.powerForce).ToString() : "0";

		int[] won = CampainLevel.getActualTemplate();
		int starsWon = currentLevel - 1 < won.Length ? won[currentLevel - 1] : 0;
		for (int i = 0; i < stars.Count; i++) {
			stars[i].SetActive(i < starsWon);
		}

		bool open = isPlayable(currentLevel);
		launchButton.interactable = open;
		lockedInfo.SetActive(!open);
		missionDescRoot.SetActive(true);

		if (highlight && levelController != null) {
			LevelCollider onMap = levelController.allLevels.Find(l => l.levelNumber == currentLevel);
			if (onMap != null) {
				onMap.displayParticles();
			}
		}
	}

	/// <summary>
	/// Describes a random battle of the map, of that point's difficulty.
	/// </summary>
	public void displayRandomLevel(RandomLevelCollider randomLevel)
	{
		randomLevelSelected = true;
		currentDifficulty = randomLevel.difficulty;
		levelTitle.text = GameLocalization.instance.Get("Popup_SelectMission_Random_" + currentDifficulty);
		lootGold.text = lootMana.text = lootXP.text = powerForce.text = "?";
		foreach (GameObject star in stars) {
			star.SetActive(false);
		}
		launchButton.interactable = true;
		lockedInfo.SetActive(false);
		missionDescRoot.SetActive(true);
	}

	/// <summary>
	/// Played up to the level after the best, when no door closes it.
	/// </summary>
	public bool isPlayable(int levelNum)
	{
		if (levelNum > Player.instance.userData.maxCampainLevel + 1) {
			return false;
		}
		int starsWon = 0;
		foreach (int s in CampainLevel.getActualTemplate()) {
			starsWon += s;
		}
		return !CombatCreatorManager.instance.campainDoors.Exists(d => d.level == levelNum
			&& (starsWon < d.starsNeeded || Player.instance.userData.playerLevel < d.levelIslandRequired));
	}

	/// <summary>
	/// Fights the level described, or a random battle of its difficulty (an opponent the server
	/// makes up).
	/// </summary>
	public void launch()
	{
		GameManager game = GameManager.instance;
		game.showLoading = true;
		if (randomLevelSelected) {
			CombatCreatorManager.instance.isRandomCampaign = true;
			game.goToSelectOpponent("", "", currentDifficulty);
		} else {
			CombatCreatorManager.instance.isRandomCampaign = false;
			game.campaignMode = true;
			game.levelAsked = currentLevel;
			game.battleScene = GameManager.BattleScene.CAMPAIGN;
			game.goToBattle(0);
		}
	}

	public void closeDescription()
	{
		missionDescRoot.SetActive(false);
	}

	public void back()
	{
		GameManager.instance.goToGame();
	}

	// The campaign's levels, bosses (9990 and up) aside.
	static int campaignLength()
	{
		return CombatCreatorManager.instance.campainLevels.FindAll(l => l.levelNum < 9990).Count;
	}
}
