/*
 * Fills the AnalyticsEngine singleton's lists of users, sessions, islands, boats, combats and
 * campaign results by hand, then wires or loads each board and reads back the text, bars and rows
 * it draws. The helpers build the engine's records from DatabaseObject documents, so each test
 * sets only the fields its board reads. Most tests go through Reload, which registers the board
 * with AnalyticsBoardManager, calls cohortClosed(false), runs ten frames and checks that loading
 * ended with no logged error. Boards not in the scene are assembled with Build and Row, and are
 * activated only once every field they use is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The analytics boards 1 to 9, each reloaded by AnalyticsBoardManager (or its own button) on users,
// sessions and records made here, as the cohort leaves them in AnalyticsEngine.
public class AnalyticsBoardsTests : Scene
{
	/// <summary>
	/// Fixed data day set on the engine; every record date in these tests is an offset from it, so
	/// day counts and ages have a known reference.
	/// </summary>
	static readonly DateTime Day = new DateTime(2015, 3, 20);
	readonly AnalyticsEngine engine;

	/// <summary>
	/// Loads the administration scene, lets it run three frames, installs the chart prefabs and
	/// pins the data day, all before any board is loaded.
	/// </summary>
	public AnalyticsBoardsTests() {
		Scenes.Administration();
		EngineLoop.Frames(3);
		AnalyticsCharts.Install();
		engine = AnalyticsEngine.instance;
		engine.dataDay = Day;
	}

	/// <summary>
	/// Strings are added as strings and every other item is cast to DatabaseObject, so an item of
	/// any other type throws InvalidCastException.
	/// </summary>
	static DatabaseArray Array(params object[] items) {
		var array = new DatabaseArray();
		foreach (object item in items) {
			if (item is string) array.Add((string)item); else array.Add((DatabaseObject)item);
		}
		return array;
	}

	/// <summary>
	/// A ship document with type, level and alive; alive defaults to true, so only dead ships need
	/// the third argument.
	/// </summary>
	static DatabaseObject ShipDoc(string type, int level, bool alive = true) {
		return new DatabaseObject().Set("type", type).Set("level", level).Set("alive", alive);
	}

	/// <summary>
	/// A session action: its name, its time in seconds from the session start (the monetization
	/// test's 120 is two minutes), and its values as a string array.
	/// </summary>
	static DatabaseObject Act(string action, float time, params string[] values) {
		return new DatabaseObject().Set("action", action).Set("time", time).Set("actionValues", Array(values));
	}

	/// <summary>
	/// The user id is set on the object rather than in the document; it is the id the other helpers
	/// key their records by.
	/// </summary>
	User AddUser(string id, DatabaseObject doc) {
		User user = new User(doc);
		user.userId = id;
		engine.users.Add(user);
		return user;
	}

	/// <summary>
	/// Creates the user's list on its first session; endDate is date plus the given minutes, so 10
	/// gives a ten-minute session.
	/// </summary>
	void AddSession(string userId, DateTime date, float minutes, params DatabaseObject[] actions) {
		if (!engine.sessionsPerUser.ContainsKey(userId)) engine.sessionsPerUser[userId] = new List<Session>();
		engine.sessionsPerUser[userId].Add(new Session(new DatabaseObject().Set("userId", userId).Set("date", date)
			.Set("endDate", date.AddMinutes(minutes)).Set("actions", Array(actions))));
	}

	/// <summary>
	/// The island's harbour research is at the given level, and it holds the given number of
	/// workers with ids p0, p1 and so on; zero gives an empty workers array.
	/// </summary>
	void AddIsland(string userId, int harbour, int peasants = 0) {
		var workers = new DatabaseArray();
		for (int i = 0; i < peasants; i++) workers.Add(new DatabaseObject().Set("id", "p" + i));
		engine.userIslands.Add(new UserIsland(userId, new DatabaseObject().Set("peasants", workers)
			.Set("researches", Array(new DatabaseObject().Set("id", "harbour").Set("researchLevel", harbour)))));
	}

	/// <summary>
	/// The user id is set on the record, since the boats document itself carries none.
	/// </summary>
	void AddBoats(string userId, params DatabaseObject[] ships) {
		AnalyticsBoats boats = new AnalyticsBoats(new DatabaseObject().Set("ships", Array(ships)));
		boats.userId = userId;
		engine.boats.Add(boats);
	}

	/// <summary>
	/// Ten frames give the board's loading time to finish; the board must then report loaded with
	/// nothing in Debug.errors.
	/// </summary>
	static void Reload(AnalyticsBoardResult board) {
		AnalyticsBoardManager.instance.boards.Add(board);
		AnalyticsBoardManager.instance.cohortClosed(false);
		EngineLoop.Frames(10);
		Assert.True(board.loaded);
		Assert.Empty(Debug.errors);
	}

	/// <summary>
	/// All standard charts under the board in hierarchy order, the order the tests index them by.
	/// </summary>
	static List<AnalyticsGraphicStandard> Charts(Component board) => board.GetComponentsInChildren<AnalyticsGraphicStandard>().ToList();

	/// <summary>
	/// First throws when no active bar has the label x, so a missing column fails the test rather
	/// than reading a wrong bar.
	/// </summary>
	static string Bar(AnalyticsGraphicStandard chart, string x) => AnalyticsCharts.Bars(chart).First(b => b.xText.text == x).valueText.text;

	// An inactive object with Text children ("Note/Text" nests): a row template of a board.
	static GameObject Row(string name, Transform parent, params string[] texts) {
		// Starts inactive, so only the copies a board makes from it show up as active rows.
		GameObject row = new GameObject(name);
		row.SetActive(false);
		row.transform.SetParent(parent);
		foreach (string path in texts) {
			Transform at = row.transform;
			foreach (string part in path.Split('/')) {
				// Reuses a segment made by an earlier path, so paths with a common prefix share
				// one parent; only each path's last segment gets a Text.
				Transform next = at.Find(part) ?? new GameObject(part).transform;
				next.SetParent(at);
				at = next;
			}
			at.gameObject.AddComponent<Text>();
		}
		return row;
	}

	/// <summary>
	/// The fill is 100 units tall, so a fill height divided by 100 gives the gauge's value.
	/// </summary>
	static AnalyticsJaugeColored Gauge(GameObject row) {
		AnalyticsJaugeColored gauge = row.AddComponent<AnalyticsJaugeColored>();
		gauge.foreground = new GameObject("Fill").AddComponent<Image>();
		gauge.foreground.transform.SetParent(row.transform);
		gauge.foreground.rectTransform.sizeDelta = new Vector2(10f, 100f);
		return gauge;
	}

	// ---- leavers ----

	[Fact]
	public void LeaversBoardCountsTutorialLeaversAmongAllUsers() {
		// Three users against a seven-day limit: a stopped at tutorial step 5 ten days ago, b
		// played yesterday, and c reached step 18 but has been away twenty days; the expected
		// 33.33 % is one user in three.
		AddUser("a", new DatabaseObject().Set("tutoStep", 5).Set("lastConnection", Day.AddDays(-10)));
		AddUser("b", new DatabaseObject().Set("tutoStep", 18).Set("lastConnection", Day.AddDays(-1)));
		AddUser("c", new DatabaseObject().Set("tutoStep", 18).Set("lastConnection", Day.AddDays(-20)).Set("maxCampainLevel", 2).Set("playerRank", 4));
		AnalyticDisplayAFK board = Scenes.Panel<AnalyticDisplayAFK>("Leavers");
		board.leaversDays.text = "7";

		Reload(board);

		List<AnalyticsGraphicStandard> charts = Charts(board);
		Assert.Contains("Total lost users : <color=#FFCC00>33.33 % users", charts[0].titleGraph.text);
		// Step 5 is slot 6; the 19 slots compress by pairs, which keeps the even ones.
		Assert.Equal("1.00", Bar(charts[0], "6"));
		// Only c has a campaign level and a king rank, so each of these charts holds one user, at
		// level 2 and at rank 4.
		Assert.Equal(("Campain level of leavers", "1.00"), (charts[1].titleGraph.text, Bar(charts[1], "2")));
		Assert.Equal(("King level of leavers", "1.00"), (charts[3].titleGraph.text, Bar(charts[3], "4")));
	}

	// ---- cohort retention ----

	[Fact]
	public void RetentionGridShowsEveryCohortWithItsReturnRateAndTheWeightedAverage() {
		// The cohort starts five days before the data day: u1 and u2 are created on its first day,
		// u3 two days later.
		engine.cohortDefinition.creation = true;
		engine.cohortDefinition.startCreation = Day.AddDays(-5);
		AddUser("u1", new DatabaseObject().Set("accountCreationDate", Day.AddDays(-5).AddHours(1)));
		// u1 comes back the next day while u2 plays only on its creation day, so the first
		// cohort's next-day return is 1 of 2, the expected 50.0 %.
		AddSession("u1", Day.AddDays(-5).AddHours(2), 5f);
		AddSession("u1", Day.AddDays(-4).AddHours(3), 5f);
		AddUser("u2", new DatabaseObject().Set("accountCreationDate", Day.AddDays(-5).AddHours(2)));
		AddSession("u2", Day.AddDays(-5).AddHours(3), 5f);
		// The newest cohort.
		AddUser("u3", new DatabaseObject().Set("accountCreationDate", Day.AddDays(-3)));
		AddSession("u3", Day.AddDays(-3).AddHours(1), 5f);

		GameObject go;
		AnalyticDisplayAFKAdv board = Build<AnalyticDisplayAFKAdv>("Retention", out go);
		go.AddComponent<VerticalLayoutGroup>();
		// One goal of 30 and one tracked day, 1, so each row has a single retention cell, the
		// next-day return.
		board.allGoals = new List<InputField> { new GameObject("Goal").AddComponent<InputField>() };
		board.allGoals[0].text = "30";
		board.allDays = new List<InputField> { new GameObject("Day").AddComponent<InputField>() };
		board.allDays[0].text = "1";
		board.lineGoal = new GameObject("LineGoal");
		board.lineDays = new GameObject("LineDays");
		board.jetlagText = new GameObject("Jetlag").AddComponent<InputField>();
		board.colorRetention = new List<Color> { Color.green, Color.cyan, Color.yellow, Color.magenta, Color.red, Color.grey };
		Transform table = new GameObject("Table").transform;
		table.SetParent(go.transform);
		// The row template holds the cohort label and one retention cell; it stays as the table's
		// child 0.
		board.lineRetention = Row("Line", table, "CohortText");
		board.lineRetention.AddComponent<LayoutElement>();
		Scenes.Panel<AnalyticsRetentionObj>("CohortColor").transform.SetParent(board.lineRetention.transform);
		board.averagePanel = new GameObject("Averages").transform;
		board.averageObject = Row("Average", board.averagePanel, "Text");
		go.SetActive(true);

		board.reloadButton();
		EngineLoop.Frames(10);

		// Child 0 is the inactive template, so the drawn rows start at index 1.
		List<Transform> rows = Enumerable.Range(1, table.childCount - 1).Select(i => table.GetChild(i)).ToList();
		string Cell(Transform row) => row.GetComponentsInChildren<AnalyticsRetentionObj>().Single().panelText.text;
		Assert.Equal(new[] { "15/03\n(2 users)", "17/03\n(1 users)" }, rows.Select(r => r.Find("CohortText").GetComponent<Text>().text));
		// u3 never returns; its cell reads 0% with no decimal.
		Assert.Equal(new[] { "50.0 %", "0%" }, rows.Select(Cell));
		Assert.Equal(Color.green, rows[0].GetComponentsInChildren<AnalyticsRetentionObj>().Single().image.color);
		// The average weighs by users, not cohorts: 1 return out of 3 users gives 33.3 %, where
		// averaging 50 and 0 would give 25. The panel's child 0 is the template.
		Assert.Equal("33.3 %", board.averagePanel.GetChild(1).GetChild(0).GetComponent<Text>().text);
		Assert.True(board.loaded);

		// No user in the cohort: the board loads with no row.
		engine.users.Clear();
		// The sessions are left in place; the users alone are cleared, leaving only the template
		// in the table.
		board.reloadButton();
		EngineLoop.Frames(10);
		Assert.Equal((true, 1), (board.loaded, table.childCount));
	}

	// ---- battles by king level ----

	[Fact]
	public void BattleBoardGivesTheWinRatioOfEachHeroLevelAndAddsAPlayersCharts() {
		// Two attacks won, one lost, and a defence won (the attacker lost).
		foreach ((bool attack, bool win) in new[] { (true, true), (true, true), (true, false), (false, false) }) {
			// Every combat has the same attacker with a level 31 hero, so all of them fall in the
			// level 31 column; the second Combat argument marks an attack or a defence. Three of
			// the four count as wins, the 75.00, and the fourth as the 25.00.
			engine.combats.Add(new Combat(new DatabaseObject().Set("attackerName", "Bob").Set("date", Day)
				.Set("attackerShips", Array(ShipDoc("hero", 31), ShipDoc("light", 2))).Set("outcome", new DatabaseObject().Set("win", win)), attack));
		}
		AnalyticDisplayBattle board = Scenes.Panel<AnalyticDisplayBattle>("Battle");

		Reload(board);

		List<AnalyticsGraphicStandard> charts = Charts(board);
		// Seven charts for the general average; choosing a player adds seven more.
		Assert.Equal(7, charts.Count);
		Assert.StartsWith("Winning ratio By Level ( General Average )", charts[0].titleGraph.text);
		Assert.Equal(("75.00", "75.00", "25.00"), (Bar(charts[0], "31"), Bar(charts[1], "31"), Bar(charts[2], "31")));

		// The chosen name has no combat, so the first of the added charts draws no active bar.
		board.OnUserNameChange("Ann");
		EngineLoop.Frames(3);
		Assert.Equal(14, Charts(board).Count);
		Assert.Empty(AnalyticsCharts.Bars(Charts(board)[7]));
		// The next reload starts again from the general average.
		AnalyticsBoardManager.instance.cohortClosed(false);
		EngineLoop.Frames(10);
		Assert.Equal(7, Charts(board).Count);
	}

	// ---- army per harbour level ----

	// The army board as the scene holds it, with a prefab for each boat type.
	internal static AnalyticDisplayBoats BoatsBoard() {
		GameObject go;
		AnalyticDisplayBoats board = Build<AnalyticDisplayBoats>("Boats", out go);
		board.boatManager = new GameObject("BoatsManager").AddComponent<BoatsManager>();
		// One ShipData per ShipType, named after the type and with a sprite named icon plus the
		// type, which the tests read back from the board's images.
		foreach (Ship.ShipType type in Enum.GetValues(typeof(Ship.ShipType))) {
			ShipData data = new GameObject(type.ToString()).AddComponent<ShipData>();
			data.ship = new Ship { type = type };
			data.shipIcon = new Sprite { name = "icon" + type };
			board.boatManager.gameBoats.Add(data.gameObject);
		}
		board.buttonShip = Row("ShipButton", go.transform);
		board.buttonShip.AddComponent<Image>();
		board.tableButton = new GameObject("ShipButtons");
		board.buttonLevel = Row("LevelButton", go.transform, "Level");
		board.tableButtonHarbour = new GameObject("LevelButtons");
		// The per-level row template: its Note/Text holds the number the tests read and its gauge
		// the fill.
		board.graphObject = Row("LevelRow", go.transform, "level", "PlayerCount", "Note/Text");
		Gauge(board.graphObject);
		board.tableGraph = new GameObject("LevelRows");
		// The per-type row adds a boat image, which the board fills with the type's icon.
		board.graphObjectArmy = Row("TypeRow", go.transform, "Note/Text");
		new GameObject("boat").AddComponent<Image>().transform.SetParent(board.graphObjectArmy.transform);
		Gauge(board.graphObjectArmy);
		board.tableGraphHarbour = new GameObject("TypeRows");
		board.peopleFound = new GameObject("PeopleFound").AddComponent<Text>();
		board.currentHarbour = new GameObject("CurrentHarbour").AddComponent<Text>();
		board.currentBoat = new GameObject("CurrentBoat").AddComponent<Image>();
		// Activated last, once every template and table the board reads is set.
		go.SetActive(true);
		return board;
	}

	[Fact]
	public void BoatsBoardAveragesAliveBoatsPerHarbourLevelInBothViews() {
		// Two harbour 3 islands and one harbour 5 island. Alive gunners: u1 has 2, u2's only
		// gunner is dead, u3 has 4; u1 and u2 have one light boat each.
		AddIsland("u1", 3);
		AddBoats("u1", ShipDoc("gunner", 1), ShipDoc("gunner", 1), ShipDoc("light", 1));
		AddIsland("u2", 3);
		AddBoats("u2", ShipDoc("gunner", 1, false), ShipDoc("light", 1));
		AddIsland("u3", 5);
		AddBoats("u3", ShipDoc("gunner", 1), ShipDoc("gunner", 1), ShipDoc("gunner", 1), ShipDoc("gunner", 1));

		AnalyticDisplayBoats board = BoatsBoard();
		// By activation the board has already made its ship buttons, 14 of them.
		Assert.Equal(14, board.tableButton.transform.childCount);

		// The gunner's button (type 2, named 1), then the level 3 button's label.
		board.displayGraph(board.tableButton.transform.Find("1").gameObject);
		// The views are read only after 0.2 seconds of engine time.
		EngineLoop.Seconds(0.2f);
		string Note(GameObject table, int i) => table.transform.GetChild(i).Find("Note/Text").GetComponent<Text>().text;
		Assert.Equal(("icongunner", 10), (board.currentBoat.sprite.name, board.tableGraph.transform.childCount));
		// One row per harbour level: level 3 averages (2 + 0) / 2 = 1 gunner, level 5 shows u3's
		// 4, and levels with no island show 0.
		Assert.Equal(new[] { "0", "0", "1", "0", "4" }, Enumerable.Range(0, 5).Select(i => Note(board.tableGraph, i)));
		// The level 3 gauge is read as its fill height over the template's 100.
		Assert.Equal(0.1f, board.tableGraph.transform.GetChild(2).GetComponent<AnalyticsJaugeColored>().foreground.rectTransform.sizeDelta.y / 100f, 4);

		// Child 2 of the level buttons is harbour level 3; its label is the child named 2.
		GameObject level3 = board.tableButtonHarbour.transform.GetChild(2).Find("2").gameObject;
		board.displayGraphHarbour(level3);
		// The selection shows at once: the label turns green and the count reads Processing...
		// until the result is in.
		Assert.Equal(("Processing...", Color.green), (board.peopleFound.text, level3.GetComponent<Text>().color));
		EngineLoop.Seconds(0.2f);
		// Light, gunner and artillery boats, the types a level 3 harbour unlocks.
		Assert.Equal(("2", "3"), (board.peopleFound.text, board.currentHarbour.text));
		// Over the two harbour 3 players: light (1 + 1) / 2 = 1, gunner (2 + 0) / 2 = 1, artillery
		// 0.
		Assert.Equal(new[] { "1", "1", "0" }, Enumerable.Range(0, 3).Select(i => Note(board.tableGraphHarbour, i)));
		Assert.Equal("iconlight", board.tableGraphHarbour.transform.GetChild(0).Find("boat").GetComponent<Image>().sprite.name);
	}

	// ---- campaign balance ----

	[Fact]
	public void CampaignBoardRowsLevelsAndChartsTheShareBelowTheIdealPowerForce() {
		// u1 reached level 2 and its account was made two days before the data day; u2 reached
		// level 1.
		AddUser("u1", new DatabaseObject().Set("maxCampainLevel", 2).Set("accountCreationDate", Day.AddDays(-2)));
		AddUser("u2", new DatabaseObject().Set("maxCampainLevel", 1));
		// Level 1 is played by u1 (won, power 80, a day before the data day) and u2 (lost, power
		// 120); level 2 by u1 (won, power 150). u1's level 1 win comes one day after its account
		// creation, the expected 24h 00m 00s.
		foreach (DatabaseObject result in new[] {
			new DatabaseObject().Set("playerId", "u1").Set("level", 1).Set("win", true).Set("powerForce", 80f).Set("date", Day.AddDays(-1))
				.Set("shipsUsed", Array(ShipDoc("hero", 5), ShipDoc("light", 1))).Set("shipsLost", Array(ShipDoc("light", 1))),
			new DatabaseObject().Set("playerId", "u2").Set("level", 1).Set("win", false).Set("powerForce", 120f).Set("date", Day.AddDays(-1)),
			new DatabaseObject().Set("playerId", "u1").Set("level", 2).Set("win", true).Set("powerForce", 150f).Set("date", Day) }) {
			engine.campainResults.Add(new CampainResults(result));
		}

		GameObject go;
		AnalyticDisplayCampaign board = Build<AnalyticDisplayCampaign>("Campaign", out go);
		board.combatCreatorManager = new GameObject("CombatCreatorManager");
		Transform levels = new GameObject("Levels").transform;
		levels.SetParent(board.combatCreatorManager.transform);
		// Fifty level builders named Level01 to Level50, each with an ideal power force of 100.
		for (int i = 1; i <= 50; i++) {
			CampaignLevelBuilder level = new GameObject("Level" + i.ToString("00")).AddComponent<CampaignLevelBuilder>();
			level.powerForce = 100f;
			level.transform.SetParent(levels);
		}
		board.objectCampaign = AnalyticsCharts.Template<AnalyticsCampainLevel>("CampaignRow", go.transform).gameObject;
		board.tableCampaign = new GameObject("CampaignRows").transform;
		board.dayCampaign = new GameObject("Day").AddComponent<InputField>();
		board.monthCampaign = new GameObject("Month").AddComponent<InputField>();
		board.yearCampaign = new GameObject("Year").AddComponent<InputField>();
		board.percentIdealPF = new GameObject("Percent").AddComponent<InputField>();
		board.percentIdealPF.transform.SetParent(new GameObject("PercentPanel").transform);
		board.percentIdealPF.transform.parent.SetParent(go.transform);
		board.percentIdealPF.text = "100";
		go.SetActive(true);
		Assert.Equal("2014", board.yearCampaign.text);

		Reload(board);

		AnalyticsCampainLevel[] rows = board.tableCampaign.GetComponentsInChildren<AnalyticsCampainLevel>();
		// Level 1: one winner out of two tries gives the 50.00 % win ratio.
		Assert.Equal(("1", "1", "50.00 %", "50.00 %", "24h 00m 00s"), (rows[0].levelText.text, rows[0].winnersText.text, rows[0].winRatioText.text, rows[0].efficacityText.text, rows[0].accountAgeText.text));
		Assert.Equal(("2", "100.00 %"), (rows[1].levelText.text, rows[1].winRatioText.text));
		List<AnalyticsGraphicStandard> charts = Charts(board);
		// Chart 2 reads 2 at level 1 and 1 at level 2, which matches both the tries and the
		// players at each level.
		Assert.Equal(("2.00", "1.00"), (Bar(charts[2], "1"), Bar(charts[2], "2")));
		// At 100 % of the ideal 100, level 2's only power, 150, is above it, so level 2's share is
		// 0.
		Assert.Equal(("50.00", "0.00"), (Bar(charts[4], "1"), Bar(charts[4], "2")));

		board.percentIdealPF.text = "200";
		// The last chart is redrawn from the new percent: at 200 % of 100, level 2's 150 falls
		// below and its share becomes 100.
		board.refreshOnlyPFGraph();
		EngineLoop.Frames(3);
		Assert.Equal(("50.00", "100.00"), (Bar(Charts(board).Last(), "1"), Bar(Charts(board).Last(), "2")));
	}

	// ---- cheaters ----

	[Fact]
	public void CheatingBoardListsSuspectsAndKeepsTheReviewedModeAcrossReloads() {
		AddUser("u1", new DatabaseObject().Set("userDisplayName", "Bob"));
		// u1's island is at harbour 1 with six workers; u2's, with two, raises no flag.
		AddIsland("u1", 1, 6);
		// Spells 0 and 3 at level 2: four medals for a level 2 hero.
		engine.boats.Add(new AnalyticsBoats(new DatabaseObject().Set("ships", Array(ShipDoc("hero", 2))).Set("heroSpellIds", "0,3").Set("heroSpellLevels", "2,2")));
		engine.boats[0].userId = "u1";
		// u1's diamonds go from 200 to 1400 in one session, 1200 gained, over the 1000 the third
		// flag names; the session's only action is a worker purchase.
		engine.sessionsPerUser["u1"] = new List<Session> { new Session(new DatabaseObject().Set("userId", "u1").Set("date", Day)
			.Set("resourcesStart", new DatabaseObject().Set("diamond", 200f)).Set("resourcesEnd", new DatabaseObject().Set("diamond", 1400f))
			.Set("actions", Array(Act("WorkerBought", 5f, "50")))) };
		AddUser("u2", new DatabaseObject().Set("userDisplayName", "Ann"));
		AddIsland("u2", 1, 2);

		GameObject go;
		AnalyticDisplayCheating board = Build<AnalyticDisplayCheating>("Cheating", out go);
		board.table = new GameObject("Rows");
		board.cheaterObj = Row("CheaterRow", go.transform, "userName", "cheats");
		new GameObject("seecheat").AddComponent<Image>().transform.SetParent(board.cheaterObj.transform);
		go.SetActive(true);

		Reload(board);

		Transform row = board.table.transform.GetChild(0);
		Assert.Equal(1, board.table.transform.childCount);
		// Only u1 is listed: red lines precede the orange diamond line, and each line ends in a
		// newline.
		Assert.Equal(("Bob : u1", "<color=#ff0000ff>- Gets too many medals than expected : 2</color>\n<color=#ff0000ff>- Has more workers than expected : 3</color>\n<color=#ff9900ff>- Gets more than 1000 diamonds without a buy</color>\n"),
			(row.Find("userName").GetComponent<Text>().text, row.Find("cheats").GetComponent<Text>().text));

		// Marking the row as reviewed stores a PlayerPrefs key made of cheat- and the user id, and
		// the reload below still shows the row as reviewed.
		board.seecheat(row.Find("seecheat").gameObject);
		Assert.True(PlayerPrefs.HasKey("cheat-u1"));
		AnalyticsBoardManager.instance.cohortClosed(false);
		EngineLoop.Frames(10);
		Assert.Equal(1, board.table.transform.childCount);
		row = board.table.transform.GetChild(0);
		Assert.Equal((Color.green, true), (row.Find("seecheat").GetComponent<Image>().color, row.gameObject.activeSelf));

		Image toggle = new GameObject("HideReviewed").AddComponent<Image>();
		// showhideSeen hides the reviewed row and turns its toggle green.
		board.showhideSeen(toggle.gameObject);
		Assert.Equal((false, Color.green), (row.gameObject.activeSelf, toggle.color));
	}

	[Fact]
	public void ExtractedResultsAndCombatsTakeTheirTableKeysAsIds() {
		// A fresh temporary directory per run, set on the parser; each file is named after its
		// table.
		string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "boards-" + Guid.NewGuid().ToString("N"));
		System.IO.Directory.CreateDirectory(dir);
		engine.GetComponent<JSONBDDParser>().fileDirectory = dir;
		// The keys r7 and c7 become the record ids; the records themselves carry no id field.
		System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "CampainResults.json"), "{\"r7\":{\"playerId\":\"u1\",\"level\":3,\"powerForce\":42.5}}");
		System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "Combats.json"), "{\"c7\":{\"attacker\":\"u1\",\"date\":\"2015-03-09T14:05:00.0000000\"}}");

		// Both loads run as coroutines and are done within five frames.
		engine.StartCoroutine(engine.LoadTableByName("CampainResults"));
		engine.StartCoroutine(engine.LoadTableByName("Combats"));
		EngineLoop.Frames(5);

		Assert.Equal(("r7", 42.5f), (engine.campainResults.Single().campainResultId, engine.campainResults.Single().powerForce));
		Assert.Equal("c7", engine.combats.Single().combatId);
		System.IO.Directory.Delete(dir, true);
	}

	// ---- diamond spend ----

	[Fact]
	public void DiamondSpendSummaryCountsEachActionAndItsDiamonds() {
		AddUser("u1", new DatabaseObject());
		// u1's actions: medals for 30, a shield for 15, two boat revives (one whose last value is
		// 1, at 12, one whose last value is 0, at 200), and 5 cans for 10.
		AddSession("u1", Day, 10f, Act("MedalsBought", 1f, "courage", "30"), Act("ShieldBought", 2f, "15"), Act("BoatRez", 3f, "s1", "light", "12", "1"),
			Act("BoatRez", 4f, "s2", "light", "200", "0"), Act("CanBought", 5f, "can", "5", "10"));
		AddUser("u2", new DatabaseObject());
		AddSession("u2", Day, 3f);
		AnalyticDisplayDefaut board = Scenes.Panel<AnalyticDisplayDefaut>("Diamonds");

		Reload(board);

		string[] lines = board.text.text.Split('\n');
		Assert.Equal(10, lines.Length);
		Assert.Equal(new[] { "Cans bought;5;10", "Boat rez by diams;1;12", "Medals bought;1;30" }, lines.Skip(4).Take(3));
		Assert.Equal("Shield bought;1;15", lines[8]);
	}

	// ---- engagement ----

	[Fact]
	public void EngagementChartsDrawWithTheirDefaultMethodsAndGoWhenTheDateChanges() {
		AnalyticDisplayEngagement board = Scenes.Panel<AnalyticDisplayEngagement>("Engagement");
		// Two days with 2 and 8 sessions; the first bar's colour sits 2 / 8 = 0.25 along the
		// red-to-green scale.
		board.speedGraphConstruct("Sessions", "", 0f, "", "Day", "", "Sessions", "", new Dictionary<int, float> { { 1, 2f }, { 2, 8f } });
		AnalyticsGraphicStandard chart = Charts(board).Single();
		Assert.Equal(Color.Lerp(Color.red, Color.green, 0.25f), AnalyticsCharts.Bars(chart)[0].bar.color);

		// Changing the date clears every chart on the board.
		board.changeDate();
		EngineLoop.Frames(3);
		Assert.Empty(Charts(board));
	}

	// ---- monetisation ----

	[Fact]
	public void MonetizationBoardShowsConversionAndPayersAndTheFirstBuyMinute() {
		// Only u1 buys, 120 seconds into its first session, and its document holds the purchased
		// pack.
		AddUser("u1", new DatabaseObject().Set("usedItems", Array(new DatabaseObject().Set("id", "diamondpack2").Set("quantity", 1))));
		AddUser("u2", new DatabaseObject());
		AddSession("u1", Day.AddDays(-2).AddHours(10), 10f, Act("ItemBought", 120f, "diamondpack2", "1"));
		AddSession("u2", Day.AddDays(-2).AddHours(11), 10f);
		AddSession("u1", Day.AddDays(-1).AddHours(10), 10f);
		AddSession("u2", Day.AddHours(10), 10f);
		AnalyticDisplayMonetization board = Scenes.Panel<AnalyticDisplayMonetization>("Monetization");

		Reload(board);

		AnalyticsInfoStandard[] infos = board.GetComponentsInChildren<AnalyticsInfoStandard>();
		Assert.Equal(8, infos.Length);
		// One payer among two users gives 50.00%.
		Assert.Equal(("Conversion rate total", "50.00%"), (infos[0].infoDesc.text, infos[0].infoValue.text));
		Assert.Equal("1 (out of 2)", infos[1].infoValue.text);
		AnalyticsGraphicStandard firstBuy = Charts(board).Single(c => c.titleGraph.text == "First buy time");
		// Two minutes into the first session.
		Assert.Equal(("0.00", "1.00"), (Bar(firstBuy, "1"), Bar(firstBuy, "2")));
	}

	[Fact]
	public void MonetizationBoardReadsTheWorkersDiamonds() {
		AddUser("u1", new DatabaseObject());
		// A worker bought for 40 diamonds is the only purchase; the board must still load with no
		// error and draw the diamond pack chart.
		AddSession("u1", Day, 10f, Act("WorkerBought", 1f, "w1", "40"));
		AnalyticDisplayMonetization board = Scenes.Panel<AnalyticDisplayMonetization>("Monetization");

		Reload(board);
		Assert.Contains(Charts(board), c => c.titleGraph.text == "Diamond Pack per MAU");
	}
}
