using System;
using UnityEngine;
using PlayerIOClient;

/// <summary>
/// A worker of the player's island, as stored in the island document's "peasants" entries.
/// </summary>
public class Peasant
{
	public string id;
	public string name;
	public float energy;
	// Extra energy, as a fraction of the maximum energy.
	public float energyBonus;
	// Id of the building the worker is assigned to; empty when idle.
	public string affectation;
	// When the worker was last assigned.
	public DateTime lastAffectation;

	public Peasant(DatabaseObject dbo)
	{
		id = dbo.GetString("id", dbo.Key);
		name = dbo.GetString("name", string.Empty);
		energy = dbo.GetFloat("energy", 0f);
		energyBonus = dbo.GetFloat("bonusEnergy", 0f);
		affectation = dbo.GetString("affectation", string.Empty);
		lastAffectation = dbo.GetDateTime("lastAffectation", DateTime.MinValue);
	}
}
