/*
 * Shows the battle report: the result and fight facts, stars, a row per owned friendly boat with
 * its XP, counted-up gold and mana, PvP league points and the bonus roulette. Start snapshots the
 * diamond count and the friendly boats' statistics, then starts the coroutine. The coroutine fills
 * the facts, then waits until Update has copied the server outcome and raised outcomeUpdated, and
 * then sets lootReady and xpReady. Update plays the loot and XP counts over timeDisplayLoot and
 * timeDisplayXP seconds, and shows the roulette rewards after both counts end. The public
 * relaunch, doubling, level and revive methods change the targets and restart these counts by
 * resetting timeLoot or timeXP.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using System;

public class EndBattlePopup : MonoBehaviour
{
	
	List<BoatStatistic> flagAnim = new List<BoatStatistic> ();
	/// <summary>
	/// Gold and mana totals to count up to; -1 until Update reads them from the outcome, then
	/// raised by the relaunch methods.
	/// </summary>
	int goldWin = -1;
	int manaWin = -1;
	
	public Text labelVictory;
	public GameObject victoryMusic;
	public GameObject defeatMusic;
	public GameObject victoryPanel;
	public GameObject infosPanel;
	public GameObject lootPanel;
	public GameObject kingPanel;
	public GameObject boatxpPanel;
	public GameObject bonusPanel;
	public GameObject socialPanel;
	public GameObject roulettePanel;
	public GameObject backPanel;
	public GameObject continuePanel;

	public Text opponentName;
	public Text timeBattle;
	
	public Text opKingBattle;
	public GameObject leagueRank;
	public Image cupImage;
	public Text leagueRankText;
	public Text leaguePointText;
	public Text goldText;
	public Text manaText;
	
	public GameObject successSound;
	
	public GameObject animationLevelUp;
	public GameObject animationRankUp;
	
	public GameObject[] rouletteRewardDisplay;
	public Image[] rouletteRewardImage;
	
	public List<GameObject> stars;
	public EndBattleBoatObject heroBoatObject;
	public Transform armyRoot;
	public GameObject armyModelObject;
	public GameObject emptyObject;
	bool alreadyUpped;
	public GameObject videoButton;
	public GameObject shareButton;

	public EndBattleRoulette roulette;
	
	
	List<BoatStatistic> stats;
	List<EndBattleBoatObject> boatObjects;
	
	public float timeDisplayLoot;
	public float timeDisplayXP;
	
	bool lootReady;
	float timeLoot;
	bool xpReady;
	bool xpTutoReady;
	float timeXP;
	
	bool outcomeUpdated;
	bool tradingPackUpdated;
	public bool rouletteUpdated;


	public bool firstVictory;
	
	/// <summary>
	/// Counts start from these; they stay 0 until resetRelaunch copies the first totals into them.
	/// </summary>
	int startGold;
	int startMana;
	/// <summary>
	/// Diamond count shown by showDiamondQuantity, which adjusts it by each price.
	/// </summary>
	public int startDiamond;
	
	bool helpRouletteInvoked;
	bool helpPVPInvoked;
	
	/// <summary>
	/// Raised by the coroutine once the roulette has finished; Update shows the rewards once and
	/// then sets rewardRouletteDisplayed.
	/// </summary>
	bool rewardRouletteToDisplay;
	bool rewardRouletteDisplayed;

	public GameObject rezSound;

	public CanvasGroup diamondRessources;
	public CanvasGroup buoyRessources;
	public Text diamondText;
	public Text buoyText;
	public float timeAlphaRessources;

	public ParticleSystem goldParticle;
	public ParticleSystem manaParticle;
	public ParticleSystem xpParticle;
	
	public GameObject[] particleDiamond;
	
	bool soundPlayed;

	void Start ()
	{
		startDiamond = (int)Player.instance.getResourceById ("diamond").quantity;
		stats = BoatStatistic.getEveryboats (TeamLayerManager.Hostility.Friendly);

        lootReady = false;
		outcomeUpdated = false;
		tradingPackUpdated = false;
		xpReady = false;
		xpTutoReady = false;
		
		timeLoot = 0;
		timeXP = 0;
		
		goldText.text = "0";
		manaText.text = "0";
		
		// True while no "Roulette" pin key is stored; it gates Papy's one-time roulette help.
		firstVictory = !Player.instance.properties.playerPrefsHasPinsKey ("Roulette");
		boatObjects = new List<EndBattleBoatObject> ();
		
		// Must come after stats and boatObjects are set, because the coroutine runs up to its
		// first yield during this call.
		StartCoroutine ("popupEndBattle_Coroutine");
		SocialManager.instance.currentShareType = SocialManager.ShareMessageTypes.battleWon;
		victoryPanel.SetActive(true);
	}

	/// <summary>
	/// The report, in turn: the result and the fight's facts; once the server's outcome is in, the
	/// stars, the boat rows (the hero's, then one a boat of the army) and the loot and XP counts, the
	/// league points of a PvP fight, the roulette's offer and the buttons; the roulette's rewards
	/// once its reels have stopped.
	/// </summary>
	IEnumerator popupEndBattle_Coroutine ()
	{
		bool win = BattleBoatsManager.instance.gameIsWin;
		bool campaign = GameManager.instance.campaignMode;
		// A random campaign is neither campaign nor PvP, so only fights outside both count for
		// league points.
		bool pvp = !campaign && !CombatCreatorManager.instance.isRandomCampaign;

		labelVictory.text = GameLocalization.instance.Get (win ? "Popup_EndBattle_Victory" : "Popup_EndBattle_Defeat");
		Instantiate (win ? victoryMusic : defeatMusic);
		infosPanel.SetActive (true);
		if (campaign) {
			opponentName.text = GameLocalization.instance.Get ("level") + " " + GameManager.instance.levelAsked;
		} else if (!pvp) {
			opponentName.text = CombatCreatorManager.instance.randomHeroName;
		} else {
			opponentName.text = CombatCreatorManager.instance.bot.user.userDisplayName;
		}
		timeBattle.text = TimeFormatter.formatTime (BattleBoatsManager.instance.battleDuration);
		BoatStatistic enemyKing = BoatStatistic.getHero (TeamLayerManager.Hostility.Enemy);
		opKingBattle.text = enemyKing != null ? enemyKing.level.ToString () : "-";

		// The player's place among his league's players before the fight (-1: unranked).
		int oldPoints = BattleBoatsManager.instance.oldCombatRanking;
		// Rank is one plus the number of players with strictly more points, so ties share a place:
		// scores 500, 400, 300 with oldPoints 400 give rank 2.
		int oldRank = BattleBoatsManager.instance.currentRankings.FindAll (c => c.totalScore > oldPoints).Count + 1;
		if (oldPoints < 0) {
			oldRank = -1;
		}
		leagueRank.SetActive (pvp);
		if (pvp) {
			cupImage.sprite = GUIContentManager.instance.getCupSprites (Player.instance.currentLeague.leagueID);
			leagueRankText.text = oldRank == -1 ? "-" : oldRank.ToString ("0") + ".";
			// Max clamps the unranked -1 to 0 points.
			leaguePointText.text = PriceShortener.smallShortenPrice (Mathf.Max (0, oldPoints), false) + " " + GameLocalization.instance.Get ("pts");
		}

		// Polled once a frame; Update raises outcomeUpdated on the frame the server outcome
		// arrives.
		while (!outcomeUpdated) {
			yield return 0;
		}
		CombatOutcome outcome = Player.instance.currentCombat.outcome;

		// A rating of 0.7 lights the first two stars; only a full rating of 1 lights the third.
		float[] starRatings = { 0.33f, 0.66f, 1f };
		for (int i = 0; i < stars.Count && i < starRatings.Length; i++) {
			stars [i].SetActive (outcome.rating >= starRatings [i]);
		}
		if (win && outcome.rating >= 1f) {
			Instantiate (successSound);
		}

		// A boat the player does not own (an ally, a friend's lent boat) has no row.
		foreach (BoatStatistic stat in stats) {
			// Matched by the id on the boat's ShipData; the player's own Ship is what calcXP
			// compares against.
			Ship ship = Player.instance.ships.Find (s => s.id == stat.reference.GetComponent<ShipData> ().ship.id);
			if (ship == null) {
				continue;
			}
			// The hero uses the row already in the popup; every other boat gets a clone of
			// armyModelObject under armyRoot, with SetParent(false) keeping the clone's local
			// layout.
			EndBattleBoatObject row = heroBoatObject;
			if (stat.shipType != Ship.ShipType.hero) {
				row = (Instantiate (armyModelObject) as GameObject).GetComponent<EndBattleBoatObject> ();
				row.transform.SetParent (armyRoot, false);
				row.gameObject.SetActive (true);
			}
			row.init (stat, calcXP (ship, stat));
			boatObjects.Add (row);
		}
		// The empty placeholder shows only when no army row was built.
		emptyObject.SetActive (!boatObjects.Exists (b => b.boatStatistics.shipType != Ship.ShipType.hero));

		lootPanel.SetActive (true);
		lootReady = true;
		kingPanel.SetActive (true);
		boatxpPanel.SetActive (true);
		xpReady = true;
		// In the tutorial, Papy explains the XP before it counts.
		if (TutorialManager.instance.isInTutorial ()) {
			// Waiting on the nested coroutine holds back launchXPReady, and with it the XP count
			// in Update, until the dialog closes.
			yield return StartCoroutine (TutorialManager.instance.showIntroDialog (TutorialManager.NPCDisplay.OLD_DOIGT, "Tuto_EndBattle_XP", true));
		}
		launchXPReady ();

		if (pvp) {
			StartCoroutine (animRankLeague (oldRank, oldPoints));
		}

		// The roulette is offered unless the player already opened it.
		bonusPanel.SetActive (rouletteUpdated && !roulettePanel.activeSelf);
		if (rouletteUpdated && firstVictory && !helpRouletteInvoked) {
			helpRouletteInvoked = true;
			TipPopupReceiver.instance.helpPapyIfFirstTime (TutorialManager.NPCDisplay.OLD_DOIGT, "Roulette", 1);
		}
		socialPanel.SetActive (win);
		shareButton.SetActive (win);
		videoButton.SetActive (EveryplayManager.instance.everyplayEnabled && EveryplayManager.instance.isReadyForRecording);
		backPanel.SetActive (true);
		continuePanel.SetActive (pvp);

		// Rewards wait for the reels; Update also waits for both counts to pass 1 before showing
		// them.
		while (!roulette.isFinished ()) {
			yield return 0;
		}
		rewardRouletteToDisplay = true;
	}
	
	/// <summary>
	/// Total XP the ship gained, summed across every level crossed. shipXpSteps[i] is the XP needed
	/// to leave level i. From level 2 with 30 XP to level 4 with 10 XP, with steps 100 and 150, it
	/// gives (100-30) + 150 + 10 = 230. If the level is unchanged, it is just the difference in XP.
	/// If the ship's level is below the recorded one, the loop never runs and the result is 0.
	/// </summary>
	int calcXP (Ship ship, BoatStatistic stat)
	{
		int xp = 0;
		
		// level up
		if (stat.level != ship.level) {
			for (int i = stat.level; i <= ship.level; i++) {
		
				// first level up
				if (i == stat.level) {
					xp += Player.instance.shipXpSteps [stat.level] - stat.xp;
				}

				// last level up
				else if (i == ship.level) {
					xp += ship.xp;
				}

				// normal levelup
				else {
					xp += Player.instance.shipXpSteps [i];
				}
			}
		}
		
		else {
			xp = ship.xp - stat.xp;
		}
		
		return xp;
	}
	
	void Update ()
	{
		// Runs once, on the first frame the outcome is received.
		if (BattleBoatsManager.instance.combatOutcomeReceive && !outcomeUpdated) {
			// An empty first bonus means no roulette; roulettes are also ignored in campaign and
			// random campaign fights. Three entries are read, so the outcome arrays must hold at
			// least three.
			if (Player.instance.currentCombat.outcome.bonusIds[0] != EndBattleRoulette.ItemRoulette.None && !GameManager.instance.campaignMode && !CombatCreatorManager.instance.isRandomCampaign)
			{
				for (int i = 0; i < 3; i++)
				{
					roulette.rouletteReward[i] = Player.instance.currentCombat.outcome.bonusIds[i];
					roulette.isDoubled[i] = Player.instance.currentCombat.outcome.doubleBonus[i];
				}
				
				rouletteUpdated = true;
				// If the roulette is already open, the claim is sent now; otherwise launchRoulette
				// sends it. rouletteReady keeps it to one claim.
				if (roulette.gameObject.activeInHierarchy && !roulette.rouletteReady)
				{
					ServerManager.instance.sendClaimRoulette(0);
					
					roulette.rouletteReady = true;
				}
			}
			List<Resource> resDelta = Player.instance.currentCombat.outcome.resourcesDelta;
			
			Resource goldRes = resDelta.FirstOrDefault (c => c.id == "gold");
			// A resource missing from the outcome counts as 0 won.
			goldWin = goldRes != null ? (int)goldRes.quantity : 0;
			
			Resource manaRes = resDelta.FirstOrDefault (c => c.id == "mana");
			manaWin = manaRes != null ? (int)manaRes.quantity : 0;
			
			outcomeUpdated = true;
		}
		
		// The trading pact is shown once, after the XP count is allowed to run, and only if the
		// server named a promoted boat.
		if (BattleBoatsManager.instance.combatOutcomeReceive && !tradingPackUpdated && xpReady && xpTutoReady && !String.IsNullOrEmpty (BattleBoatsManager.instance.boatPromoted)) {
			foreach (EndBattleBoatObject endBattle in boatObjects) {
				Ship currentshipObject = Player.instance.ships.Find(s => s.id == endBattle.boatStatistics.reference.GetComponent<ShipData>().ship.id);
                if (currentshipObject != null && currentshipObject.id == BattleBoatsManager.instance.boatPromoted) {
					endBattle.showTradingPact ();
				}
			}
			
			tradingPackUpdated = true;
		}
		
		// Loot counts while timeLoot is below 1; once it ends, the else branch stops the
		// particles.
		if (lootReady && BattleBoatsManager.instance.combatOutcomeReceive &&  timeLoot < 1f) {
			
			
			if (!goldParticle.isPlaying && !manaParticle.isPlaying)
			{
				if (BattleBoatsManager.instance.gameIsWin)
				{
					// Before any relaunch startGold is 0, so particles play for any gold won;
					// after one, only when the relaunch added some.
					if (goldWin != startGold)
					{
						goldParticle.Play();
					}
					
					if (manaWin != startMana)
					{
						manaParticle.Play();
					}
				}
			}
			
			if (!soundPlayed && BattleBoatsManager.instance.gameIsWin)
			{
				if (goldWin != 0 || manaWin != 0)
				{
					roulette.playSound("grosGold", false);
					soundPlayed = true;
				}
			}

			
			// Dividing by timeDisplayLoot makes the count take that many seconds. The format pads
			// to groups of three separated by spaces, and Trim drops the unused leading spaces:
			// 1234567 becomes "1 234 567".
			timeLoot += Time.deltaTime / timeDisplayLoot;
			goldText.text = Mathf.Lerp (startGold, goldWin, timeLoot).ToString ("### ### ### ### ##0").Trim (new char[]{' '});
			manaText.text = Mathf.Lerp (startMana, manaWin, timeLoot).ToString ("### ### ### ### ##0").Trim (new char[]{' '});
		} else if (goldParticle.isPlaying || manaParticle.isPlaying) {
			goldParticle.Stop();
			manaParticle.Stop();
		}
		
		// Each row lerps from startxp to startxp plus xpWon. xpDecount, the XP already used by
		// levels crossed on screen, is subtracted from that value. At most one level is crossed
		// per frame.
		if (xpReady && xpTutoReady && BattleBoatsManager.instance.combatOutcomeReceive && timeXP < 1f) {
			timeXP += Time.deltaTime / timeDisplayXP;
			bool won = false;

			foreach (EndBattleBoatObject ebo in boatObjects) {
				// Boats at or past the last step are skipped, which also keeps the step lookup in
				// range.
				if (ebo.xpSlider.gameObject.activeSelf && ebo.boatStatistics.level < Player.instance.shipXpSteps.Length) {
					float newXpStep = Player.instance.shipXpSteps [ebo.boatStatistics.level];
					float newXpValue = Mathf.Lerp (ebo.boatStatistics.startxp, ebo.boatStatistics.startxp + ebo.xpWon, timeXP) - ebo.xpDecount;
					// Only the first crossing plays the level-up effects. Later crossings just add
					// the step to xpDecount and raise the level. With startxp 80, 50 won and a
					// step of 100, the value reaches 130, the level rises and 30 carries into the
					// next level.
					if (newXpValue >= newXpStep) {
						if (ebo.xpDecount == 0) {
							ebo.showLevelUp ();
							if (ebo.boatStatistics.shipType == Ship.ShipType.hero) {
								animationLevelUp.SetActive (true);
								TipPopupReceiver.instance.notifyHeroLevelUp ();
							}
						}

						ebo.xpDecount += Player.instance.shipXpSteps [ebo.boatStatistics.level];
						ebo.increaseLevel (ebo.boatStatistics.shipType == Ship.ShipType.hero);
						ebo.updateLevelText ();
						ebo.updateDecoration ();
					}

					// Fill fraction within the current step, using the step read before any level
					// change this frame: 130 with a step of 100 fills 0.3.
					float newPerc = newXpValue % newXpStep / newXpStep;
					
					ebo.xpSlider.value = newPerc;

					if (!won) {
						won = ebo.xpWon > 0;
					}
				}
			}
			
			if (!xpParticle.isPlaying && BattleBoatsManager.instance.gameIsWin && won)
			{
				xpParticle.Play();
			}
		} else if (xpParticle.isPlaying) {
			xpParticle.Stop();
		}
		
		// Rewards wait for the roulette and for both counts to finish; rouletteAsked gives how
		// many reward slots to show.
		if (rewardRouletteToDisplay && !rewardRouletteDisplayed && timeLoot > 1f && timeXP > 1f)
		{
			for (int i = 0 ; i < roulette.rouletteAsked ; i++)
			{
				rouletteRewardDisplay[i].SetActive(true);
				rouletteRewardImage[i].sprite = GUIContentManager.instance.getRouletteSprite(roulette.rouletteReward[i].ToString());
				roulette.displayReward(i);
				
				rewardRouletteDisplayed = true;
			}
		}
		
		// After showDiamondQuantity or showBuoyQuantity, the counter stays fully visible for about
		// a second and then fades out over about a second.
		if (buoyRessources.alpha > 0 || diamondRessources.alpha > 0)
		{
			if (timeAlphaRessources < 1f)
			{
				timeAlphaRessources += Time.deltaTime;
			}
			else
			{
				if (buoyRessources.alpha > 0)
				{
					buoyRessources.alpha -= Time.deltaTime;
				}
				if (diamondRessources.alpha > 0)
				{
					diamondRessources.alpha -= Time.deltaTime;
				}
			}
		}
	}
	
	public void home ()
	{
		GUIManager.instance.hideUIElement ("EndBattlePopup", false, false);
		// A won campaign level 50 plays the cutscene whose name contains "Generique" instead of
		// returning to the game.
		if (BattleBoatsManager.instance.gameIsWin && GameManager.instance.campaignMode && GameManager.instance.levelAsked == 50) {
			GameObject cutscene = CutsceneContener.instance.cutscenes.Find(c => c.name.Contains("Generique"));
			Instantiate (cutscene);
		} else {
			GameManager.instance.goToGame ();
		}
	}

	/// <summary>
	/// PvP's continue button goes straight to choosing the next opponent, behind a loading screen.
	/// </summary>
	public void continueHome ()
	{
		GUIManager.instance.hideUIElement ("EndBattlePopup", false, false);
		GameManager.instance.showLoading = true;
		GameManager.instance.goToSelectOpponent ();
	}
	
	public void showVideo () {
		if (EveryplayManager.instance.everyplayEnabled)
			Everyplay.PlayLastRecording ();
	}

	public void share()
	{
		GameObject sharePopup = GUIManager.instance.displayUIElement("SharePopup", false, true);
		sharePopup.transform.localPosition = new Vector3(sharePopup.transform.localPosition.x, sharePopup.transform.localPosition.y, -200);
	}
	
	public void launchRoulette ()
	{
		roulettePanel.SetActive(true);
		bonusPanel.SetActive(false);
		// Opened after the outcome: the claim goes now, still once.
		if (rouletteUpdated && !roulette.rouletteReady)
		{
			ServerManager.instance.sendClaimRoulette(0);
			roulette.rouletteReady = true;
		}
	}
	
	/// <summary>
	/// Only the first call copies the current totals into the start values. Winning 100 gold, then
	/// relaunchGold(50), counts 100 to 150; a second relaunchGold(20) counts 100 to 170.
	/// </summary>
	public void resetRelaunch()
	{
		if (startRelaunchDone) return;
		
		startGold = goldWin;
		startMana = manaWin;
		startRelaunchDone = true;
	}
	bool startRelaunchDone;

	public void relaunchGold (int newValue)
	{
		resetRelaunch();
		goldWin += newValue;
		timeLoot = 0;
	}
	
	public void relaunchMana (int newValue)
	{
		resetRelaunch();
		manaWin += newValue;
		timeLoot = 0;
	}
	
	public void relaunchGoldAndMana(int newValueGold, int newValueMana)
	{
		resetRelaunch();
		goldWin += newValueGold;
		manaWin += newValueMana;
		timeLoot = 0;
	}
	
	/// <summary>
	/// If startxp still equals xp, it moves to xp plus xpWon so the replay starts where the first
	/// fill ended. xpWon then doubles, or quadruples when doubled: 40 becomes 80 or 160. Resetting
	/// timeXP replays the count.
	/// </summary>
	public void doubleXP (bool doubled = false)
	{
		foreach(EndBattleBoatObject boatObject in boatObjects){
			if(boatObject.boatStatistics.startxp == boatObject.boatStatistics.xp)
				boatObject.boatStatistics.startxp = boatObject.boatStatistics.xp + boatObject.xpWon;
			
			boatObject.xpWon += boatObject.xpWon;
			if (doubled) {
				boatObject.xpWon += boatObject.xpWon;
			}
		}
		
		timeXP = 0;
	}
	
	/// <summary>
	/// Grants one level, or two when doubled, without playing XP. Adding the current step to
	/// xpDecount lowers the value the XP count compares, and the slider restarts empty.
	/// </summary>
	public void gradeABoat (string id, bool doubled = false)
	{
		EndBattleBoatObject endB = boatObjects.Find(c => c.boatStatistics.reference.GetComponent<ShipData>().ship.id.Equals(id));
		if(endB != null)
		{
			endB.showLevelUp();
			if(endB.boatStatistics.shipType == Ship.ShipType.hero) {
				TipPopupReceiver.instance.notifyHeroLevelUp();
			}

			endB.xpDecount += Player.instance.shipXpSteps [endB.boatStatistics.level];
			
			endB.increaseLevel( false );
			if(doubled)
				endB.increaseLevel( false );
			
			endB.updateLevelText();
			endB.updateDecoration();
			
			endB.xpSlider.value = 0;
		}
	}
	
	/// <summary>
	/// Flags the boat's statistics and revives its row; the row lookup in rezABoat uses the same
	/// ship id.
	/// </summary>
	public void rezByRoulette (string id)
	{
		foreach(BoatStatistic boat in stats){
			if(boat.reference.GetComponent<ShipData>().ship.id == id)
			{
				boat.isRezByRoulette = true;
				rezABoat(id);
			}
		}
	}
	
	/// <summary>
	/// All dead buttons are refreshed even when no row matches the id.
	/// </summary>
	public void rezABoat (string id, bool withSound = false)
	{
		EndBattleBoatObject endB = boatObjects.Find(c => c.boatStatistics.reference.GetComponent<ShipData>().ship.id.Equals(id));
		if(endB != null)
		{
			endB.showRez();
			endB.boatStatistics.isDead = false;
		}
		
		refreshAllDeadButtons ();
		
		if(withSound)
			Instantiate(rezSound);
	}
	
	/// <summary>
	/// The hero is never revived here; only dead army boats are.
	/// </summary>
	public void rezAllBoats()
	{
		foreach(BoatStatistic boat in stats){
			if((boat.shipType != Ship.ShipType.hero) && boat.isDead == true)
			{
				boat.isRezByRoulette = true;
				rezABoat(boat.reference.GetComponent<ShipData>().ship.id);
			}
		}
	}
	
	
	public void launchXPReady ()
	{
		xpTutoReady = true;
	}
	
	public void refreshAllDeadButtons()
	{
		foreach (EndBattleBoatObject boatObject in boatObjects) {
			boatObject.refreshDeadButton ();
		}
	}
	
	/// <summary>
	/// Waits for the outcome and the loot count before it starts. The points text fades out, shows
	/// "+won" for a second, fades back to the old points and counts up to the new total over about
	/// a second.
	/// </summary>
	IEnumerator animRankLeague ( int oldRank, int oldPoints)
	{
		while (!outcomeUpdated || !lootReady) {
			yield return 0;
		}

		int pointWon = (int)Player.instance.currentCombat.outcome.leaguePointsWon;
		
		CanvasGroup textCG = leaguePointText.GetComponent<CanvasGroup> ();
		
		yield return StartCoroutine (animCG (textCG, false));
		
		leaguePointText.text = "+" + PriceShortener.smallShortenPrice (pointWon, false) + " " + GameLocalization.instance.Get ("pts");
		
		yield return StartCoroutine (animCG (textCG, true));
		
		yield return new WaitForSeconds (1f);
		
		yield return StartCoroutine (animCG (textCG, false));
		
		leaguePointText.text = PriceShortener.smallShortenPrice (oldPoints, false) + " " + GameLocalization.instance.Get ("pts");
		
		yield return StartCoroutine (animCG (textCG, true));
		
		float timeAnim = 0;
		while (timeAnim < 1) {
			leaguePointText.text = PriceShortener.smallShortenPrice (Mathf.Lerp (oldPoints, oldPoints + pointWon, timeAnim), false) + " " + GameLocalization.instance.Get ("pts");
			timeAnim += Time.deltaTime;
			yield return 0;
		}

		leaguePointText.text = PriceShortener.smallShortenPrice (oldPoints + pointWon, false) + " " + GameLocalization.instance.Get ("pts");
		
		
		int newRank = -1;
		// Rankings are sorted by score descending, so the first score not above the new total
		// gives the new place. Setting i to 1000 ends the loop. Scores 500, 400, 300 with 350 +
		// 100 points give rank 2.
		BattleBoatsManager.instance.currentRankings = BattleBoatsManager.instance.currentRankings.OrderByDescending (c => c.totalScore).ToList ();
		
		int i = 0;
		while (i < BattleBoatsManager.instance.currentRankings.Count) {
			
			if (BattleBoatsManager.instance.oldCombatRanking + pointWon >= BattleBoatsManager.instance.currentRankings [i].totalScore) {
				newRank = i + 1;
				i = 1000;
			}
			
			i++;
		}
		
		// Outside the eternal league, a player below every score is placed at the list's count.
		if (Player.instance.currentLeague.leagueID != Player.instance.leagueProperties.eternalLeagueID && newRank == -1) {
			newRank = BattleBoatsManager.instance.currentRankings.Count;
		}
		
		// Plays the rank-up effect when the new place number is smaller than the old one, or when
		// an unranked player gets a place.
		if (newRank < oldRank || (oldRank == -1 && newRank != -1)) {
			animationRankUp.SetActive (true);
			leagueRankText.transform.GetChild(0).gameObject.SetActive(true);
			leagueRankText.text = newRank.ToString ("0") + ".";
		}
	}
	
	/// <summary>
	/// Fades alpha in or out over half a second and ends exactly on 0 or 1, whatever the frame
	/// timing.
	/// </summary>
	IEnumerator animCG(CanvasGroup group, bool appear)
	{
		float timeAnim = 0;
		while(timeAnim < 0.5f)
		{
			timeAnim += Time.deltaTime;
			group.alpha = Mathf.Lerp(appear? 0 : 1, appear? 1 : 0, timeAnim / 0.5f);
			yield return 0;
		}
		
		group.alpha = appear? 1 : 0;
	}
	
	public void showDiamondQuantity (int price)
	{
		// The price is added to the shown count, so a negative price spends.
		startDiamond += price;
		
		// If that drops below zero, the count falls back to the player's stored diamonds minus the
		// price, floored at 0.
		if (startDiamond < 0)
		{
			startDiamond = (int)Player.instance.getResourceById("diamond").quantity - price;
			if (startDiamond < 0) startDiamond = 0;
		}
		
		// The diamond and buoy counters share one fade timer, so showing one hides the other and
		// restarts the fade.
		diamondRessources.gameObject.SetActive(true);
		diamondRessources.alpha = 1;
		diamondText.text = startDiamond.ToString ("### ### ##0").Trim (new char[]{' '});
		buoyRessources.gameObject.SetActive(false);
		timeAlphaRessources = 0;
	}
	
	public void showBuoyQuantity (int quantity)
	{		
		buoyRessources.gameObject.SetActive(true);
		buoyRessources.alpha = 1;
		buoyText.text = quantity.ToString ("### ### ##0").Trim (new char[]{' '});
		diamondRessources.gameObject.SetActive(false);
		timeAlphaRessources = 0;
	}
}
