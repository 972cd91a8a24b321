/*
 * Per-boat battle record kept in BattleBoatsManager.boatStatistics, with static LINQ lookups over
 * that shared list by team, ship type or ship id.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class BoatStatistic
{
	public GameObject reference;
	public Ship.ShipType shipType;
	public float maxHealth;
	public float endHealth;
	public float DPS;
	public bool isDead;
	public bool hasBeenResurected;
	public bool isRemovedFromFight;
	public int level;
	public int xp;
	public int startxp;
	public TeamLayerManager.Hostility team;
	public bool isRezByRoulette;
	/// <summary>
	/// Starts out dead with zero end health, neither resurrected nor removed from the fight.
	/// </summary>
	public BoatStatistic()
	{
		endHealth = 0;
		isDead = true;
		isRemovedFromFight = false;
		hasBeenResurected = false;
	}

	/// <summary>
	/// Returns the team's first hero entry, or null when there is none.
	/// </summary>
	public static BoatStatistic getHero(TeamLayerManager.Hostility team)
	{
		return BattleBoatsManager.instance.boatStatistics.Where(c => c.team == team && c.shipType == Ship.ShipType.hero).FirstOrDefault();
	}


	public static BoatStatistic getBoatByID(string id)
	{
		// Matches on the ship id in the ShipData component of each entry's reference object;
		// returns null when nothing matches.
		return BattleBoatsManager.instance.boatStatistics.Where(c => c.reference.GetComponent<ShipData>().ship.id == id).FirstOrDefault();
	}

	public static List<BoatStatistic> getEveryboats(TeamLayerManager.Hostility team)
	{
		return BattleBoatsManager.instance.boatStatistics.Where(c => c.team == team).ToList();
	}

	/// <summary>
	/// True when no entry of the team is both alive and still in the fight; a team with no entries
	/// counts as destroyed.
	/// </summary>
	public static bool isTeamDestroyed(TeamLayerManager.Hostility team)
	{
		return !BattleBoatsManager.instance.boatStatistics.Where(c => c.team == team).Any(d => (!d.isDead && !d.isRemovedFromFight));
	}
}
