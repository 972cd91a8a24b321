using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// The analytics tool's data: the tables loaded for the current cohort (users, their sessions,
/// islands, boats, combats and campaign results), the cohort definition that filters them, and the
/// cohort definitions saved to files. A table is read from its extracted JSON file (JSONBDDParser,
/// on the same object) or, when it was not extracted, from BigDB through the admin connection.
/// </summary>
public class AnalyticsEngine : MonoBehaviour
{
	public static AnalyticsEngine instance;

	// Research ids of the island's buildings (a building's level is the research named after it).
	public enum buildingId { townHall, goldMine, manaMine, harbour, shipYard, warehouse, market, laboratory, commandCenter }
	// Research ids of the researches held by the command center, the laboratory and the town hall, in
	// the order the building panels list them (BuildingInfosPopup.sortResearchByType).
	public enum commandCenterResearchId { giantcannon, magiccrown, masterofbalistic, whereismymana, ironking, hostthemainsail, teamworking, leadership, whalebars, allhailtheking, unitedwestand, homesweethome, spartiatlaw, nurse, fearorstrategy, flipthecoin, specialtraining, revenge, domination, isawanangel }
	public enum laboratoryResearchId { luckyshot, pierce, dejavu, shrink, blind, freezezone, twins, shield, oneshot, fragmentation }
	public enum townHallResearchId { backpack, longday, pickaxe, chemistry, madscientist, goodtaste, hardworker, boativersity, lastshot, researchers }

	// The extracted tables (the same as JSONBDDParser.BDDTables), for the files AnalyticsFileDef describes.
	public enum BDDTables { Boats, Combats, CampainResults, Islands, Sessions, Users }

	// The automatic save of the last cohort that found users.
	public const string lastCohortName = "SYSTEMLastCohort";
	// Where cohort definitions are saved, one file each, named after the cohort.
	public string cohortDirectory = "Cohorts";

	public List<User> users = new List<User>();
	// Sessions by user id; a user without sessions has no entry.
	public Dictionary<string, List<Session>> sessionsPerUser = new Dictionary<string, List<Session>>();
	public List<UserIsland> userIslands = new List<UserIsland>();
	public List<AnalyticsBoats> boats = new List<AnalyticsBoats>();
	public List<Combat> combats = new List<Combat>();
	public List<CampainResults> campainResults = new List<CampainResults>();
	// Battles against generated opponents (the RandomCampainLevels table).
	public List<RandomCampainLevel> randomCampainLevels = new List<RandomCampainLevel>();
	// When the data was taken: the extraction's time, or the load's when read from BigDB.
	public DateTime dataDay = DateTime.Now;

	public CohortDefinition cohortDefinition = new CohortDefinition();
	public CohortDefinition lastCohort;
	public List<CohortDefinition> savedCohort = new List<CohortDefinition>();

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	// ---- data ----

	/// <summary>
	/// Loads one table ("Users", "Islands", "Sessions", "Boats", "Combats", "CampainResults",
	/// "RandomCampainLevels") in place of what was loaded of it.
	/// </summary>
	public IEnumerator LoadTableByName(string table)
	{
		JSONBDDParser parser = GetComponent<JSONBDDParser>();
		Dictionary<string, DatabaseObject> documents = parser.loadTable(table);
		if (documents != null) {
			dataDay = File.GetLastWriteTime(parser.tablePath(table));
		} else {
			documents = new Dictionary<string, DatabaseObject>();
			yield return StartCoroutine(loadFromBigDB(table, documents));
			dataDay = DateTime.Now;
		}

		switch (table) {
			case "Users":
				users = documents.Select(d => { User u = new User(d.Value); u.userId = d.Key; return u; }).ToList();
				break;
			case "Islands":
				userIslands = documents.Select(d => new UserIsland(d.Key, d.Value)).ToList();
				break;
			case "Sessions":
				sessionsPerUser = new Dictionary<string, List<Session>>();
				foreach (KeyValuePair<string, DatabaseObject> d in documents) {
					Session session = new Session(d.Value);
					session.sessionId = d.Key;
					if (!sessionsPerUser.ContainsKey(session.userId)) {
						sessionsPerUser[session.userId] = new List<Session>();
					}
					sessionsPerUser[session.userId].Add(session);
				}
				break;
			case "Boats":
				boats = documents.Select(d => { AnalyticsBoats b = new AnalyticsBoats(d.Value); b.userId = d.Key; return b; }).ToList();
				break;
			case "Combats":
				// A document read from a file has no key: the ids are the table's keys.
				combats = documents.Select(d => { Combat c = new Combat(d.Value, true); c.combatId = d.Key; return c; }).ToList();
				break;
			case "CampainResults":
				campainResults = documents.Select(d => { CampainResults r = new CampainResults(d.Value); r.campainResultId = d.Key; return r; }).ToList();
				break;
			case "RandomCampainLevels":
				randomCampainLevels = documents.Values.Select(d => new RandomCampainLevel(d)).ToList();
				break;
		}
		Debug.Log(table + " : " + documents.Count + " loaded");
	}

