using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PlayerIOClient;

/// <summary>
/// The local player: what the backend loads give (the user record, the island, the boats, the
/// island properties that hold the game's rules) and the rules the game reads from them: storage
/// caps, fleet caps and fleet checks, costs, the server clock. ServerManager fills and updates it.
/// </summary>
public class Player : MonoBehaviour
{
	public static Player instance;

	public User userData;
	public PlayerProperties properties;

	// From the island document.
	public List<Resource> resources = new List<Resource>();
	public List<Research> researches = new List<Research>();
	public List<Building> buildings = new List<Building>();
	public List<Peasant> peasants = new List<Peasant>();
	public List<Consumable> consumables = new List<Consumable>();
	// Year 1980 means no shield.
	public DateTime dateShieldDown = new DateTime(1980, 1, 1);
	public AllianceRewardMission.RewardType currentChallengeResult = AllianceRewardMission.RewardType.NOTHING;

	// From the boats document.
	public List<Ship> ships = new List<Ship>();

	// Lent ships (BoatGifts), as ServerManager last loaded them: received from friends, lent by the
	// player and not fought with yet, lent and fought with (their reward to claim or claimed).
	public List<BoatGift> giftsFromMyFriends = new List<BoatGift>();
	public List<BoatGift> myDailyGifts = new List<BoatGift>();
	public List<BoatGift> myGiftsDone = new List<BoatGift>();
	// From the Buoy document.
	public BuoysManager buoysManager = new BuoysManager();
	// The hero and his spell template, from the boats document.
	public Hero hero;
	// From the DailyRewards document; null until it is read.
	public DailyRewards dailyRewards;
	// The player's league and ranking score (PlayerRankings/{userId}); null until read.
	public PlayerRanking currentLeague;
	// The last season's result while it waits to be claimed, else null; the leagues' rules.
	public LeagueReward currentLeagueReward;
	public LeagueProperties leagueProperties = new LeagueProperties();
	// The battle just fought, as the server recorded it (its outcome), once it answered.
	public Combat currentCombat;
	public PowerForces powerForces = new PowerForces();
	public int actualRankingCombat;
	// The shop items the player holds, from the island document.
	public List<PlayerItem> items = new List<PlayerItem>();

	// Null until the active missions are loaded.
	public List<Mission> activeMission;
	public List<AllianceMission> allianceMissions = new List<AllianceMission>();
	public List<AllianceTodayMission> allianceTodayMissions = new List<AllianceTodayMission>();

	// Gathered by the mines' workers and not yet collected. The silent amounts are collected ones
	// the server has not confirmed yet.
	public float goldGatheredAwaiting;
	public float manaGatheredAwaiting;
	public float goldGatheredAwaitingSilent;
	public float manaGatheredAwaitingSilent;

	// Island properties (the rules, from References/IslandProperties).
	// Gold (mana) a unit of work extracts, by mine level.
	public float[] goldTransformationArray = new float[0];
	public float[] manaTransformationArray = new float[0];
	// Workers a building takes, by building level.
	public int[] maxAffectablePeasants = new int[0];
	// Storage caps by warehouse level.
	public float[] maxGoldByWarehouseLevel = new float[0];
	public float[] maxManaByWarehouseLevel = new float[0];
	// Boats of the fleet, hero included, by shipyard level; and boats that may stay parked.
	public int[] maxBoatsByShipyardLevel = new int[0];
	public int[] maxParkedBoatsByShipyardLevel = new int[0];
	// The fleet's cap at the top shipyard level.
	public int maxBoats;
	// Gold (mana) one diamond buys.
	public float goldPerDiamond;
	public float manaPerDiamond;
	// Share of a cancelled research's gold and mana given back.
	public float percentRefundForCancel;
	// A sunk boat repairs itself after this delay.
	public float secondsToRepairBoat;
	public List<GridPower> gridPowers = new List<GridPower>();
	// The alliance challenge running now.
	public int challengeId;
	public DateTime dateStartAllianceMission;
	public int lenghtChallengeInHour;
	// How long a lent ship stays with the friend.
	public float boatGiftDurationInMinutes;
	// Share of an ally's stolen loot that a revenge wins back.
	public float allianceRevengeRatio;
	// Cups a challenge medal gives (bronze, silver, gold), then the bonus for the alliance first
	// to bronze, silver, gold.
	public int[] resultForMedals = new int[0];
	public int leaveFactionDiamondCost;
	// Diamonds for the next worker (lifeguard), by workers (lifeguards) held; how many the island
	// takes.
	public int[] workerPrices = new int[0];
	public int maxWorkersCount;
	public int[] lifeguardPrices = new int[0];
	public int maxLifeguard;
	// A bonus medal costs medalDiamondBasePrice x medalDiamondCoef ^ bonus medals already bought.
	public float medalDiamondBasePrice;
	public float medalDiamondCoef;
	// The shield bought with diamonds lasts shieldBaseDurationInMinutes, at this price a minute.
	public float shieldBasePricePerMinute;
	public float shieldBaseDurationInMinutes;
	// Minutes between two rewarded videos.
	public float timeBetweenVideos;
	// XP a boat needs to pass each level.
	public int[] shipXpSteps = new int[0];
	// A lifeguard makes a buoy in this many minutes; buoys a player may give friends in a day.
	public float baseBuoyDurationInMinutes;
	public int maxBuoyPerDay;

