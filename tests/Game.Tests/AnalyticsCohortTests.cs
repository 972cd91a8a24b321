/*
 * Exercises the analytics engine on the admin scene. Tests either write extracted tables as JSON
 * files or seed the shared database, and load them through the engine's table coroutines. They
 * then run the cohort form, a filter, the CSV writer or a board, and read back files, lists and UI
 * texts. The engine's user, island, session, combat and boat lists are shared state: a cohort
 * query filters them in place and the boards read what remains. Keep resets those lists and the
 * definition before a single filter pass, so each filter can be checked alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The analytics tool: CSV export, extracted files, cohorts and their saved definitions, the
// retention and acquisition displays. Files go to a temp directory.
public class AnalyticsCohortTests : Scene, IDisposable
{
	/// <summary>
	/// Set before the constructor body, so the scene loaded there reads this empty database.
	/// </summary>
	readonly BigDB db = PlayerIO.SharedBigDB = new BigDB();
	readonly string dir = Path.Combine(Path.GetTempPath(), "analytics-" + Guid.NewGuid().ToString("N"));
	readonly AnalyticsEngine engine;

	public AnalyticsCohortTests() {
		Scenes.Administration();
		EngineLoop.Frames(3);
		engine = AnalyticsEngine.instance;
		// Both the table files and the cohort definitions live under dir, and dir is created up
		// front because WriteTable writes into it directly.
		engine.GetComponent<JSONBDDParser>().fileDirectory = dir;
		engine.cohortDirectory = Path.Combine(dir, "Cohorts");
		Directory.CreateDirectory(dir);
	}

	public new void Dispose() {
		base.Dispose();
		// dir is created in the constructor, so it exists when this runs.
		Directory.Delete(dir, true);
	}

	// A table as the extraction writes it: {dir}/{table}.json, key -> document.
	void WriteTable(string table, params string[] keysAndDocuments) {
		var entries = new List<string>();
		for (int i = 0; i < keysAndDocuments.Length; i += 2) {
			// Documents are passed with single quotes; each one becomes a double quote, so a value
			// cannot itself contain a quote.
			entries.Add("\"" + keysAndDocuments[i] + "\":" + keysAndDocuments[i + 1].Replace('\'', '"'));
		}
		// File.WriteAllText replaces any earlier file for the table, so a second call for a table
		// overwrites the first.
		File.WriteAllText(Path.Combine(dir, table + ".json"), "{" + string.Join(",", entries) + "}");
	}

	void Load(params string[] tables) {
		foreach (string table in tables) {
			// Each table gets ten frames to load before the next one starts.
			engine.StartCoroutine(engine.LoadTableByName(table));
			EngineLoop.Frames(10);
		}
	}

	static DatabaseArray Array(params DatabaseObject[] items) {
		var array = new DatabaseArray();
		foreach (DatabaseObject item in items) array.Add(item);
		return array;
	}

	static DatabaseObject ShipDoc(string id, string type, bool alive = true) {
		// Every ship gets level 2, which appears in the Boats CSV after the type and id.
		return new DatabaseObject().Set("id", id).Set("type", type).Set("level", 2).Set("alive", alive);
	}

	// ---- CSV export ----

	[Fact]
	public void CsvExportWritesTheSevenFilesFromTheExtractedTables() {
		var day = new DateTime(2015, 3, 9, 14, 5, 0);
		db.Put("Users", "u1", new DatabaseObject().Set("userDisplayName", "Bob").Set("userOS", "iOs").Set("playerRank", 7).Set("lastConnection", day));
		db.Put("Islands", "u1", new DatabaseObject().Set("resources", new DatabaseObject().Set("gold", 500f).Set("mana", 200f).Set("diamond", 50f))
			.Set("researches", Array(new DatabaseObject().Set("id", "goldMine").Set("researchLevel", 3), new DatabaseObject().Set("id", "pierce").Set("researchLevel", 1)))
			.Set("peasants", Array(new DatabaseObject().Set("id", "p1").Set("energy", 80f).Set("affectation", "goldMine"))));
		db.Put("Boats", "u1", new DatabaseObject().Set("ships", Array(ShipDoc("h0", "hero"), ShipDoc("s1", "gunner"))));
		// Past the ten boat columns: a tower and a submarine among the defender's ships.
		db.Put("Combats", "c1", new DatabaseObject().Set("attacker", "u1").Set("attackerName", "Bob").Set("defender", "u2").Set("date", day)
			.Set("attackerShips", Array(ShipDoc("s1", "gunner"), ShipDoc("s2", "gunner"), ShipDoc("s3", "lazer", false)))
			.Set("defenderShips", Array(ShipDoc("d1", "light"), ShipDoc("d2", "tower"), ShipDoc("d3", "submarine"), ShipDoc("d4", "sniper", false), ShipDoc("d5", "lazer")))
			.Set("outcome", new DatabaseObject().Set("win", true).Set("duration", 42f)));
		db.Put("Sessions", "s1", new DatabaseObject().Set("userId", "u1").Set("date", day));

		var pompage = AdministrationManager.instance.GetComponentInChildren<BDDPompageManager>();
		pompage.fileDirectory = dir;
		pompage.startPompage(AdministrationManager.instance.pioclient);
		EngineLoop.Frames(30);
		// CampainResults is written straight to a file rather than put in the database.
		WriteTable("CampainResults", "r1", "{'playerId':'u1','level':4,'win':false,'date':'2015-03-09T14:05:00.0000000','shipsUsed':[{'id':'s1','type':'gunner','level':1}]}");
		Load("Users", "Islands", "Boats", "Combats", "CampainResults", "Sessions");

		CSVBDDParser csv = engine.GetComponent<CSVBDDParser>();
		// Ten tables' worth of frames are not needed; twenty frames let the CSV coroutine write
		// every file.
		csv.StartCoroutine(csv.saveAllToCSV());
		EngineLoop.Frames(20);

		Assert.Empty(Debug.errors);
		string[] files = Directory.GetFiles(Path.Combine(dir, "CSVs")).Select(Path.GetFileName).OrderBy(f => f).ToArray();
		// Resources, Researches and Peasants are all split out of the Islands documents.
		Assert.Equal(new[] { "BoatsCSV.csv", "CampainResultsCSV.csv", "CombatsCSV.csv", "PeasantsCSV.csv", "ResearchesCSV.csv", "ResourcesCSV.csv", "UsersCSV.csv" }, files);
		string[] Lines(string f) => File.ReadAllLines(Path.Combine(dir, "CSVs", f + "CSV.csv"));
		// No used ships recorded: the alive attacker ships fill the columns; defenders alive only, up
		// to the lazer's tenth column. The tower and the submarine have no column.
		Assert.Equal("u1;Bob;u2;;;3;0;2;0;0;0;0;0;0;0;0;;5;1;0;0;0;0;0;0;0;0;1;09/03/2015 14:05:00;42;True;0;0;0;0;0;;", Lines("Combats")[1]);
		// Campaign row: player, level 4, the lost outcome, then the date and the count of gunners
		// used.
		Assert.Equal("u1;4;False;0;09/03/2015 14:05:00;0;0;1;", Lines("CampainResults")[1]);
		// One row per research, each with its level.
		Assert.Equal(new[] { "u1;goldMine;;3;0;0;", "u1;pierce;;1;0;0;" }, Lines("Researches").Skip(1));
		// Gold, mana and diamonds print without decimals.
		Assert.Equal("u1;500;200;50;", Lines("Resources")[1]);
		// The ships store no date, so the date column shows DateTime's default value.
		Assert.Equal(new[] { "u1;hero;h0;2;;0;0;True;01/01/0001 00:00:00;0;0;", "u1;gunner;s1;2;;0;0;True;01/01/0001 00:00:00;0;0;" }, Lines("Boats").Skip(1));
		Assert.StartsWith("u1;Bob;iOs;01/01/0001 00:00:00;;7;", Lines("Users")[1]);
		// The peasant's energy 80 and its work on the gold mine.
		Assert.Equal("u1;p1;80;0;goldMine;01/01/0001 00:00:00;", Lines("Peasants")[1]);
	}

	// ---- describe an extracted file ----

	[Fact]
	public void FileDefinitionGivesTheUserIdOrTheDateOfItsName() {
		// For Sessions the key is a user id, so userId is set and the date stays default.
		var sessions = new AnalyticsFileDef("BDD/Sessions/u7.json", AnalyticsEngine.BDDTables.Sessions, "u7", true);
		Assert.Equal(("u7", default(DateTime)), (sessions.userId, sessions.date));
		// For Combats the key is read as year-month-day-hour-minute-second into the date, and
		// userId is empty.
		var combats = new AnalyticsFileDef("BDD/Combats/2015-3-9-14-5-0.json", AnalyticsEngine.BDDTables.Combats, "2015-3-9-14-5-0", false);
		Assert.Equal((string.Empty, new DateTime(2015, 3, 9, 14, 5, 0), AnalyticsEngine.BDDTables.Combats), (combats.userId, combats.date, combats.table));
	}

	// ---- the cohort panel ----

	AnalyticsBoardCohort CohortPanel() {
		// Builds the cohort board and wires what it uses: the info form, the last-cohort row, a
		// template for saved rows, a table to hold them, Animation components on the panels, and
		// "Save" and "Saved" children under the success notice. One frame then lets the board
		// start.
		AnalyticsBoardCohort board = Scenes.Panel<AnalyticsBoardCohort>("CohortPanel");
		board.cohortInfos = Scenes.Panel<AnalyticsCohortInfos>("CohortInfos");
		board.lastCohort = Scenes.Panel<AnalyticsSavedCohort>("LastCohort");
		board.cohortSavedObject = Scenes.Panel<AnalyticsSavedCohort>("SavedCohortRow", true).gameObject;
		board.tableCohortSaved = (RectTransform)new GameObject("TableCohortSaved").transform;
		board.panelCohort.AddComponent<Animation>();
		board.cohortNotificationPanel.AddComponent<Animation>();
		// The notification panel starts hidden.
		board.cohortNotificationPanel.SetActive(false);
		new GameObject("Save").transform.SetParent(board.cohortNotificationSuccess.transform);
		new GameObject("Saved").transform.SetParent(board.cohortNotificationSuccess.transform);
		EngineLoop.Frame();
		return board;
	}

	void WriteUsers() {
		// Ranks 2, 3, 5 and 6 sit around the 3-to-5 bounds the tests use: u1 falls below, u4
		// above, and u2 and u3 inside.
		WriteTable("Users",
			"u1", "{'userDisplayName':'low','playerRank':2}",
			"u2", "{'userDisplayName':'mid','playerRank':3}",
			"u3", "{'userDisplayName':'top','playerRank':5}",
			"u4", "{'userDisplayName':'over','playerRank':6}");
		// Every user gets an island, because island filtering drops users without one.
		WriteTable("Islands", "u1", "{}", "u2", "{}", "u3", "{}", "u4", "{}");
	}

	[Fact]
	public void CohortFormRunsItsQueryKeepsTheMatchingUsersAndSavesTheLastCohort() {
		WriteUsers();
		AnalyticsBoardCohort board = CohortPanel();
		Assert.Equal("MyCohort", board.defaultNameField.text);
		board.cohortInfos.useKingLevel.isOn = true;
		board.cohortInfos.KingLevelMin.text = "3";
		board.cohortInfos.KingLevelMax.text = "5";

		// valid reads the form into the definition and runs the query over the loaded tables.
		board.valid();
		EngineLoop.Frames(30);

		// Ranks 3 and 5 are both kept, so the bounds are inclusive.
		Assert.Equal(new[] { "u2", "u3" }, engine.users.Select(u => u.userId).OrderBy(id => id));
		Assert.Equal((true, 3, 5), (engine.cohortDefinition.kingLevel, engine.cohortDefinition.startKingLevel, engine.cohortDefinition.endKingLevel));
		Assert.Equal("2 users found", board.userCount.text);
		Assert.Equal("2 users in current cohort", board.currentCohortCount.text);
		Assert.True(board.cohortNotificationSuccess.activeSelf);
		Assert.False(board.cohortNotificationFailure.activeSelf);
		// A query that finds users saves its definition as the last cohort.
		Assert.True(File.Exists(Path.Combine(engine.cohortDirectory, "SYSTEMLastCohort.xml")));
		// The loading panel is hidden again once the query is done.
		Assert.False(AnalyticsBoardManager.instance.panelLoading.gameObject.activeSelf);

		// The first opening closes itself once a query found users.
		EngineLoop.Seconds(0.4f);
		// 0.4 seconds after the query the panel has closed.
		Assert.False(board.panelCohort.activeSelf);
		Assert.Empty(Debug.errors);

		// A bound that is not a number is refused: the failure shows and the cohort stays.
		board.cohortInfos.KingLevelMax.text = "five";
		// The maximum "five" is not a number.
		board.valid();
		EngineLoop.Frames(30);
		// engine.users still holds the two users from the last good query.
		Assert.Equal(2, engine.users.Count);
		Assert.True(board.cohortNotificationFailure.activeSelf);
		Assert.False(AnalyticsBoardManager.instance.panelLoading.gameObject.activeSelf);
	}

	[Fact]
	public void CohortSavedUnderItsNameLoadsBackIntoTheForm() {
		AnalyticsBoardCohort board = CohortPanel();
		board.cohortInfos.useKingLevel.isOn = true;
		board.cohortInfos.KingLevelMin.text = "3";
		board.cohortInfos.useDevice.isOn = board.cohortInfos.Android.isOn = true;
		board.defaultNameField.text = "Kings";
		// Saves the definition under the name in the field.
		board.saveCurrentCohort();

		Assert.True(File.Exists(Path.Combine(engine.cohortDirectory, "Kings.xml")));
		AnalyticsSavedCohort row = board.allSavedCohort.Single();
		Assert.Equal("Kings", row.fileName);
		// The new row is parented to the saved-cohort table.
		Assert.Equal(board.tableCohortSaved, row.transform.parent);

		// Clears the form, so loading has something to restore.
		board.cohortInfos.useKingLevel.isOn = board.cohortInfos.useDevice.isOn = board.cohortInfos.Android.isOn = false;
		board.cohortInfos.KingLevelMin.text = string.Empty;
		board.defaultNameField.text = "other";
		// The name comes back at once; the toggles and fields take a few frames.
		row.loadCohort();
		Assert.Equal("Kings", board.defaultNameField.text);
		EngineLoop.Frames(3);
		Assert.True(board.cohortInfos.useKingLevel.isOn);
		Assert.Equal("3", board.cohortInfos.KingLevelMin.text);
		// The maximum was never set, so it loads back empty.
		Assert.Equal(string.Empty, board.cohortInfos.KingLevelMax.text);
		Assert.True(board.cohortInfos.useDevice.isOn && board.cohortInfos.Android.isOn);
	}

	[Fact]
	public void SavedCohortRowRenamesAndDeletesItsFile() {
		AnalyticsBoardCohort board = CohortPanel();
		board.defaultNameField.text = "Kings";
		board.saveCurrentCohort();
		AnalyticsSavedCohort row = board.allSavedCohort.Single();
		EngineLoop.Frame();
		Assert.Equal("Kings", row.title.text);

		// endEdit renames both the row and its file; only the new file remains.
		row.endEdit("Elite");
		Assert.Equal(("Elite", "Elite"), (row.fileName, row.title.text));
		Assert.Equal(new[] { "Elite.xml" }, Directory.GetFiles(engine.cohortDirectory, "*.xml").Select(Path.GetFileName));
		engine.loadAllCohortDef();
		// After a reload of all definitions, the renamed one carries the new name.
		Assert.Equal("Elite", engine.savedCohort.Single().cohortName);

		row.deleteCohort();
		EngineLoop.Frame();
		Assert.Empty(Directory.GetFiles(engine.cohortDirectory, "*.xml"));
		// Unity's == reports a destroyed object as equal to null, so the row itself was destroyed.
		Assert.True(row == null);
	}

	// ---- retention cell, acquisition bar, clock ----

	[Fact]
	public void RetentionCellHoverShowsOnlyItsPanel() {
		var board = new GameObject("Retention").AddComponent<AnalyticDisplayAFKAdv>();
		AnalyticsRetentionObj cellA = Scenes.Panel<AnalyticsRetentionObj>("CellA");
		AnalyticsRetentionObj cellB = Scenes.Panel<AnalyticsRetentionObj>("CellB");
		cellA.master = cellB.master = board;
		cellA.panel.SetActive(false);
		cellB.panel.SetActive(false);

		// Entering a cell shows its own panel and hides the other cell's panel under the same
		// master.
		cellA.OnPointerEnter(new UnityEngine.EventSystems.PointerEventData());
		Assert.True(cellA.panel.activeSelf);
		cellB.OnPointerEnter(new UnityEngine.EventSystems.PointerEventData());
		Assert.Equal((false, true), (cellA.panel.activeSelf, cellB.panel.activeSelf));
		// A late exit of the first cell leaves the second's panel.
		cellA.OnPointerExit(new UnityEngine.EventSystems.PointerEventData());
		Assert.True(cellB.panel.activeSelf);
		cellB.OnPointerExit(new UnityEngine.EventSystems.PointerEventData());
		// Its own exit hides the cell's panel.
		Assert.False(cellB.panel.activeSelf);
	}

	UAGraphObject Bar(int id) {
		// Each image starts 10 wide and 0 high; drawing sets the heights and leaves the width
		// alone.
		UAGraphObject bar = Scenes.Panel<UAGraphObject>("Bar" + id);
		bar.idGraph = id;
		foreach (Image image in new[] { bar.imAcquired, bar.imLost, bar.imReturning, bar.imUserLive, bar.imPayingLive }) {
			image.rectTransform.sizeDelta = new Vector2(10f, 0f);
		}
		return bar;
	}

	[Fact]
	public void AcquisitionBarsScaleToTheSharedMaximumAndShowTheirTooltip() {
		UAManager.instance.maxWidth = 300f;
		UAGraphObject first = Bar(1);
		// The shared maximum is the bar's first three values summed, 10 + 5 + 5 = 20; over a
		// height of 300 that is 15 per user, so 5 gives 75, 10 gives 150 and 4 gives 60.
		first.init(10, 5, 5, 0, 4);
		first.refresh();
		Assert.Equal(20f, UAManager.instance.currentMax);
		Assert.Equal((75f, 75f, 150f, 60f), (first.imLost.rectTransform.sizeDelta.y, first.imReturning.rectTransform.sizeDelta.y, first.imAcquired.rectTransform.sizeDelta.y, first.imPayingLive.rectTransform.sizeDelta.y));
		// The images stack: returning sits on lost at 75, and acquired sits on both at 150.
		Assert.Equal((75f, 150f), (first.imReturning.rectTransform.anchoredPosition.y, first.imAcquired.rectTransform.anchoredPosition.y));

		// A higher total raises the maximum and the first bar is drawn again at the new scale.
		Bar(2).init(20, 10, 10, 0, 0);
		// The second bar's 20 + 10 + 10 = 40 raises the maximum; the first bar is redrawn at 300 /
		// 40 = 7.5 per user, so its 5 lost give 37.5.
		Assert.Equal(40f, UAManager.instance.currentMax);
		Assert.Equal(37.5f, first.imLost.rectTransform.sizeDelta.y);
		// The width keeps the 10 it was given.
		Assert.Equal(10f, first.imLost.rectTransform.sizeDelta.x);

		first.toolBox = new GameObject("toolBox");
		new GameObject("Text").AddComponent<Text>().transform.SetParent(first.toolBox.transform);
		first.dateGraph = new DateTime(2015, 3, 9, 14, 0, 0);
		// The tool box is renamed after the bar id and shown; a second call hides it.
		first.showGraph();
		Assert.Equal(("1", true), (first.toolBox.name, first.toolBox.activeSelf));
		// Each count is wrapped in its own colour tag.
		Assert.Contains("Acquired : <color=#35DE77>10</color>\nReturning : <color=#52F7FF>5</color>\nPaying : <color=#D061E8>4</color>", first.toolBox.transform.Find("Text").GetComponent<Text>().text);
		first.showGraph();
		Assert.False(first.toolBox.activeSelf);
	}

	[Fact]
	public void ClockShowsTheHourWithDayAndNightColours() {
		ClockUA clock = Scenes.Panel<ClockUA>("Clock");
		clock.clock = new GameObject("Face").AddComponent<Image>();
		clock.hourTick = (RectTransform)new GameObject("Hour").transform;
		clock.minuteTick = (RectTransform)new GameObject("Minute").transform;
		clock.hourDay = 7;
		clock.hourNight = 20;
		clock.dayColor = Color.yellow;
		clock.nightColor = Color.blue;

		// 15:30 falls between the day hour 7 and the night hour 20. The hands turn as negative
		// angles: 15 × 30 = 450, and −450 wraps to 270; 30 × 6 = 180 for the minutes. The half
		// hour leaves the hour hand on the whole hour.
		clock.processHour(new DateTime(2015, 3, 9, 15, 30, 0));
		Assert.Equal(Color.yellow, clock.clock.color);
		Assert.Equal(270f, clock.hourTick.localEulerAngles.z, 3);
		Assert.Equal(180f, clock.minuteTick.localEulerAngles.z, 3);

		// The night hour itself already counts as night.
		clock.processHour(new DateTime(2015, 3, 9, 20, 0, 0));
		Assert.Equal(Color.blue, clock.clock.color);
		// 6:59 comes before the day hour, so it is still night.
		clock.processHour(new DateTime(2015, 3, 9, 6, 59, 0));
		Assert.Equal(Color.blue, clock.clock.color);
	}

	// ---- the rules the cohorts rest on ----

	static User UserOf(string id, DatabaseObject dbo) {
		User user = new User(dbo);
		user.userId = id;
		return user;
	}

	/// <summary>
	/// Starts from a copy of all, so a filter's removals never touch the caller's list. The
	/// definition is new, so only what set turns on applies.
	/// </summary>
	string[] Keep(List<User> all, Action<CohortDefinition> set, Action sort) {
		engine.users = new List<User>(all);
		engine.cohortDefinition = new CohortDefinition();
		set(engine.cohortDefinition);
		sort();
		// Ids come back in the list's order after filtering.
		return engine.users.Select(u => u.userId).ToArray();
	}

	[Fact]
	public void UserFiltersKeepTheUsersWithinTheirInclusiveBounds() {
		var all = new List<User> {
			UserOf("a", new DatabaseObject().Set("pvpCombatCount", 5).Set("userOS", "Android").Set("playerRank", 3).Set("playerLevel", 4).Set("powerForce", 10.5f)
				.Set("maxCampainLevel", 12).Set("tutoStep", 18).Set("accountCreationDate", new DateTime(2015, 1, 1, 23, 0, 0)).Set("lastConnection", new DateTime(2015, 6, 1))
				.Set("usedItems", Array(new DatabaseObject().Set("id", "diamondpack1").Set("quantity", 2)))),
			UserOf("b", new DatabaseObject().Set("pvpCombatCount", 6).Set("userOS", "iOs").Set("playerRank", 6).Set("playerLevel", 5).Set("powerForce", 20f)
				.Set("maxCampainLevel", 13).Set("tutoStep", 10).Set("accountCreationDate", new DateTime(2015, 1, 2)).Set("lastConnection", new DateTime(2015, 7, 1))
				.Set("usedItems", Array(new DatabaseObject().Set("id", "diamondpack2").Set("quantity", 1)))),
			UserOf("c", new DatabaseObject().Set("userOS", "Editor")),
		};
		Action sort = engine.sortUsersByCohortDefinition;
		// With no filter turned on, every user stays.
		Assert.Equal(new[] { "a", "b", "c" }, Keep(all, cd => { }, sort));
		// Bounds 0 to 5: a's 5 is kept, b's 6 is not, and c has no count and is kept.
		Assert.Equal(new[] { "a", "c" }, Keep(all, cd => { cd.battle = true; cd.startBattle = 0; cd.endBattle = 5; }, sort));
		// An end one second before midnight still keeps a's creation at 23:00.
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.creation = true; cd.startCreation = new DateTime(2015, 1, 1); cd.endCreation = new DateTime(2015, 1, 1, 23, 59, 59); }, sort));
		// b's last connection on the start bound is kept, while a's falls before it.
		Assert.Equal(new[] { "b" }, Keep(all, cd => { cd.lastConnect = true; cd.startLastConnect = new DateTime(2015, 7, 1); cd.endLastConnect = new DateTime(2016, 1, 1); }, sort));
		// "Editor" matches neither device, so c is left out.
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.devices = true; cd.androidDevice = true; }, sort));
		Assert.Equal(new[] { "a", "b" }, Keep(all, cd => { cd.devices = true; cd.androidDevice = cd.iOSDevice = true; }, sort));
		// Devices on with no OS ticked keeps nobody.
		Assert.Equal(new string[0], Keep(all, cd => { cd.devices = true; }, sort));
		// Bounds 4 to 6 keep b's rank 6 and leave out a's 3.
		Assert.Equal(new[] { "b" }, Keep(all, cd => { cd.kingLevel = true; cd.startKingLevel = 4; cd.endKingLevel = 6; }, sort));
		// a's 10.5 falls between 10 and 11.
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.powerForce = true; cd.startPowerForce = 10; cd.endPowerForce = 11; }, sort));
		// The town level is read from playerLevel: a's 4 is kept, b's 5 and c's 0 are not.
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.townLevel = true; cd.startTownLevel = 1; cd.endTownLevel = 4; }, sort));
		// Payers only, by items bought: c bought nothing, even with a range from 0.
		Assert.Equal(new[] { "a", "b" }, Keep(all, cd => { cd.onlyPayers = true; cd.startLeastTime = 0; }, sort));
		// Bounds 2 to 2 keep a, who bought 2, and leave out b, who bought 1.
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.onlyPayers = true; cd.startLeastTime = 2; cd.endLeastTime = 2; }, sort));
		// b's 13 meets the start; a's 12 and c's nothing do not.
		Assert.Equal(new[] { "b" }, Keep(all, cd => { cd.campaignLevel = true; cd.startCampaignLevel = 13; }, sort));
		// a's 18 and b's 10 reach the minimum of 10; c has none.
		Assert.Equal(new[] { "a", "b" }, Keep(all, cd => { cd.minimumTutoStep = true; cd.minimumTutoStepValue = 10; }, sort));
	}

	[Fact]
	public void IslandFiltersReadBuildingLevelsAndWorkersAndLeaveOutUsersWithoutAnIsland() {
		// c has no island entry.
		var all = new List<User> { UserOf("a", new DatabaseObject()), UserOf("b", new DatabaseObject()), UserOf("c", new DatabaseObject()) };
		engine.userIslands = new List<UserIsland> {
			new UserIsland("a", new DatabaseObject()
				.Set("researches", Array(new DatabaseObject().Set("id", "goldMine").Set("researchLevel", 3), new DatabaseObject().Set("id", "manaMine").Set("researchLevel", 1)))
				.Set("peasants", Array(new DatabaseObject().Set("id", "p1"), new DatabaseObject().Set("id", "p2")))),
			new UserIsland("b", new DatabaseObject().Set("researches", Array(new DatabaseObject().Set("id", "goldMine").Set("researchLevel", 5)))),
		};
		Action sort = engine.sortIslandByCohortDefinition;
		// With no filter turned on, every user stays, even c without an island.
		Assert.Equal(new[] { "a", "b", "c" }, Keep(all, cd => { }, sort));
		// The gold mine with its default bounds keeps a's level 3 and b's 5, and drops c, which
		// has no island.
		Assert.Equal(new[] { "a", "b" }, Keep(all, cd => { cd.goldMine = true; }, sort));
		// An end of 4 leaves out b's level 5.
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.goldMine = true; cd.endgoldminelevel = 4; }, sort));
		// b has no mana well: level 0, below the default 1.
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.manaWell = true; }, sort));
		// Bounds 0 to 1: b has no peasants, a has 2.
		Assert.Equal(new[] { "b" }, Keep(all, cd => { cd.workers = true; cd.startWorker = 0; cd.endWorker = 1; }, sort));
	}

	static Session SessionOf(string user, DateTime date, string device, string country, int version, params ActionSession.Actions[] actions) {
		var array = new DatabaseArray();
		// Each action is stored under its enum name.
		foreach (ActionSession.Actions action in actions) array.Add(new DatabaseObject().Set("action", action.ToString()));
		return new Session(new DatabaseObject().Set("userId", user).Set("date", date).Set("deviceModel", device).Set("countryCode", country)
			.Set("gameVersion", version).Set("actions", array));
	}

	[Fact]
	public void SessionFiltersReadTheSessionsInDateOrderAndLeaveOutUsersWithoutSessions() {
		var all = new List<User> { UserOf("a", new DatabaseObject()), UserOf("b", new DatabaseObject()), UserOf("c", new DatabaseObject()) };
		var day = new DateTime(2015, 1, 1);
		engine.sessionsPerUser = new Dictionary<string, List<Session>> {
			// Listed out of order: the third session comes first.
			{ "a", new List<Session> {
				SessionOf("a", day.AddDays(4), "iPhone7,2", "US", 110, ActionSession.Actions.facebookConnection),
				SessionOf("a", day, "iPhone7,2", "US", 100, ActionSession.Actions.Connection),
				SessionOf("a", day.AddDays(2), "iPhone7,2", "FR", 110, ActionSession.Actions.ItemBought, ActionSession.Actions.BoatLost, ActionSession.Actions.BoatLost) } },
			{ "b", new List<Session> {
				SessionOf("b", day.AddDays(1), "SM-G900", "DE", 100, ActionSession.Actions.BoatLost, ActionSession.Actions.facebookConnection, ActionSession.Actions.ItemBought) } },
		};
		// With no filter turned on, every user stays, even c without sessions.
		Action sort = engine.sortSessionByCohortDefinition;
		Assert.Equal(new[] { "a", "b", "c" }, Keep(all, cd => { }, sort));
		// Once a's sessions are in date order, its purchase two days in falls in the window; b's
		// purchase after one day does not.
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.firstPurchase = true; cd.startFirstPurchase = day.AddDays(2); cd.endFirstPurchase = day.AddDays(3); }, sort));
		// Entries as the form leaves them (" us" after a round trip): trimmed, any case.
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.country = true; cd.allCountry = new List<string> { "XX", " us" }; }, sort));
		// "sm-g900" matches b's "SM-G900" regardless of case.
		Assert.Equal(new[] { "b" }, Keep(all, cd => { cd.deviceName = true; cd.allDeviceName = new List<string> { "sm-g900" }; }, sort));
		Assert.Equal(new[] { "b" }, Keep(all, cd => { cd.facebook = true; cd.startFacebookLog = 1; cd.endFacebookLog = 1; }, sort));
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.facebook = true; cd.startFacebookLog = 3; }, sort));
		// a lost two boats in one session; b lost one.
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.loseBoat = true; cd.startLosingBoat = 2; cd.endLosingBoat = 2; }, sort));
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.ships = true; cd.startShips = 2; }, sort));
		// With its default bounds the ships filter keeps both users with sessions and drops c.
		Assert.Equal(new[] { "a", "b" }, Keep(all, cd => { cd.ships = true; }, sort));
		// The last session's version.
		Assert.Equal(new[] { "a" }, Keep(all, cd => { cd.gameVersion = true; cd.startgameversion = 105; }, sort));
	}

	[Fact]
	public void SuppressingKeepsOnlyTheCohortUsersData() {
		// Only a is in the cohort; the rest of the data also belongs to x.
		engine.users = new List<User> { UserOf("a", new DatabaseObject()) };
		engine.userIslands = new List<UserIsland> { new UserIsland("a", new DatabaseObject()), new UserIsland("x", new DatabaseObject()) };
		engine.combats = new List<Combat> { new Combat(new DatabaseObject().Set("attacker", "x").Set("date", DateTime.Now), true), new Combat(new DatabaseObject().Set("attacker", "a").Set("date", DateTime.Now), true) };
		engine.campainResults = new List<CampainResults> { new CampainResults(new DatabaseObject().Set("playerId", "x")) };
		var boats = new AnalyticsBoats(new DatabaseObject());
		boats.userId = "x";
		engine.boats = new List<AnalyticsBoats> { boats };
		engine.sessionsPerUser = new Dictionary<string, List<Session>> { { "a", new List<Session>() }, { "x", new List<Session>() } };

		// Every list is cut down to the users left in engine.users: x's island, combat, campaign
		// result, boats and sessions all go.
		engine.suppressNotCohortedDatas();
		Assert.Equal(new[] { "a" }, engine.userIslands.Select(i => i.userId));
		Assert.Equal(new[] { "a" }, engine.combats.Select(c => c.attacker));
		Assert.Empty(engine.campainResults);
		Assert.Empty(engine.boats);
		Assert.Equal(new[] { "a" }, engine.sessionsPerUser.Keys);
	}

	[Fact]
	public void SavedCohortNamesNumberWithoutOverwriteAndRenamesKeepTakenNames() {
		engine.saveCohortDef("Mine", false);
		// A second save of "Mine" without overwrite is given the name "Mine (2)".
		engine.saveCohortDef("Mine", false);
		Assert.Equal("Mine (2)", engine.cohortDefinition.cohortName);
		// With overwrite, "Mine (2)" is saved again under the same name.
		engine.saveCohortDef("Mine (2)", true);
		// The automatic save leaves the form on the cohort it edits.
		engine.saveCohortDef(AnalyticsEngine.lastCohortName, true);
		Assert.Equal("Mine (2)", engine.cohortDefinition.cohortName);

		engine.loadAllCohortDef();
		engine.loadLastCohort();
		// Ordered by length only so the comparison has a fixed order.
		Assert.Equal(new[] { "Mine", "Mine (2)" }, engine.savedCohort.Select(c => c.cohortName).OrderBy(n => n.Length));
		Assert.Equal(AnalyticsEngine.lastCohortName, engine.lastCohort.cohortName);

		// Renaming onto a taken name keeps the old name.
		Assert.Equal("Mine", engine.saveMoveDef("Mine", "Mine (2)"));
		// An empty new name also keeps the old name.
		Assert.Equal("Mine", engine.saveMoveDef("Mine", string.Empty));
		// A free name is taken, and the form's definition follows it.
		Assert.Equal("Yours", engine.saveMoveDef("Mine (2)", "Yours"));
		Assert.Equal("Yours", engine.cohortDefinition.cohortName);
		// Removes the file saved as "Mine".
		engine.deleteMoveDef("Mine");
		engine.loadAllCohortDef();
		Assert.Equal(new[] { "Yours" }, engine.savedCohort.Select(c => c.cohortName));
	}

	[Fact]
	public void QueryFindingNobodyShowsTheFailureAndKeepsThePanelOpen() {
		WriteUsers();
		AnalyticsBoardCohort board = CohortPanel();
		board.cohortInfos.useKingLevel.isOn = true;
		// No user reaches rank 50.
		board.cohortInfos.KingLevelMin.text = "50";
		board.valid();
		EngineLoop.Frames(15);
		EngineLoop.Seconds(0.4f);

		Assert.Empty(engine.users);
		Assert.True(board.cohortNotificationFailure.activeSelf);
		Assert.False(board.cohortNotificationSuccess.activeSelf);
		// No last-cohort file is saved when nobody matches.
		Assert.False(File.Exists(Path.Combine(engine.cohortDirectory, "SYSTEMLastCohort.xml")));
		// The panel stays open after the 0.4 seconds that close it on a success.
		Assert.True(board.panelCohort.activeSelf);
	}

	[Fact]
	public void TablesWithoutAnExtractedFileAreReadFromBigDB() {
		db.Put("Users", "u1", new DatabaseObject().Set("playerRank", 4).Set("lastConnection", new DateTime(2015, 1, 1)));
		db.Put("Users", "u2", new DatabaseObject().Set("lastConnection", new DateTime(2015, 1, 2)));
		db.Put("Sessions", "s1", new DatabaseObject().Set("userId", "u1").Set("date", new DateTime(2015, 1, 1)));
		db.Put("Sessions", "s2", new DatabaseObject().Set("userId", "u1").Set("date", new DateTime(2015, 1, 3)));
		db.Put("Islands", "u2", new DatabaseObject());
		// No JSON files exist under dir, so each table is read from the shared database.
		Load("Users", "Sessions", "Islands");

		Assert.Equal(new[] { "u1", "u2" }, engine.users.Select(u => u.userId).OrderBy(id => id));
		// Sessions are grouped under their user's id.
		Assert.Equal(new[] { "s1", "s2" }, engine.sessionsPerUser["u1"].Select(se => se.sessionId).OrderBy(id => id));
		// Only u2 has an island document.
		Assert.Equal(new[] { "u2" }, engine.userIslands.Select(i => i.userId));
	}

	public class CountingBoard : AnalyticsBoardResult {
		public int reloads;
		/// <summary>
		/// Counts each reload, runs the base reload to its end, then sets loaded.
		/// </summary>
		public override IEnumerator reload() {
			reloads++;
			yield return StartCoroutine(base.reload());
			loaded = true;
		}
	}

	[Fact]
	public void ClosingTheCohortOnANewCohortReloadsTheBoardsOnScreen() {
		CountingBoard shown = new GameObject("Shown").AddComponent<CountingBoard>();
		CountingBoard hidden = new GameObject("Hidden").AddComponent<CountingBoard>();
		hidden.gameObject.SetActive(false);
		AnalyticsBoardManager.instance.boards.AddRange(new AnalyticsBoardResult[] { shown, hidden });

		// With true, no board reloads.
		AnalyticsBoardManager.instance.cohortClosed(true);
		EngineLoop.Frames(3);
		Assert.Equal((0, 0), (shown.reloads, hidden.reloads));
		// With false, the active board reloads and the inactive one is skipped.
		AnalyticsBoardManager.instance.cohortClosed(false);
		EngineLoop.Frames(3);
		Assert.Equal((1, 0, true), (shown.reloads, hidden.reloads, shown.loaded));
		Assert.False(AnalyticsBoardManager.instance.panelLoading.gameObject.activeSelf);
	}

	// ---- the boards fed by a cohort run ----

	// The panel's query of the kings of level 3 to 5 (mid and top); the panel closes on it and the
	// boards reload.
	void RunCohort() {
		AnalyticsBoardCohort board = CohortPanel();
		board.cohortInfos.useKingLevel.isOn = true;
		board.cohortInfos.KingLevelMin.text = "3";
		board.cohortInfos.KingLevelMax.text = "5";
		board.valid();
		EngineLoop.Frames(30);
		// Half a second past the query lets the panel close and the boards reload.
		EngineLoop.Seconds(0.5f);
		Assert.Empty(Debug.errors);
	}

	[Fact]
	public void ACohortRunFillsTheBattleAndArmyBoards() {
		WriteUsers();
		// Overwrites the Islands file from WriteUsers with u2 alone, at harbour level 3.
		WriteTable("Islands", "u2", "{'researches':[{'id':'harbour','researchLevel':3}]}");
		// u2 owns one live gunner.
		WriteTable("Boats", "u2", "{'ships':[{'type':'gunner','level':1,'alive':true}]}");
		// The only combat: u2 wins with a level-31 hero.
		WriteTable("Combats", "c1", "{'attacker':'u2','date':'2015-03-09T14:05:00.0000000','attackerShips':[{'type':'hero','level':31}],'outcome':{'win':true}}");
		AnalyticsCharts.Install();
		AnalyticDisplayBattle battle = Scenes.Panel<AnalyticDisplayBattle>("Battle");
		AnalyticsBoardManager.instance.boards.Add(battle);
		AnalyticDisplayBoats army = AnalyticsBoardsTests.BoatsBoard();

		RunCohort();
		// One combat, won, puts 100.00 on the bar labelled 31.
		Assert.Equal("100.00", AnalyticsCharts.Bars(battle.GetComponentsInChildren<AnalyticsGraphicStandard>()[0]).First(b => b.xText.text == "31").valueText.text);
		// The gunner's view: one at harbour level 3.
		army.displayGraph(army.tableButton.transform.Find("1").gameObject);
		// After two tenths of a second, the third row of the graph shows its note.
		EngineLoop.Seconds(0.2f);
		Assert.Equal("1", army.tableGraph.transform.GetChild(2).Find("Note/Text").GetComponent<Text>().text);
	}

	[Fact]
	public void AUserWithoutSessionsLeavesTheSummaryComputed() {
		WriteUsers();
		// Only u2 has a session: one worker bought, with 40 as its second value.
		WriteTable("Sessions", "s1", "{'userId':'u2','date':'2015-03-09T14:05:00.0000000','actions':[{'action':'WorkerBought','actionValues':['w1','40']}]}");
		AnalyticDisplayDefaut summary = Scenes.Panel<AnalyticDisplayDefaut>("Diamonds");
		AnalyticsBoardManager.instance.boards.Add(summary);

		RunCohort();
		// u3 is in the cohort but has no sessions, so it has no entry, and the summary must still
		// be built.
		Assert.False(engine.sessionsPerUser.ContainsKey("u3"));
		// The summary line gives one worker bought at 40.
		Assert.Contains("\nWorker bought;1;40\n", summary.text.text);
	}
}