	/// <summary>
	/// Puts all the sessions of one user in sessionsPerUser (the cohort may have loaded none): from
	/// the extracted Sessions table, or from BigDB by user when it was not extracted. Nothing found
	/// leaves what was there.
	/// </summary>
	public IEnumerator LoadUserSessionById(string userId)
	{
		Dictionary<string, DatabaseObject> documents = GetComponent<JSONBDDParser>().loadTable("Sessions");
		if (documents == null) {
			documents = new Dictionary<string, DatabaseObject>();
			AdministrationManager admin = AdministrationManager.instance;
			if (admin != null && admin.pioclient != null) {
				BDDPompageManager reader = admin.transform.FindChild("BDDWrapper").GetComponent<BDDPompageManager>();
				yield return StartCoroutine(reader.loadByDate(admin.pioclient, "Sessions", "byUserIdbyDate", "date", new object[] { userId }, documents));
			}
		}
		List<Session> sessions = new List<Session>();
		foreach (KeyValuePair<string, DatabaseObject> d in documents) {
			if (d.Value.GetString("userId", string.Empty) == userId) {
				Session session = new Session(d.Value);
				session.sessionId = d.Key;
				sessions.Add(session);
			}
		}
		if (sessions.Count > 0) {
			sessionsPerUser[userId] = sessions;
		}
	}

	/// <summary>
	/// Reads a table as the extraction does (BDDPompageManager): users and sessions through their
	/// date indexes, islands and boats by the loaded users' ids, combats by attacker.
	/// </summary>
	IEnumerator loadFromBigDB(string table, Dictionary<string, DatabaseObject> found)
	{
		AdministrationManager admin = AdministrationManager.instance;
		if (admin == null || admin.pioclient == null) {
			Debug.LogWarning(table + " : no extracted file and no connection, nothing loaded");
			yield break;
		}
		BDDPompageManager reader = admin.transform.FindChild("BDDWrapper").GetComponent<BDDPompageManager>();
		Client client = admin.pioclient;
		string[] userIds = users.Select(u => u.userId).ToArray();
		switch (table) {
			case "Users":
				yield return StartCoroutine(reader.loadByDate(client, "Users", "byLastConnection", "lastConnection", null, found));
				break;
			case "Sessions":
				yield return StartCoroutine(reader.loadByDate(client, "Sessions", "byDate", "date", null, found));
				break;
			case "Islands":
			case "Boats":
				yield return StartCoroutine(reader.loadByKeys(client, table, userIds, found));
				break;
			case "Combats":
				foreach (string userId in userIds) {
					yield return StartCoroutine(reader.loadByDate(client, "Combats", "byAttackerDate", "date", new object[] { userId }, found));
				}
				break;
			default:
				Debug.LogWarning(table + " : no extracted file, and it is not read from BigDB");
				break;
		}
	}

	public void resetDatas()
	{
		users = new List<User>();
		sessionsPerUser = new Dictionary<string, List<Session>>();
		userIslands = new List<UserIsland>();
		boats = new List<AnalyticsBoats>();
		combats = new List<Combat>();
		campainResults = new List<CampainResults>();
		randomCampainLevels = new List<RandomCampainLevel>();
	}

	/// <summary>
	/// Keeps only the data of the cohort's users.
	/// </summary>
	public void suppressNotCohortedDatas()
	{
		HashSet<string> ids = new HashSet<string>(users.Select(u => u.userId));
		userIslands.RemoveAll(i => !ids.Contains(i.userId));
		boats.RemoveAll(b => !ids.Contains(b.userId));
		combats.RemoveAll(c => !ids.Contains(c.attacker));
		campainResults.RemoveAll(c => !ids.Contains(c.playerId));
		foreach (string userId in sessionsPerUser.Keys.ToList()) {
			if (!ids.Contains(userId)) {
				sessionsPerUser.Remove(userId);
			}
		}
	}

	// ---- cohort filters: each keeps the users that pass every toggled filter of its table ----