	// Children of the player object that describe how researches without a formula show their
	// effect.
	public List<ResearchEffectivenessDisplay> effectivenessDisplay = new List<ResearchEffectivenessDisplay>();

	// Languages the game is translated in (codes as PlayerProperties.language).
	public string[] languages = { "EN", "FR" };

	// Slots from this one up are parking slots, off the combat grid.
	public const int firstParkingPosition = 90;

	// Server clock: the time last received from the server and when (Time.realtimeSinceStartup).
	DateTime serverTimeAtSync;
	float realtimeAtSync;

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		properties = new PlayerProperties();
		properties.load();
		if (string.IsNullOrEmpty(properties.language)) {
			properties.language = languages[0];
		}
		if (effectivenessDisplay.Count == 0) {
			effectivenessDisplay.AddRange(GetComponentsInChildren<ResearchEffectivenessDisplay>(true));
		}
		// Until the server gives its time, the device clock stands for it.
		setServerTime(DateTime.UtcNow);
	}

	void Start()
	{
		if (instance != this) {
			return;
		}
		// The game opens in the language last chosen.
		GameLocalization.instance.changeLanguage(properties.language);
	}

	#region server clock
	public DateTime getServerTime()
	{
		return serverTimeAtSync.AddSeconds(Time.realtimeSinceStartup - realtimeAtSync);
	}

	public void setServerTime(DateTime now)
	{
		serverTimeAtSync = now;
		realtimeAtSync = Time.realtimeSinceStartup;
	}
	#endregion

	#region loading (ServerManager)
	/// <summary>
	/// References/IslandProperties: the arrays and values above under the same names, and
	/// "gridPowers" (entries read by GridPower).
	/// </summary>
	public void setIslandProperties(DatabaseObject dbo)
	{
		goldTransformationArray = readFloats(dbo, "goldTransformationArray");
		manaTransformationArray = readFloats(dbo, "manaTransformationArray");
		maxAffectablePeasants = readInts(dbo, "maxAffectablePeasants");
		maxGoldByWarehouseLevel = readFloats(dbo, "maxGoldByWarehouseLevel");
		maxManaByWarehouseLevel = readFloats(dbo, "maxManaByWarehouseLevel");
		maxBoatsByShipyardLevel = readInts(dbo, "maxBoatsByShipyardLevel");
		maxParkedBoatsByShipyardLevel = readInts(dbo, "maxParkedBoatsByShipyardLevel");
		maxBoats = dbo.GetInt("maxBoats", 0);
		goldPerDiamond = dbo.GetFloat("goldPerDiamond", 0f);
		manaPerDiamond = dbo.GetFloat("manaPerDiamond", 0f);
		percentRefundForCancel = dbo.GetFloat("percentRefundForCancel", 0f);
		secondsToRepairBoat = dbo.GetFloat("secondsToRepairBoat", 0f);
		challengeId = dbo.GetInt("challengeId", 0);
		dateStartAllianceMission = dbo.GetDateTime("dateStartAllianceMission", DateTime.MinValue);
		lenghtChallengeInHour = dbo.GetInt("lenghtChallengeInHour", 0);
		boatGiftDurationInMinutes = dbo.GetFloat("boatGiftDurationInMinutes", 0f);
		allianceRevengeRatio = dbo.GetFloat("allianceRevengeRatio", 0f);
		resultForMedals = readInts(dbo, "resultForMedals");
		leaveFactionDiamondCost = dbo.GetInt("leaveFactionDiamondCost", 0);
		workerPrices = readInts(dbo, "workerPrices");
		maxWorkersCount = dbo.GetInt("maxWorkersCount", 0);
		lifeguardPrices = readInts(dbo, "lifeguardPrices");
		maxLifeguard = dbo.GetInt("maxLifeguard", 0);
		medalDiamondBasePrice = dbo.GetFloat("medalDiamondBasePrice", 0f);
		medalDiamondCoef = dbo.GetFloat("medalDiamondCoef", 1f);
		shieldBasePricePerMinute = dbo.GetFloat("shieldBasePricePerMinute", 0f);
		shieldBaseDurationInMinutes = dbo.GetFloat("shieldBaseDurationInMinutes", 0f);
		timeBetweenVideos = dbo.GetFloat("timeBetweenVideos", 0f);
		shipXpSteps = readInts(dbo, "shipXpSteps");
		baseBuoyDurationInMinutes = dbo.GetFloat("baseBuoyDurationInMinutes", 0f);
		maxBuoyPerDay = dbo.GetInt("maxBuoyPerDay", 0);
		powerForces = new PowerForces(dbo);

		gridPowers.Clear();
		DatabaseArray powers = dbo.GetArray("gridPowers");
		if (powers != null) {
			for (int i = 0; i < powers.Count; i++) {
				gridPowers.Add(new GridPower(powers.GetObject(i)));
			}
		}
		// The workers a building takes follow the new table.
		foreach (Building b in buildings) {
			b.maxAffectablePeasants = getMaxAffectablePeasantsForLevel(b.level);
		}
	}

	/// <summary>
	/// Islands/{userId}: "resources" (an object: resource id to quantity), "researches" (the
	/// player's entries, matched by id to the "Researches" reference rows), "peasants",
	/// "consumables", "dateShieldDown", "currentChallengeResult" (a RewardType name). Every
	/// reference row gives one research, at level 0 when the player has no entry for it.
	/// </summary>
	public void setIsland(DatabaseObject island, DatabaseObject[] researchReferences)
	{
		resources.Clear();
		DatabaseObject stocks = island.GetObject("resources");
		if (stocks != null) {
			foreach (string id in stocks.Properties) {
				resources.Add(new Resource(id, stocks.GetFloat(id)));
			}
		}

		Dictionary<string, DatabaseObject> states = new Dictionary<string, DatabaseObject>();
		DatabaseArray stateArray = island.GetArray("researches");
		if (stateArray != null) {
			for (int i = 0; i < stateArray.Count; i++) {
				DatabaseObject state = stateArray.GetObject(i);
				states[state.GetString("id")] = state;
			}
		}
		researches.Clear();
		foreach (DatabaseObject reference in researchReferences) {
			string id = reference.GetString("id", reference.Key);
			DatabaseObject state;
			states.TryGetValue(id, out state);
			researches.Add(new Research(state, reference));
		}

		buildings.Clear();
		foreach (Research r in researches.FindAll(r => r.type == Research.researchType.buildingLevel.ToString())) {
			buildings.Add(new Building(r.id, r.researchLevel, getMaxAffectablePeasantsForLevel(r.researchLevel)));
		}

		peasants.Clear();
		DatabaseArray peasantArray = island.GetArray("peasants");
		if (peasantArray != null) {
			for (int i = 0; i < peasantArray.Count; i++) {
				peasants.Add(new Peasant(peasantArray.GetObject(i)));
			}
		}

		consumables.Clear();
		DatabaseArray consumableArray = island.GetArray("consumables");
		if (consumableArray != null) {
			for (int i = 0; i < consumableArray.Count; i++) {
				consumables.Add(new Consumable(consumableArray.GetObject(i)));
			}
		}

		dateShieldDown = island.GetDateTime("dateShieldDown", new DateTime(1980, 1, 1));
		items.Clear();
		DatabaseObject held = island.GetObject("items");
		if (held != null) {
			foreach (string id in held.Properties) {
				items.Add(new PlayerItem(id, held.GetFloat(id)));
			}
		}
		currentChallengeResult = (AllianceRewardMission.RewardType)Enum.Parse(typeof(AllianceRewardMission.RewardType),
			island.GetString("currentChallengeResult", AllianceRewardMission.RewardType.NOTHING.ToString()));
	}

	public void setResourceQuantity(string id, float quantity)
	{
		Resource res = resources.Find(c => c.id == id);
		if (res == null) {
			resources.Add(new Resource(id, quantity));
		} else {
			res.quantity = quantity;
		}
	}

	/// <summary>
	/// A research reached a new level: it stops, and a building level research moves its building.
	/// </summary>
	public void setResearchLevel(Research research, int level)
	{
		research.researchLevel = level;
		research.started = 0;
		research.progression = 0f;
		if (research.type == Research.researchType.buildingLevel.ToString()) {
			Building building = getBuilding(research.id);
			building.level = level;
			building.maxAffectablePeasants = getMaxAffectablePeasantsForLevel(level);
		}
	}

	public void setConsumable(Consumable consumable)
	{
		consumables.RemoveAll(c => c.type == consumable.type);
		consumables.Add(consumable);
	}
	#endregion

	#region lookups
	public Research getResearch(string id)
	{
		return researches.Find(r => r.id == id);
	}

	/// <summary>
	/// A building the island does not have yet is at level 0.
	/// </summary>
	public Building getBuilding(string id)
	{
		Building building = buildings.Find(b => b.id == id);
		if (building == null) {
			building = new Building(id, 0, getMaxAffectablePeasantsForLevel(0));
			buildings.Add(building);
		}
		return building;
	}

	/// <summary>
	/// Null when the player has no such resource.
	/// </summary>
	public Resource getResourceById(string id)
	{
		return resources.Find(c => c.id == id);
	}

	/// <summary>
	/// An item the player never had is held 0 times.
	/// </summary>
	public PlayerItem getItem(string id)
	{
		PlayerItem item = items.Find(i => i.id == id);
		if (item == null) {
			item = new PlayerItem(id, 0f);
			items.Add(item);
		}
		return item;
	}

	public float getResourceQuantity(string id)
	{
		Resource res = resources.Find(c => c.id == id);
		return res != null ? res.quantity : 0f;
	}

	/// <summary>
	/// The bonus of the running consumable of this type, or defaultValue when none runs.
	/// </summary>
	public bool hasConsumable(Consumable.ConsumableType type, bool includeExpired)
	{
		DateTime now = getServerTime();
		return consumables.Exists(c => c.type == type && (includeExpired || c.isActive(now)));
	}

	public float getConsumableValue(Consumable.ConsumableType type, float defaultValue)
	{
		DateTime now = getServerTime();
		Consumable consumable = consumables.Find(c => c.type == type && c.isActive(now));
		return consumable != null ? consumable.value : defaultValue;
	}
	#endregion

	#region buoys
	/// <summary>
	/// Each lifeguard holds at most one buoy: the buoys held and those being made fit the
	/// lifeguards.
	/// </summary>
	public int getMaxBuoys()
	{
		return buoysManager.lifeguards.Count;
	}

	public float getBaseBuoyDurationInMinutes()
	{
		return baseBuoyDurationInMinutes;
	}
	#endregion

	#region storage
	public float getCurrentMaxGold()
	{
		return getMaxGoldForWarehouseLvl(getBuilding("warehouse").level);
	}

	public float getCurrentMaxMana()
	{
		return getMaxManaForWarehouseLvl(getBuilding("warehouse").level);
	}

	public float getMaxGoldForWarehouseLvl(int level)
	{
		return byLevel(maxGoldByWarehouseLevel, level);
	}

	public float getMaxManaForWarehouseLvl(int level)
	{
		return byLevel(maxManaByWarehouseLevel, level);
	}
	#endregion

	#region costs
	/// <summary>
	/// Diamonds to buy this much gold; a part of a diamond costs a whole one.
	/// </summary>
	public int computeDiamondCostForThisGold(int gold)
	{
		return Mathf.CeilToInt(gold / goldPerDiamond);
	}

	public int computeDiamondCostForThisMana(int mana)
	{
		return Mathf.CeilToInt(mana / manaPerDiamond);
	}
	#endregion

	#region fleet
	/// <summary>
	/// XP a boat of this level needs for the next one; a level past the table takes its last entry.
	/// </summary>
	public int getXpStepForLevel(int level)
	{
		return byLevel(shipXpSteps, level);
	}

	/// <summary>
	/// Boats the fleet may hold, hero included, at the shipyard's level.
	/// </summary>
	public int getMaxBoats()
	{
		return getMaxBoatsForLevel(getBuilding("shipYard").level);
	}

	public int getMaxBoatsForLevel(int shipyardLevel)
	{
		return byLevel(maxBoatsByShipyardLevel, shipyardLevel);
	}

	public int getMaxParkedBoatsForLevel(int shipyardLevel)
	{
		return byLevel(maxParkedBoatsByShipyardLevel, shipyardLevel);
	}

	/// <summary>
	/// Alive boats other than the hero.
	/// </summary>
	public List<Ship> getBasicShipsAlive()
	{
		return ships.FindAll(s => s.alive && s.type != Ship.ShipType.hero);
	}

	/// <summary>
	/// A sunk boat keeps its place until it is rescued or abandoned, so every boat counts.
	/// </summary>
	public bool isFleetFull()
	{
		return ships.Count >= getMaxBoats();
	}

	/// <summary>
	/// No room left on the combat grid: its alive boats reach the fleet cap.
	/// </summary>
	public bool isBattleFleetFull()
	{
		return ships.Count(s => s.alive && s.position < firstParkingPosition) >= getMaxBoats();
	}

	public bool heroIsParked()
	{
		Ship hero = ships.Find(s => s.type == Ship.ShipType.hero);
		return hero != null && hero.position >= firstParkingPosition;
	}

	/// <summary>
	/// Ready to fight when the alive boats on the combat grid fit the fleet cap and the parked ones
	/// fit the parking.
	/// </summary>
	public bool fleetIsOrganizedCorrectly()
	{
		int onGrid = ships.Count(s => s.alive && s.position < firstParkingPosition);
		int parked = ships.Count(s => s.alive && s.position >= firstParkingPosition);
		return onGrid <= getMaxBoats() && parked <= getMaxParkedBoatsForLevel(getBuilding("shipYard").level);
	}
	#endregion

	#region settings
	public int getCurrentLanguageIndex()
	{
		return Mathf.Max(0, Array.IndexOf(languages, properties.language));
	}

	/// <summary>
	/// Steps through the languages, wrapping around, and shows the game in the new one.
	/// </summary>
	public void changeLanguage(int delta)
	{
		int index = (getCurrentLanguageIndex() + delta) % languages.Length;
		if (index < 0) {
			index += languages.Length;
		}
		properties.saveLanguage(languages[index]);
		GameLocalization.instance.changeLanguage(languages[index]);
	}

	/// <summary>
	/// Steps through the engine's quality levels, stopping at the lowest and the highest.
	/// </summary>
	public void changeQuality(int delta)
	{
		int index = Mathf.Clamp(properties.graphicsQualityIndex + delta, 0, QualitySettings.names.Length - 1);
		properties.saveGraphicsQualityIndex(index);
	}
	#endregion

	int getMaxAffectablePeasantsForLevel(int level)
	{
		return byLevel(maxAffectablePeasants, level);
	}

	// Entry of a by-level table; a level past the end takes the last entry; an empty table gives 0.
	static float byLevel(float[] table, int level)
	{
		return table.Length == 0 ? 0f : table[Mathf.Clamp(level, 0, table.Length - 1)];
	}

	static int byLevel(int[] table, int level)
	{
		return table.Length == 0 ? 0 : table[Mathf.Clamp(level, 0, table.Length - 1)];
	}

	static float[] readFloats(DatabaseObject dbo, string name)
	{
		DatabaseArray array = dbo.GetArray(name);
		float[] values = new float[array != null ? array.Count : 0];
		for (int i = 0; i < values.Length; i++) {
			values[i] = array.GetFloat(i);
		}
		return values;
	}

	static int[] readInts(DatabaseObject dbo, string name)
	{
		DatabaseArray array = dbo.GetArray(name);
		int[] values = new int[array != null ? array.Count : 0];
		for (int i = 0; i < values.Length; i++) {
			values[i] = array.GetInt(i);
		}
		return values;
	}
}
