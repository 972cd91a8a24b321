using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The boats of one battle, both teams, and the battle's level boosts. It sits on the battle level
/// and runs the battle: at Start it has the fleets spawned (CombatCreatorManager), gives the teams
/// their spells, brings the boats into the fight (weapons mounted, stats and level boosts set, one
/// BoatStatistic each) and fires the battle's start; each sunk boat is noted and the battle's mode
/// (gameMode) says when it is over and who won. At the end the result goes to the server and the
/// end of battle report (EndBattlePopup) opens; the server's outcome comes later (combatOutcomeReceive).
/// </summary>
public class BattleBoatsManager : MonoBehaviour
{
	public static BattleBoatsManager instance;

	// Every boat spawned for this battle (the spawner adds them), both teams.
	public List<ShipData> allInstantiateBoats = new List<ShipData>();

	// The tutorial battle: every boat counts as a lazer and none is hidden outside the play area.
	public bool isTutorial;
	// Set the first time the player's king falls below half health.
	[HideInInspector]
	public bool kingUnderMidLife;

	// Max health added to a (non-king) boat per boat level, in percent of its max health.
	public float HPMaxShipsBoost;
	// A king's boosts per level (StatsManager.initializeLevelBoost): regen, damage, critical chance
	// and max health are multiplied by these per level; mana regen grows by ManaRegenBoost a level.
	public float HPRegenBoost = 1f;
	public float ManaRegenBoost;
	public float DPSBoost = 1f;
	public float CritChanceBoost = 1f;
	public float HPMaxBoost = 1f;

	// The battle's rules, one per mode; gameMode is the one of this battle.
	public List<GameMode> allModes = new List<GameMode>();
	[HideInInspector]
	public GameMode gameMode;
	// The enemy's boats by wave: wave 0 fights from the start, each next one once the last is sunk.
	[HideInInspector]
	public List<ShipData>[] allEnemyWaves = new List<ShipData>[0];
	[HideInInspector]
	public int currentWave;
	// One record for each boat that came into the fight.
	[HideInInspector]
	public List<BoatStatistic> boatStatistics = new List<BoatStatistic>();
	// The campaign level fought (GameManager.levelAsked), and the friend's boat lent for it.
	[HideInInspector]
	public int levelNumber;
	[HideInInspector]
	public BoatGift boatGiftUsed;
	// The boat the player selected and the one under the pointer (the order link).
	[HideInInspector]
	public BoatUnit selected;
	[HideInInspector]
	public BoatUnit hovered;
	// Shown on the boats that attack a decoy.
	public GameObject targetEffect;
	// When the fight started (spells' timings count from it); set once the outcome is known.
	[HideInInspector]
	public float timeStart;
	[HideInInspector]
	public bool battleStarted;
	[HideInInspector]
	public bool invokeGameOverDone;
	[HideInInspector]
	public bool gameIsWin;
	// The server's outcome of this battle is in Player.currentCombat; the boat it promoted (a trading
	// pact), if any.
	[HideInInspector]
	public bool combatOutcomeReceive;
	[HideInInspector]
	public string boatPromoted = string.Empty;
	// A PvP battle: the players of the player's league (PlayerRankings of his leagueKey) and his
	// points before the fight.
	[HideInInspector]
	public List<PlayerRanking> currentRankings = new List<PlayerRanking>();
	[HideInInspector]
	public int oldCombatRanking;
	// How long the fight lasted, in seconds, once it is over.
	[HideInInspector]
	public float battleDuration;
	// Seconds between the end of the fight and the report.
	public float endPopupDelay = 2f;