	public void sortUsersByCohortDefinition()
	{
		CohortDefinition cd = cohortDefinition;
		users = users.FindAll(u =>
			(!cd.battle || inRange(u.pvpCombatCount, cd.startBattle, cd.endBattle)) &&
			(!cd.creation || inRange(u.accountCreationDate, cd.startCreation, cd.endCreation)) &&
			(!cd.lastConnect || inRange(u.lastConnection, cd.startLastConnect, cd.endLastConnect)) &&
			// The OS names are the ones the game stores ("Android", "iOs").
			(!cd.devices || (cd.androidDevice && u.userOS == "Android") || (cd.iOSDevice && u.userOS == "iOs")) &&
			(!cd.kingLevel || inRange(u.playerRank, cd.startKingLevel, cd.endKingLevel)) &&
			(!cd.powerForce || (u.powerForce >= cd.startPowerForce && u.powerForce <= cd.endPowerForce)) &&
			(!cd.townLevel || inRange(u.playerLevel, cd.startTownLevel, cd.endTownLevel)) &&
			// Payers only: at least one item bought, and that many in the range.
			(!cd.onlyPayers || (u.usedItems.Count > 0 && inRange(u.usedItems.Count, cd.startLeastTime, cd.endLeastTime))) &&
			(!cd.campaignLevel || inRange(u.maxCampainLevel, cd.startCampaignLevel, cd.endCampaignLevel)) &&
			(!cd.minimumTutoStep || u.tutoStep >= cd.minimumTutoStepValue));
	}

	/// <summary>
	/// Gold mine and mana well levels, and the number of workers; a user without an island is left
	/// out when one of them is on.
	/// </summary>
	public void sortIslandByCohortDefinition()
	{
		CohortDefinition cd = cohortDefinition;
		if (!cd.goldMine && !cd.manaWell && !cd.workers) {
			return;
		}
		Dictionary<string, UserIsland> islands = new Dictionary<string, UserIsland>();
		foreach (UserIsland island in userIslands) {
			islands[island.userId] = island;
		}
		users = users.FindAll(u => {
			UserIsland island;
			return islands.TryGetValue(u.userId, out island) &&
				(!cd.goldMine || inRange(island.level(buildingId.goldMine.ToString()), cd.startgoldminelevel, cd.endgoldminelevel)) &&
				(!cd.manaWell || inRange(island.level(buildingId.manaMine.ToString()), cd.startmanawelllevel, cd.endmanawelllevel)) &&
				(!cd.workers || inRange(island.peasants.Count, cd.startWorker, cd.endWorker));
		});
	}

	/// <summary>
	/// Filters read from the user's sessions, oldest first; a user without sessions is left out when
	/// one of them is on. Sessions are counted from 1: the Facebook and boat-lost filters bound the
	/// number of the session of the first facebookConnection or BoatLost (a user who never did it is
	/// left out); the ships filter bounds the number of boats lost in all sessions.
	/// </summary>
	public void sortSessionByCohortDefinition()
	{
		CohortDefinition cd = cohortDefinition;
		if (!cd.firstPurchase && !cd.country && !cd.deviceName && !cd.facebook && !cd.loseBoat && !cd.ships && !cd.gameVersion) {
			return;
		}
		// The form joins the lists with ", ", so entries are trimmed; case is ignored.
		List<string> countries = cd.allCountry.Select(c => c.Trim().ToLower()).Where(c => c.Length > 0).ToList();
		List<string> devicesNames = cd.allDeviceName.Select(c => c.Trim().ToLower()).Where(c => c.Length > 0).ToList();
		users = users.FindAll(u => {
			if (!sessionsPerUser.ContainsKey(u.userId) || sessionsPerUser[u.userId].Count == 0) {
				return false;
			}
			List<Session> sessions = sessionsPerUser[u.userId].OrderBy(s => s.date).ToList();
			if (cd.firstPurchase) {
				Session first = sessions.Find(s => s.actionsSession.Exists(a => a.action == ActionSession.Actions.ItemBought));
				if (first == null || !inRange(first.date, cd.startFirstPurchase, cd.endFirstPurchase)) {
					return false;
				}
			}
			if (cd.country && !sessions.Exists(s => countries.Contains(s.countryCode.ToLower()))) {
				return false;
			}
			if (cd.deviceName && !sessions.Exists(s => devicesNames.Contains(s.deviceModel.ToLower()))) {
				return false;
			}
			if (cd.facebook && !inRange(sessionNumberOfFirst(sessions, ActionSession.Actions.facebookConnection), cd.startFacebookLog, cd.endFacebookLog)) {
				return false;
			}
			if (cd.loseBoat && !inRange(sessionNumberOfFirst(sessions, ActionSession.Actions.BoatLost), cd.startLosingBoat, cd.endLosingBoat)) {
				return false;
			}
			if (cd.ships && !inRange(sessions.Sum(s => s.actionsSession.Count(a => a.action == ActionSession.Actions.BoatLost)), cd.startShips, cd.endShips)) {
				return false;
			}
			// The version the user plays now: the last session's.
			if (cd.gameVersion && !inRange(sessions[sessions.Count - 1].gameVersion, cd.startgameversion, cd.endgameversion)) {
				return false;
			}
			return true;
		});
	}

