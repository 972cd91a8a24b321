using System;
using System.Collections.Generic;
using UnityEngine;
using PlayerIOClient;

/// <summary>
/// One research of the player: a building level (id = the building's id), a research in a building,
/// or the production of a boat at the harbour. The player's state (level, running or not, progress)
/// comes from the player's document; the fixed data (building, type, required building level, max
/// level, prices per level) comes from the reference table "Researches".
/// </summary>
public class Research
{
	// Research.type holds the name of one of these.
	public enum researchType { research, buildingLevel, boatProduction }

	public string id;
	public string building;
	public string type;
	// Building level needed to start it; for boatProduction, the Ship.ShipType value of the boat.
	public int buildingLevel;
	public int researchLevel;
	public int maxLevel = 10;
	// 1 while the research runs, 0 otherwise.
	public int started;
	// Share of the running level already done, 0 to 1.
	public float progression;
	public ResearchPrice price;

	public Research(string id, int level, string type, int started)
	{
		this.id = id;
		this.researchLevel = level;
		this.type = type;
		this.started = started;
		// A building level research shares its id with the building.
		if (type == researchType.buildingLevel.ToString()) {
			this.building = id;
		}
		price = new ResearchPrice(this, null);
	}

	/// <summary>
	/// The player's entry alone: id, researchLevel, started, progression.
	/// </summary>
	public Research(DatabaseObject state) : this(state, null)
	{
	}

	/// <summary>
	/// The player's entry (null for a research the player never started) with its row of the
	/// "Researches" reference table (null when not loaded).
	/// </summary>
	public Research(DatabaseObject state, DatabaseObject reference)
	{
		if (reference != null) {
			id = reference.GetString("id", reference.Key);
			building = reference.GetString("building", null);
			type = reference.GetString("type", researchType.research.ToString());
			buildingLevel = reference.GetInt("buildingLevel", 0);
			maxLevel = reference.GetInt("maxLevel", maxLevel);
		}
		if (state != null) {
			id = state.GetString("id", id);
			researchLevel = state.GetInt("researchLevel", 0);
			started = state.GetInt("started", 0);
			progression = state.GetFloat("progression", 0f);
		}
		if (building == null && type == researchType.buildingLevel.ToString()) {
			building = id;
		}
		price = new ResearchPrice(this, reference != null ? reference.GetObject("price") : null);
	}

	/// <summary>
	/// Prices of each level: entry L of a table is the cost of going from level L to level L + 1.
	/// Gold and mana are resources; energy is the work the level takes, which one worker does in
	/// as many seconds. A level past the end of a table costs the table's last entry (boats cost the
	/// same each time); an empty table costs nothing.
	/// </summary>
	public class ResearchPrice
	{
		public List<float> gold = new List<float>();
		public List<float> mana = new List<float>();
		public List<int> energies = new List<int>();
		private Research owner;

		public ResearchPrice(Research owner, DatabaseObject dbo)
		{
			this.owner = owner;
			if (dbo == null) {
				return;
			}
			DatabaseArray goldArray = dbo.GetArray("gold");
			DatabaseArray manaArray = dbo.GetArray("mana");
			DatabaseArray energyArray = dbo.GetArray("energy");
			if (goldArray != null) {
				for (int i = 0; i < goldArray.Count; i++) {
					gold.Add(goldArray.GetFloat(i));
				}
			}
			if (manaArray != null) {
				for (int i = 0; i < manaArray.Count; i++) {
					mana.Add(manaArray.GetFloat(i));
				}
			}
			if (energyArray != null) {
				for (int i = 0; i < energyArray.Count; i++) {
					energies.Add(energyArray.GetInt(i));
				}
			}
		}

		// Energy of the owner's next level: the work a running research needs in all.
		public int energy {
			get { return getEnergyPrice(owner); }
		}

		public float getGoldPrice(Research r)
		{
			return priceAt(gold, r.researchLevel);
		}

		public float getManaPrice(Research r)
		{
			return priceAt(mana, r.researchLevel);
		}

		public int getEnergyPrice(Research r)
		{
			if (energies.Count == 0) {
				return 0;
			}
			return energies[Mathf.Clamp(r.researchLevel, 0, energies.Count - 1)];
		}

		private static float priceAt(List<float> table, int level)
		{
			if (table.Count == 0) {
				return 0f;
			}
			return table[Mathf.Clamp(level, 0, table.Count - 1)];
		}
	}
}