	// Boats on a false retreat (BuffRetreat): back to their start point, left alone by the opponent.
	private List<ShipData> retreating = new List<ShipData>();
	// The player's boats sunk in this battle, by ship id.
	private List<string> lostShips = new List<string>();

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	/// <summary>
	/// The battle of GameManager's choice: the campaign level asked (loaded first if needed), the
	/// training level, or a fight against CombatCreatorManager's opponent; then the player's fleet.
	/// </summary>
	IEnumerator Start()
	{
		CombatCreatorManager creator = CombatCreatorManager.instance;
		levelNumber = GameManager.instance.levelAsked;
		bool intro = AssetBundleLoader.instance.loadedLevelName == "IntroBattle";

		CampainLevel level = null;
		if (intro) {
			level = creator.introLevel;
		} else if (GameManager.instance.campaignMode) {
			if (!creator.campainLevels.Exists(l => l.levelNum == levelNumber)) {
				List<CampainLevel> before = creator.campainLevels;
				creator.init();
				while (creator.campainLevels == before)
					yield return null;
			}
			level = creator.campainLevels.Find(l => l.levelNum == levelNumber);
			if (level == null) {
				Debug.LogError("No campaign level " + levelNumber);
				yield break;
			}
		}

		if (level == null && !intro && Player.instance.currentLeague != null) {
			oldCombatRanking = Player.instance.actualRankingCombat;
			ServerManager.instance.loadLeagueRankings(Player.instance.currentLeague.leagueKey, rankings => currentRankings = rankings);
		}

		GameMode.MODE mode = level != null ? level.mode : GameMode.MODE.ATTACK;
		gameMode = allModes.Find(m => m.mode == mode);
		if (gameMode == null) {
			gameMode = gameObject.AddComponent<GameMode>();
			gameMode.mode = mode;
		}

		// The sides' research levels: the campaign level's or the rival's for the enemy (none in the
		// intro), and a PREBUILD level's own for the player's side (else his own researches).
		bool campaign = level != null && !intro;
		ResearchesEffectManager.instance.enemyResearches = campaign ? levelResearches(creator.getResearchLevelForCurrentLevel())
			: level == null && creator.bot != null ? ServerManager.instance.opponentResearches : new List<Research>();
		int playerResearchLevel = campaign ? creator.getPlayerResearchForCurrentLevel() : -1;
		ResearchesEffectManager.instance.playerResearches = playerResearchLevel >= 0 ? levelResearches(playerResearchLevel) : null;

		if (level != null) {
			creator.instantiateCampaignEnemyBoats(levelNumber, bossOf(level));
		} else if (creator.bot != null && creator.bot.boats != null) {
			creator.instantiateEnnemyBoats(new List<Ship>(creator.bot.boats.ships));
		}
		creator.InstanciateAllyBoat(intro);
		// A side that learned whalebars has an overpowered king: his shot after spellCount of his
		// side's casts hits harder (AttackSpell.applyCallPassiveEffect).
		foreach (TeamLayerManager.Hostility side in new[] { TeamLayerManager.Hostility.Friendly, TeamLayerManager.Hostility.Enemy }) {
			Research whalebars = ResearchesEffectManager.instance.getResearch(ResearchesEffectManager.Researches.whalebars, side, true);
			foreach (ShipData king in findBoats(side, false).Where(b => b.ship.type == Ship.ShipType.hero)) {
				CombatComponent combat = king.GetComponent<BoatUnit>().combatComponent;
				combat.overpowered = whalebars != null;
				combat.spellCount = whalebars != null ? (int)ResearchesEffectManager.instance.getVariable("whalebars", "spellCount", whalebars.researchLevel) : 0;
			}
		}

		List<ShipData> enemies = findBoats(TeamLayerManager.Hostility.Enemy, false).ToList();
		if (allEnemyWaves.Length == 0)
			allEnemyWaves = new List<ShipData>[] { enemies };
		// Boats of later waves wait out of sight, still (CombatCreatorManager hid them).
		foreach (ShipData boat in enemies.Where(b => !allEnemyWaves[0].Contains(b)))
			boat.GetComponent<BoatUnit>().agentManager.enabled = false;

		// The boats' Start.
		yield return null;

		if (SpellManager.instance != null)
			SpellManager.instance.initSpells(level);
		if (PassiveSpellManager.instance != null)
			PassiveSpellManager.instance.initPassives();

		List<ShipData> fighting = findBoats(TeamLayerManager.Hostility.Friendly, false).Concat(allEnemyWaves[0]).ToList();
		yield return StartCoroutine(enterBattle(fighting));

		foreach (ShipData boat in allEnemyWaves[0]) {
			CombatComponent combat = boat.GetComponent<BoatUnit>().combatComponent;
			IASpellOpponent ai = combat != null ? combat.GetComponent<IASpellOpponent>() : null;
			if (ai != null && ai.enabled && combat.type == Ship.ShipType.hero)
				ai.StartCompute();
		}

		timeStart = Time.time;
		battleStarted = true;
		Events.instance.FireBattleStartEvent();
	}

	/// <summary>
	/// The researches at a campaign research level: from the scene's CampainResearchGenerator table
	/// when it has that level, else each of the player's researches at that level.
	/// </summary>
	private static List<Research> levelResearches(int researchLevel)
	{
		CampainResearchGenerator generator = FindObjectOfType<CampainResearchGenerator>();
		List<Research> researches = generator != null ? generator.getResearchForLevel(researchLevel) : null;
		return researches ?? Player.instance.researches.Where(r => r.type == Research.researchType.research.ToString())
			.Select(r => new Research(r.id, researchLevel, r.type, 0)).ToList();
	}

