using System;
using System.Collections.Generic;

/// <summary>
/// The filters of a player cohort, as the cohort panel's form sets them: each filter has its toggle
/// and its bounds (inclusive). AnalyticsEngine applies the toggled ones and saves definitions to
/// files, under cohortName. A new definition holds what the form reads from its empty fields: every
/// filter off and unbounded, dates from the game's launch to today.
/// </summary>
[Serializable]
public class CohortDefinition
{
	public string cohortName = string.Empty;
	// When the definition was saved.
	public DateTime dateRecord;

	// Users table: PvP battles, account creation, last connection, device OS, king level
	// (playerRank), power force, town level (playerLevel), purchases, campaign level, tutorial step.
	public bool battle;
	public int startBattle = -1;
	public int endBattle = 100000;

	public bool creation;
	public DateTime startCreation = new DateTime(2014, 4, 9);
	public DateTime endCreation = DateTime.Today.AddDays(1).AddSeconds(-1);

	public bool lastConnect;
	public DateTime startLastConnect = new DateTime(2014, 4, 9);
	public DateTime endLastConnect = DateTime.Today.AddDays(1).AddSeconds(-1);

	public bool devices;
	public bool androidDevice;
	public bool iOSDevice;

	public bool kingLevel;
	public int startKingLevel = -1;
	public int endKingLevel = 100000;

	public bool powerForce;
	public int startPowerForce = -1;
	public int endPowerForce = 100000;

	public bool townLevel;
	public int startTownLevel = -1;
	public int endTownLevel = 100000;

	// The form's "payment count": number of items bought.
	public bool onlyPayers;
	public int startLeastTime = -1;
	public int endLeastTime = 100000;

	public bool campaignLevel;
	public int startCampaignLevel = 1;
	public int endCampaignLevel = 50;

	public bool minimumTutoStep;
	public int minimumTutoStepValue = -1;

	// Islands table: gold mine and mana well levels, number of workers.
	public bool goldMine;
	public int startgoldminelevel = 1;
	public int endgoldminelevel = 10;

	public bool manaWell;
	public int startmanawelllevel = 1;
	public int endmanawelllevel = 10;

	public bool workers;
	public int startWorker = 1;
	public int endWorker = 15;

	// Sessions table: first purchase date, country, device model, session of the first Facebook
	// login, session of the first boat lost, boats lost, game version.
	public bool firstPurchase;
	public DateTime startFirstPurchase = new DateTime(2014, 4, 9);
	public DateTime endFirstPurchase = DateTime.Today.AddDays(1).AddSeconds(-1);

	public bool country;
	public List<string> allCountry = new List<string>();

	public bool deviceName;
	public List<string> allDeviceName = new List<string>();

	public bool facebook;
	public int startFacebookLog = -1;
	public int endFacebookLog = 100000;

	public bool loseBoat;
	public int startLosingBoat = -1;
	public int endLosingBoat = 100000;

	public bool ships;
	public int startShips = -1;
	public int endShips = 100000;

	public bool gameVersion;
	public int startgameversion = -1;
	public int endgameversion = 100000;
}
