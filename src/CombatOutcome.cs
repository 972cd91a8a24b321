using System;
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// How a fight ended, the "outcome" entry of a Combats document (absent while the fight was not
/// played out): the attacker's boats used and lost, the length in seconds, the win, the rating and
/// the xp won; the resources the attacker won (or lost: "resourcesDelta", {id, quantity} each), the
/// roulette's three rewards ("bonusIds", ItemRoulette names; None first when there is no roulette)
/// with which of them are doubled ("doubleBonus"), the roulette reward the attacker claimed
/// ("lotteryItemId") and the league points he won.
/// </summary>
public class CombatOutcome
{
	public List<Ship> shipsUsed;
	public List<Ship> shipsLost;
	public float duration;
	public bool win;
	public float rating;
	public int xpWon;
	public List<Resource> resourcesDelta = new List<Resource>();
	public EndBattleRoulette.ItemRoulette lotteryItemId;
	public EndBattleRoulette.ItemRoulette[] bonusIds = new EndBattleRoulette.ItemRoulette[3];
	public bool[] doubleBonus = new bool[3];
	public float leaguePointsWon;

	public CombatOutcome(DatabaseObject dbo)
	{
		shipsUsed = CampainResults.Ships(dbo.GetArray("shipsUsed"));
		shipsLost = CampainResults.Ships(dbo.GetArray("shipsLost"));
		duration = dbo.GetFloat("duration", 0f);
		win = dbo.GetBool("win", false);
		rating = dbo.GetFloat("rating", 0f);
		xpWon = dbo.GetInt("xpWon", 0);
		DatabaseArray delta = dbo.GetArray("resourcesDelta");
		for (int i = 0; delta != null && i < delta.Count; i++) {
			resourcesDelta.Add(new Resource(delta.GetObject(i).GetString("id"), delta.GetObject(i).GetFloat("quantity", 0f)));
		}
		lotteryItemId = item(dbo.GetString("lotteryItemId", string.Empty));
		DatabaseArray bonus = dbo.GetArray("bonusIds");
		DatabaseArray doubled = dbo.GetArray("doubleBonus");
		for (int i = 0; i < 3; i++) {
			bonusIds[i] = bonus != null && i < bonus.Count ? item(bonus.GetString(i)) : EndBattleRoulette.ItemRoulette.None;
			doubleBonus[i] = doubled != null && i < doubled.Count && doubled.GetBool(i);
		}
		leaguePointsWon = dbo.GetFloat("leaguePointsWon", 0f);
	}

	// An unknown or empty name is no reward.
	static EndBattleRoulette.ItemRoulette item(string name)
	{
		EndBattleRoulette.ItemRoulette value;
		return Enum.TryParse(name, out value) ? value : EndBattleRoulette.ItemRoulette.None;
	}
}