	/// <summary>
	/// The captain of a boss level: its hero's id is "boss" and the captain's number.
	/// </summary>
	private static CampaignLevelBuilder.CaptainType bossOf(CampainLevel level)
	{
		CampaignShip boss = level.shipOnTerrain.Find(s => s.ship.type == Ship.ShipType.hero && s.ship.id != null && s.ship.id.StartsWith("boss"));
		int captain;
		if (boss != null && int.TryParse(boss.ship.id.Substring(4), out captain))
			return (CampaignLevelBuilder.CaptainType)captain;
		return CampaignLevelBuilder.CaptainType.NONE;
	}

	/// <summary>
	/// Boats come into the fight: their weapon is mounted, then their stats and level boosts are
	/// set and their record is kept.
	/// </summary>
	private IEnumerator enterBattle(List<ShipData> boats)
	{
		foreach (ShipData boat in boats)
			boat.GetComponent<BoatUnit>().weaponSlot.enabled = true;
		// WeaponSlot.Start mounts the weapon.
		yield return null;

		foreach (ShipData boat in boats) {
			BoatUnit unit = boat.GetComponent<BoatUnit>();
			CombatComponent combat = unit.combatComponent;
			if (combat == null)
				continue;
			StatsManager stats = combat.GetComponent<StatsManager>();
			if (stats != null) {
				stats.initializeBonus();
				stats.initializeLevelBoost(100f, combat.type == Ship.ShipType.hero);
			}

			BoatStatistic record = new BoatStatistic();
			record.reference = boat.gameObject;
			record.shipType = boat.ship.type;
			record.team = boat.GetComponent<TeamLayerManager>().team;
			record.maxHealth = combat.maxHealth;
			record.endHealth = combat.health;
			record.DPS = unit.getWeapon() != null ? unit.getWeapon().dps : 0f;
			record.level = boat.ship.level;
			record.xp = boat.ship.xp;
			record.startxp = boat.ship.xp;
			record.isDead = combat.health <= 0;
			boatStatistics.Add(record);
		}
		refreshEnemiesList(TeamLayerManager.Hostility.Friendly);
		refreshEnemiesList(TeamLayerManager.Hostility.Enemy);
	}

	/// <summary>
	/// The next enemy wave comes into sight and into the fight; false when no wave is left.
	/// </summary>
	public bool revealNextWave()
	{
		while (++currentWave < allEnemyWaves.Length) {
			List<ShipData> wave = allEnemyWaves[currentWave].Where(b => b != null).ToList();
			if (wave.Count == 0)
				continue;
			foreach (ShipData boat in wave) {
				BoatUnit unit = boat.GetComponent<BoatUnit>();
				unit.model.transform.localPosition = Vector3.zero;
				unit.combatComponent.GetComponent<Collider>().enabled = true;
				unit.agentManager.enabled = true;
				HUDMaster46 hud = boat.GetComponent<HUDMaster46>();
				if (hud != null && hud.hudSlave != null)
					hud.hudSlave.gameObject.SetActive(true);
				ShadowDisplaySlave shadow = boat.GetComponentInChildren<ShadowDisplaySlave>();
				if (shadow != null) {
					shadow.enabled = true;
					if (shadow.getShadowInst() != null)
						shadow.getShadowInst().SetActive(true);
				}
				WaveDisplaySlave trail = boat.GetComponentInChildren<WaveDisplaySlave>();
				if (trail != null) {
					trail.enabled = true;
					if (trail.getWaveInst() != null)
						trail.getWaveInst().SetActive(true);
				}
			}
			StartCoroutine(enterBattle(wave));
			return true;
		}
		return false;
	}

	/// <summary>
	/// A boat sank (SinkableComponent): its record says so, the opponents forget it, and the mode
	/// checks whether the battle is over.
	/// </summary>
	public void notifyDeadBoat(ShipData boat)
	{
		BoatStatistic record = boatStatistics.Find(r => r.reference == boat.gameObject);
		if (record != null) {
			record.isDead = true;
			record.endHealth = 0f;
		}
		boat.ship.alive = false;
		TeamLayerManager.Hostility team = boat.GetComponent<TeamLayerManager>().team;
		if (team == TeamLayerManager.Hostility.Friendly)
			lostShips.Add(boat.ship.id);
		refreshEnemiesList(TeamLayerManager.getOpponentToThisTeam(team));
		if (gameMode != null)
			gameMode.checkGameOver();
	}

