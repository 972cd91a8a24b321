using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The reward roulette at the end of a battle: reels (CallTurnEnd) that scroll. Each reel stops at
/// the end of its turnsBeforeStop-th turn (the reel of index i turns i more times, so they stop one
/// after the other). The reel of ID i reveals the reward of slot i - 1: the server drew the three
/// rewards with the outcome (EndBattlePopup copies them into rouletteReward and isDoubled, and claims
/// the roulette once: rouletteReady). Once the report's counts are done the popup shows each revealed
/// reward and has it applied (displayReward).
/// </summary>
public class EndBattleRoulette : MonoBehaviour
{
	// AllDouble and AllQuintuple multiply the loot and mana, DoubleGold/QuintupleGold/Gold1000 (+10%)
	// the gold, the Mana ones the mana; DoubleXP doubles the XP won, GradeBoat gives a boat a level,
	// RezBoat revives a sunk boat, RezAllBoats every sunk boat but the hero.
	public enum ItemRoulette { None, AllDouble, AllQuintuple, DoubleGold, QuintupleGold, Gold1000, DoubleMana, QuintupleMana, Mana1000, DoubleXP, GradeBoat, RezBoat, RezAllBoats }

	public int turnsBeforeStop = 3;
	public EndBattlePopup popup;

	// The three slots' rewards; a doubled slot gives its reward twice over.
	public ItemRoulette[] rouletteReward = new ItemRoulette[3];
	public bool[] isDoubled = new bool[3];
	// The roulette is claimed from the server, and the number of reels stopped on their reward.
	public bool rouletteReady;
	public int rouletteAsked;

	// The roulette's sounds, by name.
	public List<GameObject> sounds = new List<GameObject>();

	private Dictionary<CallTurnEnd, int> turns = new Dictionary<CallTurnEnd, int>();
	// The boat each slot's reward applies to (GradeBoat, RezBoat), as the server's answer names them.
	private string[] rewardShips = new string[3];
	private GameObject lastSound;

	void Awake()
	{
		Events.instance.RouletteReceiveEvent += onRouletteReceive;
	}

	void OnDestroy()
	{
		if (Events.instance != null) {
			Events.instance.RouletteReceiveEvent -= onRouletteReceive;
		}
	}

	/// <summary>
	/// The server's answer to the claim: content holds a ship id a slot ("s1,,s2").
	/// </summary>
	void onRouletteReceive(string content, int idRoulette)
	{
		string[] ships = content.Split(',');
		for (int i = 0; i < rewardShips.Length; i++) {
			rewardShips[i] = i < ships.Length ? ships[i] : string.Empty;
		}
	}

	/// <summary>
	/// A reel finished a turn. Before its last turn it is marked lastTurn; at the end of it, it stops
	/// where it started.
	/// </summary>
	public void turnFinished(CallTurnEnd reel)
	{
		if (reel.lastTurn) {
			reel.started = false;
			reel.stopped = true;
			reel.reset();
			rouletteAsked++;
			return;
		}
		int done;
		turns.TryGetValue(reel, out done);
		turns[reel] = ++done;
		if (done >= turnsBeforeStop + reel.ID - 1)
			reel.lastTurn = true;
	}

	/// <summary>
	/// Every reel of the roulette has stopped.
	/// </summary>
	public bool isFinished()
	{
		return turns.Count > 0 && turns.Keys.All(r => r.stopped);
	}

	/// <summary>
	/// Applies the reward of the slot to the report: the counts start again with the bonus.
	/// </summary>
	public void displayReward(int index)
	{
		int times = isDoubled[index] ? 2 : 1;
		List<Resource> loot = Player.instance.currentCombat.outcome.resourcesDelta;
		int gold = quantity(loot, "gold");
		int mana = quantity(loot, "mana");
		switch (rouletteReward[index]) {
		case ItemRoulette.AllDouble:
			popup.relaunchGoldAndMana(gold * (2 * times - 1), mana * (2 * times - 1));
			break;
		case ItemRoulette.AllQuintuple:
			popup.relaunchGoldAndMana(gold * (5 * times - 1), mana * (5 * times - 1));
			break;
		case ItemRoulette.DoubleGold:
			popup.relaunchGold(gold * (2 * times - 1));
			break;
		case ItemRoulette.QuintupleGold:
			popup.relaunchGold(gold * (5 * times - 1));
			break;
		case ItemRoulette.Gold1000:
			popup.relaunchGold((int)(gold * 0.1f * times));
			break;
		case ItemRoulette.DoubleMana:
			popup.relaunchMana(mana * (2 * times - 1));
			break;
		case ItemRoulette.QuintupleMana:
			popup.relaunchMana(mana * (5 * times - 1));
			break;
		case ItemRoulette.Mana1000:
			popup.relaunchMana((int)(mana * 0.1f * times));
			break;
		case ItemRoulette.DoubleXP:
			popup.doubleXP(isDoubled[index]);
			break;
		case ItemRoulette.GradeBoat:
			popup.gradeABoat(rewardShips[index], isDoubled[index]);
			break;
		case ItemRoulette.RezBoat:
			popup.rezByRoulette(rewardShips[index]);
			break;
		case ItemRoulette.RezAllBoats:
			popup.rezAllBoats();
			break;
		}
	}

	static int quantity(List<Resource> loot, string id)
	{
		Resource res = loot.Find(r => r.id == id);
		return res != null ? (int)res.quantity : 0;
	}

	/// <summary>
	/// Plays the sound of that name; with stopPrevious, the one played before stops.
	/// </summary>
	public void playSound(string soundName, bool stopPrevious)
	{
		if (stopPrevious && lastSound != null) {
			Destroy(lastSound);
		}
		GameObject sound = sounds.Find(s => s != null && s.name == soundName);
		if (sound != null) {
			lastSound = Instantiate(sound);
		}
	}
}
