using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The reward roulette at the end of a battle: reels (CallTurnEnd) that scroll. Each reel stops at
/// the end of its turnsBeforeStop-th turn (the reel of index i turns i more times, so they stop one
/// after the other).
/// </summary>
public class EndBattleRoulette : MonoBehaviour
{
	public int turnsBeforeStop = 3;

	private Dictionary<CallTurnEnd, int> turns = new Dictionary<CallTurnEnd, int>();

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
			return;
		}
		int done;
		turns.TryGetValue(reel, out done);
		turns[reel] = ++done;
		if (done >= turnsBeforeStop + reel.ID - 1)
			reel.lastTurn = true;
	}
}