	/// <summary>
	/// The battle is over: the outcome and each boat's health are kept, and every weapon stops.
	/// </summary>
	public void gameOver(bool win)
	{
		if (invokeGameOverDone)
			return;
		invokeGameOverDone = true;
		gameIsWin = win;
		battleDuration = Time.time - timeStart;
		float healthLeft = 0f, maxHealth = 0f;
		foreach (BoatStatistic record in boatStatistics) {
			BoatUnit unit = record.reference != null ? record.reference.GetComponent<BoatUnit>() : null;
			if (unit != null && unit.combatComponent != null && !record.isDead)
				record.endHealth = unit.combatComponent.health;
			if (unit != null && unit.getWeapon() != null)
				unit.getWeapon().enabled = false;
			if (record.team == TeamLayerManager.Hostility.Friendly) {
				healthLeft += record.endHealth;
				maxHealth += record.maxHealth;
			}
		}
		// The server rates the fight and gives its loot from what the player's fleet kept; a PvP
		// fight tells it the rival, the combat avenged and the kind of fight.
		CombatCreatorManager creator = CombatCreatorManager.instance;
		Opponent rival = GameManager.instance.campaignMode ? null : creator.bot;
		ServerManager.instance.sendEndCombat(win, battleDuration, maxHealth > 0f ? healthLeft / maxHealth : 0f, string.Join(",", lostShips.ToArray()),
			GameManager.instance.campaignMode ? levelNumber : 0, rival != null && rival.user != null ? rival.user.userId : "",
			rival != null && creator.isARevenge ? rival.fromCombatId : "", rival != null && creator.isDuel, rival != null && GameManager.instance.isAllianceRevenge);
		GameManager.instance.isAllianceRevenge = false;
		StartCoroutine(showEndBattle());
		TestCombatLogger.instance.logAction(null, null, null, win ? 1f : 0f, win ? "battle won" : "battle lost");
	}

	private IEnumerator showEndBattle()
	{
		yield return new WaitForSeconds(endPopupDelay);
		GUIManager.instance.displayUIElement("EndBattlePopup");
	}

	/// <summary>
	/// Drops the player's selection and order link.
	/// </summary>
	public void freeLink()
	{
		selected = null;
		hovered = null;
	}

	/// <summary>
	/// A false retreat (BuffRetreat): the boat sails back to where it started, picks no target, and
	/// the opponent leaves it alone until it ends.
	/// </summary>
	public void setFalseRetreatOnShip(ShipData boat, bool retreat)
	{
		AgentManager agent = boat.GetComponent<BoatUnit>().agentManager;
		AgentManagerIA ia = agent as AgentManagerIA;
		if (retreat) {
			if (!retreating.Contains(boat))
				retreating.Add(boat);
			if (ia != null)
				ia.disableAutoOrder = true;
			agent.orderPosition(agent.getStartPoint());
		} else {
			retreating.Remove(boat);
			if (ia != null)
				ia.disableAutoOrder = false;
		}
		refreshEnemiesList(TeamLayerManager.getOpponentToThisTeam(boat.GetComponent<TeamLayerManager>().team));
	}

	/// <summary>
	/// Gives every boat of team the opponents it may attack now: the boats of the other team that
	/// are alive and inside the play area. Called when a boat leaves the battle (hidden, sunk).
	/// </summary>
	public void refreshEnemiesList(TeamLayerManager.Hostility team)
	{
		List<CombatComponent> enemies = getOpponents(team);

		foreach (ShipData boat in boatsOf(team)) {
			AgentManager agent = boat.GetComponent<BoatUnit>().agentManager;
			if (agent != null)
				agent.enemies = new List<CombatComponent>(enemies);
		}
	}

	/// <summary>
	/// The boats of team's opponent that may be attacked now: alive, inside the play area, in the
	/// fight (a hidden wave is not) and not on a false retreat; with the opponent's decoys afloat
	/// (BuffInvisibility's clones, which are not spawned boats).
	/// </summary>
	public List<CombatComponent> getOpponents(TeamLayerManager.Hostility team)
	{
		TeamLayerManager.Hostility opponent = TeamLayerManager.getOpponentToThisTeam(team);
		return boatsOf(opponent)
			.Where(s => !retreating.Contains(s))
			.Select(s => s.GetComponent<BoatUnit>().combatComponent)
			.Concat(FindObjectsOfType<CombatComponent>().Where(c => c.isLeurre && c.team == opponent))
			.Where(c => c != null && c.health > 0 && !c.notInBoundaries && c.GetComponent<Collider>().enabled)
			.Distinct()
			.ToList();
	}

	/// <summary>
	/// The boats of a team; with onlyAlive, those still afloat.
	/// </summary>
	public IEnumerable<ShipData> findBoats(TeamLayerManager.Hostility team, bool onlyAlive)
	{
		return boatsOf(team).Where(s => !onlyAlive || (s.GetComponent<BoatUnit>().combatComponent != null && s.GetComponent<BoatUnit>().combatComponent.health > 0)).ToList();
	}

	private IEnumerable<ShipData> boatsOf(TeamLayerManager.Hostility team)
	{
		// Destroyed boats compare equal to null and are left out.
		return allInstantiateBoats.Where(s => s != null && s.GetComponent<TeamLayerManager>().team == team);
	}
}
