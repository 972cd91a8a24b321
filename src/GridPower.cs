using System;
using UnityEngine;
using PlayerIOClient;

/// <summary>
/// A special spot of the combat grid (an attack spot, a parking spot...), unlocked at a shipyard
/// level. Read from the island properties ("gridPowers" entries: id as the GridPowerId name,
/// availableLevel).
/// </summary>
public class GridPower
{
	public enum GridPowerId { none, attackSpot, defenseSpot, sniperSpot, runnerSpot, happySpot, lethalSpot, hammerSpot, championSpot, parkingSpot }

	public GridPowerId id;
	// Shipyard level from which the spot is available.
	public int availableLevel;

	public GridPower(DatabaseObject dbo)
	{
		id = (GridPowerId)Enum.Parse(typeof(GridPowerId), dbo.GetString("id"));
		availableLevel = dbo.GetInt("availableLevel", 0);
	}
}