	// 1 for the first session; int.MinValue when no session holds the action, so no range takes it.
	static int sessionNumberOfFirst(List<Session> sessions, ActionSession.Actions action)
	{
		int index = sessions.FindIndex(s => s.actionsSession.Exists(a => a.action == action));
		return index < 0 ? int.MinValue : index + 1;
	}

	static bool inRange(int value, int min, int max)
	{
		return value >= min && value <= max;
	}

	static bool inRange(DateTime value, DateTime min, DateTime max)
	{
		return value >= min && value <= max;
	}

	// ---- saved cohort definitions ----

	string cohortPath(string name)
	{
		return Path.Combine(cohortDirectory, name + ".xml");
	}

	static readonly XmlSerializer cohortSerializer = new XmlSerializer(typeof(CohortDefinition));

	void writeCohort(CohortDefinition cd)
	{
		Directory.CreateDirectory(cohortDirectory);
		using (StreamWriter writer = new StreamWriter(cohortPath(cd.cohortName))) {
			cohortSerializer.Serialize(writer, cd);
		}
	}

	// The file's name is the cohort's name.
	CohortDefinition readCohort(string path)
	{
		CohortDefinition cd;
		using (StreamReader reader = new StreamReader(path)) {
			cd = (CohortDefinition)cohortSerializer.Deserialize(reader);
		}
		cd.cohortName = Path.GetFileNameWithoutExtension(path);
		return cd;
	}

	/// <summary>
	/// Saves the current definition under name, dated now. Without overwrite, a name already saved
	/// takes the first free number: "MyCohort (2)". The form then edits the saved cohort (saving it
	/// again under its name overwrites it), except after the automatic last-cohort save.
	/// </summary>
	public void saveCohortDef(string name, bool overwrite)
	{
		string fileName = name;
		for (int n = 2; !overwrite && File.Exists(cohortPath(fileName)); n++) {
			fileName = name + " (" + n + ")";
		}
		StringWriter copy = new StringWriter();
		cohortSerializer.Serialize(copy, cohortDefinition);
		CohortDefinition saved = (CohortDefinition)cohortSerializer.Deserialize(new StringReader(copy.ToString()));
		saved.cohortName = fileName;
		saved.dateRecord = DateTime.Now;
		writeCohort(saved);
		if (name != lastCohortName) {
			cohortDefinition.cohortName = fileName;
		}
	}

	// Every saved definition but the last cohort.
	public void loadAllCohortDef()
	{
		savedCohort = new List<CohortDefinition>();
		if (!Directory.Exists(cohortDirectory)) {
			return;
		}
		foreach (string path in Directory.GetFiles(cohortDirectory, "*.xml").OrderBy(p => p)) {
			if (Path.GetFileNameWithoutExtension(path) != lastCohortName) {
				savedCohort.Add(readCohort(path));
			}
		}
	}

	// null when no query has found users yet.
	public void loadLastCohort()
	{
		string path = cohortPath(lastCohortName);
		lastCohort = File.Exists(path) ? readCohort(path) : null;
	}

	/// <summary>
	/// Renames a saved cohort and gives the name it has now: the old one when the new name is empty
	/// or already taken.
	/// </summary>
	public string saveMoveDef(string oldName, string newName)
	{
		if (string.IsNullOrEmpty(newName) || newName == oldName || File.Exists(cohortPath(newName)) || !File.Exists(cohortPath(oldName))) {
			return oldName;
		}
		CohortDefinition cd = readCohort(cohortPath(oldName));
		cd.cohortName = newName;
		writeCohort(cd);
		File.Delete(cohortPath(oldName));
		foreach (CohortDefinition saved in savedCohort.FindAll(c => c.cohortName == oldName)) {
			saved.cohortName = newName;
		}
		if (cohortDefinition.cohortName == oldName) {
			cohortDefinition.cohortName = newName;
		}
		return newName;
	}

	public void deleteMoveDef(string name)
	{
		if (File.Exists(cohortPath(name))) {
			File.Delete(cohortPath(name));
		}
		savedCohort.RemoveAll(c => c.cohortName == name);
	}
}
