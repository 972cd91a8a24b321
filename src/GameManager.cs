using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the game between its levels and holds what lives across them: the battle mode, the
/// resource colours, the language flags, the time spent paused, and the loading animation shown
/// while the player's data loads. It starts the connection when the game starts.
/// </summary>
public class GameManager : MonoBehaviour
{
	public enum BattleScene { CAMPAIGN }
	public static GameManager instance;

	// The loading level, shown while connecting, and the island's level.
	public string loadingLevelName = "Splash";
	public string gameLevelName = "Game";

	// Where the player picks (or is given) an opponent to attack.
	public string selectOpponentLevelName = "SelectOpponent";
	// The campaign map, the battle levels (goToBattle takes the index of one) and the training.
	public string selectMissionLevelName = "SelectMission";
	public string[] battleLevelNames = { "Battle" };
	public string demoBattleLevelName = "IntroBattle";

	// Shown during a transition until the player's data is ready and the island loaded.
	public AnimLoading animLoading;

	// The battle being fought is a campaign level: levelAsked, in battleScene.
	public bool campaignMode;
	public int levelAsked;
	public BattleScene battleScene;
	// The player asked to fight this user (a duel, a revenge); empty for an opponent found by the
	// server. A revenge names the combat it answers.
	public string opponentIdAsked = string.Empty;
	public string revengeCombatId = string.Empty;
	public bool isAllianceRevenge;
	// A random battle of the campaign map asked for: its difficulty (0 easy, 1 medium, 2 hard); -1
	// for none.
	public int randomDifficulty = -1;
	// The next move shows the loading animation until its level is loaded.
	public bool showLoading;

	public Color diamondColor = new Color(0.27f, 0.85f, 1f, 1f);
	public Color goldColor = new Color(1f, 0.82f, 0.15f, 1f);
	public Color manaColor = new Color(0.65f, 0.35f, 1f, 1f);

	// One flag per language of Player.languages, in the same order.
	public Sprite[] langagesFlags = new Sprite[0];

	// Seconds the game last spent paused (in the background).
	public float lastPause;
	DateTime pauseStart;
	bool paused;

	Coroutine transition;

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start()
	{
		if (instance != this) {
			return;
		}
		displayLoading(true);
		ServerManager.instance.connect();
		transition = StartCoroutine(goToGameWhenReady());
	}

	/// <summary>
	/// Back to the loading level, signs in again from the saved settings (after an account was
	/// unlinked) and returns to the island once the player's data is loaded.
	/// </summary>
	public void goToLoadingAndReconnect()
	{
		gotoTransition(true);
	}

	/// <summary>
	/// Goes through the loading level to the island. With reconnect the connection is made again
	/// first; without, the island loads once the current connection's data is ready (after a
	/// switch of account, the newly joined room is loading it).
	/// </summary>
	public void gotoTransition(bool reconnect)
	{
		displayLoading(true);
		if (reconnect) {
			ServerManager.instance.reconnect();
		}
		if (transition != null) {
			StopCoroutine(transition);
		}
		Application.LoadLevel(loadingLevelName);
		transition = StartCoroutine(goToGameWhenReady());
	}

	/// <summary>
	/// Back to the player's own island.
	/// </summary>
	public void goToGame()
	{
		gotoTransition(false);
	}

	/// <summary>
	/// To the opponent selection: an opponent found by the server (for a random battle of the
	/// campaign map when a difficulty is given), this user (a duel), or the attacker of this combat
	/// (a revenge).
	/// </summary>
	public void goToSelectOpponent(string opponentUserId = "", string combatId = "", int difficulty = -1)
	{
		campaignMode = false;
		opponentIdAsked = opponentUserId;
		revengeCombatId = combatId;
		randomDifficulty = difficulty;
		loadLevel(selectOpponentLevelName);
	}

	/// <summary>
	/// To the campaign map.
	/// </summary>
	public void goToSelectMission()
	{
		loadLevel(selectMissionLevelName);
	}

	/// <summary>
	/// To the battle level of that index, for the battle set up before (campaignMode, levelAsked,
	/// battleScene, or the opponent asked).
	/// </summary>
	public void goToBattle(int battleLevel)
	{
		loadLevel(battleLevelNames[battleLevel]);
	}

	/// <summary>
	/// To the training battle.
	/// </summary>
	public void goToDemoBattle()
	{
		loadLevel(demoBattleLevelName);
	}

	void loadLevel(string levelName)
	{
		if (transition != null) {
			StopCoroutine(transition);
			transition = null;
		}
		displayLoading(showLoading);
		Application.LoadLevel(levelName);
	}

	void OnLevelWasLoaded(int level)
	{
		if (transition == null && showLoading) {
			showLoading = false;
			displayLoading(false);
		}
	}

	IEnumerator goToGameWhenReady()
	{
		// A level asked for loads at the end of the frame.
		yield return 0;
		while (!ServerManager.instance.islandReady || !ServerManager.instance.islandPropertiesReady || !ServerManager.instance.boatsReady) {
			yield return 0;
		}
		if (AssetBundleLoader.instance.loadedLevelName != gameLevelName) {
			Debug.Log("Player's data ready: loading the island");
			Application.LoadLevel(gameLevelName);
			yield return 0;
		}
		displayLoading(false);
		transition = null;
	}

	void displayLoading(bool show)
	{
		if (animLoading != null) {
			animLoading.gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// On return from the background, lastPause holds the seconds spent away and the island
	/// catches up the work done meanwhile.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		if (pause) {
			paused = true;
			pauseStart = DateTime.UtcNow;
		} else if (paused) {
			paused = false;
			lastPause = (float)(DateTime.UtcNow - pauseStart).TotalSeconds;
			Events.instance.FirePlayEnergyOnPauseEvent();
		}
	}
}
