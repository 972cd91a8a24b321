/*
 * Runs the analytics boards inside a live scene and checks what each one shows. Each test fills
 * the lists of the AnalyticsEngine singleton (users, islands, per-user sessions, battles, boats,
 * campaign results) or the shared BigDB. It then builds one board, with a hierarchy made by
 * reflection, and reads back the texts, colours, sizes and clones the board produces. The
 * constructor loads the administration scene and installs a point-chart prefab and an info prefab
 * on AnalyticsGraphEngine before any board exists. Wire, Child and Template make the named
 * children that the boards look up. Board keeps a board inactive until Show activates it,
 * registers it with AnalyticsBoardManager, raises cohortClosed and runs frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The analytics boards on players: each board is reloaded by
// AnalyticsBoardManager when the cohort panel closes on a new cohort, on users, sessions and the
// other tables put in AnalyticsEngine, as the cohort leaves them; the tests read what it shows.
public class AnalyticsPlayerBoardsTests : Scene
{
	/// <summary>
	/// A new BigDB replaces PlayerIO.SharedBigDB for each instance, and xUnit builds one instance
	/// per test, so each test starts on an empty store; only the player-info test writes Sessions
	/// documents into it.
	/// </summary>
	readonly BigDB db = PlayerIO.SharedBigDB = new BigDB();
	/// <summary>
	/// Read once in the constructor after the scene has run; the data helpers add to its lists
	/// directly, in the shape a cohort leaves them.
	/// </summary>
	readonly AnalyticsEngine engine;

	public AnalyticsPlayerBoardsTests() {
		// The scene is loaded and run for three frames first, and the engine and graph-engine
		// instances are read only after that.
		Scenes.Administration();
		EngineLoop.Frames(3);
		// Next, the parser is pointed at a GUID-named folder under the temp path that nothing
		// creates, so no table file is found there; the "N" format gives 32 hex digits without
		// dashes, a new name each run.
		engine = AnalyticsEngine.instance;
		// No extracted tables: what is not in the engine comes from BigDB.
		engine.GetComponent<JSONBDDParser>().fileDirectory = Path.Combine(Path.GetTempPath(), "no-tables-" + Guid.NewGuid().ToString("N"));
		// Installed on the graph engine before any board is built; its plot is 200 high, which is
		// why a full-height bar measures 200 in the battle test.
		AnalyticsGraphEngine.instance.graph = PointChart();
		AnalyticsGraphEngine.instance.infoStandard = EngineLoop.Prefab("Info");
		// The info prefab gets an AnalyticsInfoStandard with its fields wired; the tech-status
		// test finds its copies by infoDesc and reads their infoValue.
		Wire(AnalyticsGraphEngine.instance.infoStandard.AddComponent<AnalyticsInfoStandard>());
	}

	// ---- the scene's objects ----

	static readonly Type[] widgets = { typeof(Text), typeof(Image), typeof(InputField), typeof(Toggle), typeof(Dropdown), typeof(UILabel), typeof(UISprite), typeof(UISlider), typeof(UITable), typeof(LayoutElement) };

	// The component's empty GameObject, Transform and widget fields get children named after them.
	static T Wire<T>(T c) where T : Component {
		// Only public instance fields of the type argument T are visited, inherited public ones
		// included. The types filled are GameObject, Transform and those in the widgets array,
		// which get a new component of that type. Other field types, such as custom components,
		// lists or colours, are left for the test to set.
		foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.Public)) {
			bool go = f.FieldType == typeof(GameObject), tr = f.FieldType == typeof(Transform);
			// A field that already holds something is kept, so a prefab reference or a value the
			// test set before wiring survives.
			if (f.GetValue(c) != null || !(go || tr || widgets.Contains(f.FieldType))) continue;
			// The child takes the field's name. For example, a Text field named percent becomes a
			// child "percent" carrying a new Text, which is how later Find("percent") calls reach
			// it.
			GameObject child = Child(c, f.Name);
			// The (object) cast gives the three branches of the conditional a common type for
			// SetValue.
			f.SetValue(c, go ? child : tr ? child.transform : (object)child.AddComponent(f.FieldType));
		}
		// Returns the same component so calls chain, as in Board and Child<T>.
		return c;
	}

	static GameObject Child(Component parent, string name) {
		var child = new GameObject(name);
		// With worldPositionStays false, the child's local position stays at zero under its
		// parent.
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	static T Child<T>(Component parent, string name) where T : Component {
		// The new component is wired as well, so a nested part such as an AnalyticsJaugeColored
		// gets its own named children in one call.
		return Wire(Child(parent, name).AddComponent<T>());
	}

	// A board as the scene holds it, awoken when the test has set it up.
	static T Board<T>() where T : Component {
		// The GameObject is made inactive before the component is added, so Unity holds back the
		// board's Awake until Show activates it. By then the test has filled its fields and
		// children. The object is named after T.
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		return Wire(go.AddComponent<T>());
	}

	// A template of the scene, with its texts: off.
	static GameObject Template(GameObject template, params string[] texts) {
		// Each text becomes a Text child of that name, so clones made from the template carry it
		// and TextOf can read it; the template itself is switched off.
		foreach (string text in texts) Child<Text>(template.transform, text);
		template.SetActive(false);
		return template;
	}

	// The point chart prefab of AnalyticsGraphEngine: 200 high.
	static GameObject PointChart() {
		// Builds the chart from a "Graph" prefab. The axis labels are ChangeableValue children
		// tied back to the chart, the plot is sized 400 by 200, and the point and point-value
		// templates are wired and then switched off.
		GameObject root = EngineLoop.Prefab("Graph");
		AnalyticsGraphic chart = Wire(root.AddComponent<AnalyticsGraphic>());
		chart.labelMinX = Axis(chart, "MinX");
		chart.labelMaxX = Axis(chart, "MaxX");
		chart.labelMinY = Axis(chart, "MinY");
		chart.labelMaxY = Axis(chart, "MaxY");
		// This 200 height is the full bar height the battle test expects.
		chart.graph.transform.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 200);
		AnalyticsGraphicPoint point = Wire(chart.graphPoint.AddComponent<AnalyticsGraphicPoint>());
		Wire(point.pointValue.AddComponent<AnalyticsGraphicPointValue>());
		// Wire fills only fields, so the LayoutElement on the point value itself is added here by
		// hand.
		point.pointValue.AddComponent<LayoutElement>();
		point.pointValue.SetActive(false);
		point.higherSymbol.SetActive(false);
		chart.graphPoint.SetActive(false);
		return root;
	}

	/// <summary>
	/// Each axis label is a wired ChangeableValue child named after the axis, with graph set back
	/// to the chart and nameEntry set to the same name. The battle test reads
	/// labelMaxY.standardValue.
	/// </summary>
	static ChangeableValue Axis(AnalyticsGraphic chart, string name) {
		ChangeableValue axis = Child<ChangeableValue>(chart, name);
		axis.graph = chart;
		axis.nameEntry = name;
		return axis;
	}

	// The bars of a chart: their "name: value" notes.
	static string[] Bars(AnalyticsGraphic chart) {
		// GetComponentsInChildren without includeInactive skips inactive objects, so the
		// switched-off point-value template is not counted; values come back in hierarchy order.
		return chart.graph.GetComponentsInChildren<AnalyticsGraphicPointValue>().Select(v => v.textYLabel.text).ToArray();
	}

	// The copies of a template among its siblings.
	static GameObject[] Copies(GameObject template) {
		// Clones are recognised by Unity's "(Clone)" name suffix among the template's siblings, in
		// sibling order. The template itself and other siblings are left out, and a clone parented
		// elsewhere is not seen.
		Transform parent = template.transform.parent;
		return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i).gameObject).Where(g => g.name == template.name + "(Clone)").ToArray();
	}

	static string TextOf(GameObject go, string child) {
		// Find walks a child path from this object, so a child that is not there gives a null
		// reference and the test fails at this point rather than reading a wrong text.
		return go.transform.Find(child).GetComponent<Text>().text;
	}

	// ---- the data, as the cohort leaves it ----

	User AddUser(string id, string name, int cityLevel = 0, int kingLevel = 0) {
		// Note the mapping: the cityLevel argument goes to playerLevel and kingLevel goes to
		// playerRank; the User wraps an empty DatabaseObject.
		var user = new User(new DatabaseObject()) { userId = id, userDisplayName = name, playerLevel = cityLevel, playerRank = kingLevel };
		engine.users.Add(user);
		return user;
	}

	void AddIsland(string userId, params (string id, int level)[] researches) {
		var array = new DatabaseArray();
		// Each research becomes one object in the island's "researches" array, with its "id" and
		// "researchLevel".
		foreach (var r in researches) array.Add(new DatabaseObject().Set("id", r.id).Set("researchLevel", r.level));
		engine.userIslands.Add(new UserIsland(userId, new DatabaseObject().Set("researches", array)));
	}

	/// <summary>
	/// endDate is start plus seconds; for example, day with 600 gives 10:10 on the same day. The
	/// same document shape feeds both engine sessions and BigDB puts.
	/// </summary>
	static DatabaseObject SessionDoc(string userId, DateTime start, float seconds, string device, params DatabaseObject[] actions) {
		var array = new DatabaseArray();
		foreach (DatabaseObject a in actions) array.Add(a);
		return new DatabaseObject().Set("userId", userId).Set("date", start).Set("endDate", start.AddSeconds(seconds)).Set("deviceModel", device).Set("actions", array);
	}

	void AddSession(string userId, DateTime start, float seconds, string device, params DatabaseObject[] actions) {
		// The per-user list is made on that user's first session; later sessions append in call
		// order.
		if (!engine.sessionsPerUser.ContainsKey(userId)) engine.sessionsPerUser[userId] = new List<Session>();
		engine.sessionsPerUser[userId].Add(new Session(SessionDoc(userId, start, seconds, device, actions)));
	}

	/// <summary>
	/// time is the action's offset in seconds from the session start. In the timeline test, an item
	/// at 450 in a 900 s session sits at anchor 0.5. The values go into actionValues as strings.
	/// </summary>
	static DatabaseObject Act(string action, float time, params string[] values) {
		var array = new DatabaseArray();
		foreach (string v in values) array.Add(v);
		return new DatabaseObject().Set("action", action).Set("time", time).Set("actionValues", array);
	}

	/// <summary>
	/// alive defaults to true; the dead gunner in the player-info test passes false and is shown
	/// with a red icon.
	/// </summary>
	static DatabaseObject Ship(string id, string type, int level, bool alive = true) {
		return new DatabaseObject().Set("id", id).Set("type", type).Set("level", level).Set("alive", alive);
	}

	// The cohort panel closes on a new cohort: the manager reloads the boards on screen.
	void Show(AnalyticsBoardResult board) {
		// The board is activated, added to the manager's boards, and then the reload is raised
		// with cohortClosed(false); twelve frames follow before any check.
		board.gameObject.SetActive(true);
		AnalyticsBoardManager.instance.boards.Add(board);
		AnalyticsBoardManager.instance.cohortClosed(false);
		EngineLoop.Frames(12);
		// Any error logged during the reload fails here, before the loaded flag and the hidden
		// loading panel confirm the reload finished.
		Assert.Empty(Debug.errors);
		Assert.True(board.loaded);
		Assert.False(AnalyticsBoardManager.instance.panelLoading.gameObject.activeSelf);
	}

	/// <summary>
	/// The shared session start at 10:00; the first-hour and timeline tests count days and gaps
	/// from it.
	/// </summary>
	static readonly DateTime day = new DateTime(2015, 3, 9, 10, 0, 0);

	// ---- level, rank and city level charts ----

	[Fact]
	public void PlayersStatPlotsTheAverageKingLevelOfEachCityLevel() {
		// Two players at city level 2 with king levels 4 and 6 average 5; the one at city level 4
		// averages 10.
		AddUser("u1", "ann", cityLevel: 2, kingLevel: 4);
		AddUser("u2", "bob", cityLevel: 2, kingLevel: 6);
		AddUser("u3", "cid", cityLevel: 4, kingLevel: 10);
		// graphObject serves as the chart template: it gets labels, axis sprites, Bot and Top ends
		// and a PointObject template with a Slider before it is switched off.
		AnalyticDisplayPlayersStat stat = Board<AnalyticDisplayPlayersStat>();
		GameObject chart = stat.graphObject;
		foreach (string label in new[] { "MaxY", "MaxX", "Name" }) Child<UILabel>(chart.transform, label);
		foreach (string sprite in new[] { "XSprite", "YSprite" }) Child<UISprite>(chart.transform, sprite);
		Child(chart.transform, "Bot");
		// Top sits 400 to the right of Bot. With city levels 0..40 that span is 10 per level, so
		// levels 2 and 4 land at x 20 and 40.
		Child(chart.transform, "Top").transform.localPosition = new Vector3(400, 0, 0);
		Child<UISlider>(Child(chart.transform, "PointObject").transform, "Slider");
		chart.SetActive(false);
		// The board is activated only once the template is complete.
		stat.gameObject.SetActive(true);
		EngineLoop.Frames(2);

		Assert.Empty(Debug.errors);
		GameObject[] charts = Copies(chart);
		// Six chart copies are expected, and their table repositioned once; charts[1] is the chart
		// by city level.
		Assert.Equal(6, charts.Length);
		Assert.Equal(1, stat.table.repositioned);
		// City levels 0..40 across, king levels 0..30 up: kings 4 and 6 at city level 2, 10 at 4.
		GameObject byCity = charts[1];
		Assert.Equal("Average Hero level per researches done", byCity.transform.Find("Name").GetComponent<UILabel>().text);
		Assert.Equal(("30", "40"), (byCity.transform.Find("MaxY").GetComponent<UILabel>().text, byCity.transform.Find("MaxX").GetComponent<UILabel>().text));
		GameObject[] points = Copies(byCity.transform.Find("PointObject").gameObject);
		Assert.Equal(new[] { 20f, 40f }, points.Select(p => p.transform.localPosition.x));
		// The slider values are the averages over 31, the count of levels 0..30: 5/31 and 10/31.
		Assert.Equal(new[] { 5f / 31, 10f / 31 }, points.Select(p => p.transform.Find("Slider").GetComponent<UISlider>().sliderValue));
	}

	// ---- random battle win rates ----

	[Fact]
	public void RandomBattleShowsWinRatesByDifficultyForThePlayerPowerForceAndDatesChosen() {
		AddUser("u1", "ann");
		AddUser("u2", "bob");
		// Local helper: one RandomCampainLevel per call, with attacker name, difficulty, entry
		// power force, a date on the given day of the month, and a nested win outcome.
		void Battle(string name, int difficulty, float pf, bool win, int dayOfMonth) {
			engine.randomCampainLevels.Add(new RandomCampainLevel(new DatabaseObject().Set("attackerName", name).Set("difficulty", difficulty)
				.Set("entryPowerForce", pf).Set("combatDate", new DateTime(2015, 3, dayOfMonth)).Set("outcome", new DatabaseObject().Set("win", win))));
		}
		// Five battles with two won give 40.00% overall. Difficulty 0 has four battles, two won,
		// for 50.00%; difficulty 2 has one loss, for 0.00%.
		Battle("ann", 0, 100.4f, true, 1);
		// 100.4 and 100.9 fall in the same bar as power force 100, so that bar holds one win in
		// two: 0.5. At 150, ann's loss and bob's win also give 0.5.
		Battle("ann", 0, 100.9f, false, 1);
		Battle("ann", 0, 150f, false, 5);
		Battle("bob", 0, 150f, true, 5);
		Battle("bob", 2, 200f, false, 5);
		AnalyticDisplayRandomBattle board = Board<AnalyticDisplayRandomBattle>();
		Show(board);

		Assert.Equal("5 <color=green>(40.00%)</color>", board.CombatCount.text);
		Assert.Equal("4 <color=green>(50.00%)</color>", board.EasyCombatCount.text);
		Assert.Equal("1 <color=green>(0.00%)</color>", board.HardCombatCount.text);
		// One chart a played difficulty; the easy one: win ratio 0.5 at power forces 100 and 150,
		// the top of the scale, drawn full height.
		AnalyticsGraphic[] charts = board.graphTable.GetComponentsInChildren<AnalyticsGraphic>();
		// Two charts: difficulties 0 and 2 were played, difficulty 1 was not.
		Assert.Equal(2, charts.Length);
		Assert.Equal(new[] { "win ratio: 0.5", "win ratio: 0.5" }, Bars(charts[0]));
		// The highest ratio, 0.5, sets the top of the scale, so both bars reach the 200 height and
		// no higher symbol shows.
		Assert.Equal("0.500", charts[0].labelMaxY.standardValue);
		Assert.All(charts[0].graph.GetComponentsInChildren<AnalyticsGraphicPointValue>(), v => Assert.Equal(200f, v.foreground.rectTransform.sizeDelta.y));
		Assert.DoesNotContain(charts[0].graph.GetComponentsInChildren<AnalyticsGraphicPoint>(), p => p.higherSymbol.activeSelf);

		// The dropdown lists General Average first, then the users in list order; index 2 is bob,
		// with two battles and one win.
		Assert.Equal(new[] { "General Average", "ann", "bob" }, board.userDropdown.options.Select(o => o.text));
		board.OnUserNameChange(2);
		EngineLoop.Frames(4);
		Assert.Equal("2 <color=green>(50.00%)</color>", board.CombatCount.text);

		// Back to all players before filtering.
		board.OnUserNameChange(0);
		// A power-force range of 120..250 keeps the battles at 150, 150 and 200, one of them won:
		// 33.33%.
		board.FilterBattlePF.isOn = true;
		board.BattleMinPF.text = "120";
		board.BattleMaxPF.text = "250";
		board.Filter();
		EngineLoop.Frames(4);
		Assert.Equal("3 <color=green>(33.33%)</color>", board.CombatCount.text);

		// The power-force filter is turned off so only the dates apply. The 1st to the 2nd keeps
		// the two battles of the 1st, one won: 50.00%.
		board.FilterBattlePF.isOn = false;
		board.FilterBattleDate.isOn = true;
		(board.BattlesMinDateDay.text, board.BattlesMinDateMonth.text, board.BattlesMinDateYear.text) = ("1", "3", "2015");
		(board.BattlesMaxDateDay.text, board.BattlesMaxDateMonth.text, board.BattlesMaxDateYear.text) = ("2", "3", "2015");
		board.Filter();
		EngineLoop.Frames(4);
		Assert.Equal("2 <color=green>(50.00%)</color>", board.CombatCount.text);
		Assert.Empty(Debug.errors);
	}

	// ---- research levels in a city level range ----

	[Fact]
	public void ResearchesShowsTheAverageLevelsOfThePlayersInTheCityLevelRange() {
		// City levels are 3, 5 and 9; the range 3..5 holds ann and bob, so peopleFound is 2.
		AddUser("u1", "ann", cityLevel: 3);
		AddUser("u2", "bob", cityLevel: 5);
		AddUser("u3", "cid", cityLevel: 9);
		AddIsland("u1", ("goldMine", 2));
		AddIsland("u2", ("goldMine", 4), ("pierce", 1));
		AddIsland("u3", ("goldMine", 10));
		AnalyticDisplayResearches board = Board<AnalyticDisplayResearches>();
		// The row template is an AnalyticsResearch on levelObject, with a jauge whose foreground
		// is 100 high, switched off before the board starts.
		AnalyticsResearch row = Wire(board.levelObject.AddComponent<AnalyticsResearch>());
		row.jauge = Child<AnalyticsJaugeColored>(row, "jauge");
		row.jauge.foreground.rectTransform.sizeDelta = new Vector2(10, 100);
		board.levelObject.SetActive(false);
		(board.levelfrom.text, board.levelto.text) = ("3", "5");
		Show(board);

		// Rows are found by their index written with three digits; for example, index 1 is "001".
		AnalyticsResearch Row(GameObject table, int index) => table.transform.Find(index.ToString("000")).GetComponent<AnalyticsResearch>();
		Assert.Equal("2", board.peopleFound.text);
		Assert.Equal(9, board.tableBuildings.transform.childCount);
		// goldMine, the second building: (2 + 4) / 2; pierce, the laboratory's second: 1 / 2.
		Assert.Equal("3.000", Row(board.tableBuildings, 1).percent.text);
		// The average of 3 is drawn as 30 on the 100-high jauge, compared to three decimal places.
		Assert.Equal(30f, Row(board.tableBuildings, 1).jauge.foreground.rectTransform.sizeDelta.y, 3);
		// Only bob has pierce, yet 1 is divided over both players to give 0.500, so a player in
		// range without that research counts as 0.
		Assert.Equal("0.500", Row(board.tableLabo, 1).percent.text);
		// The first lab row, which nobody has, hides its jauge.
		Assert.False(Row(board.tableLabo, 0).jauge.gameObject.activeSelf);

		(board.levelfrom.text, board.levelto.text) = ("5", "9");
		// The new range 5..9 holds bob (4) and cid (10), for a mean of 7; after OnSubmitFor the
		// table still has nine rows, so rebuilding does not add rows.
		board.OnSubmitFor();
		EngineLoop.Frames(5);
		Assert.Equal(9, board.tableBuildings.transform.childCount);
		Assert.Equal("7.000", Row(board.tableBuildings, 1).percent.text);
	}

	// ---- research curves by city level ----

	[Fact]
	public void TimeResearchesDrawsEachResearchAverageLevelByCityLevel() {
		// Three players are at city level 3, but dan gets no island. Level 3's goldMine point is
		// (2 + 4) / 2 = 3, so players without an island are left out of that mean.
		AddUser("u1", "ann", cityLevel: 3);
		AddUser("u2", "bob", cityLevel: 3);
		AddUser("u3", "cid", cityLevel: 50);
		AddUser("u4", "dan", cityLevel: 3);
		AddIsland("u1", ("goldMine", 2));
		AddIsland("u2", ("goldMine", 4));
		AddIsland("u3", ("goldMine", 8));
		AnalyticDisplayTimeResearches board = Board<AnalyticDisplayTimeResearches>();
		Show(board);

		// The buildings but the market; one point a city level 0..41, the last for 41 and above.
		AnalyticsGraphic[] buildings = board.tableBuildings.GetComponentsInChildren<AnalyticsGraphic>();
		// Eight building charts are expected in tableBuildings and twenty in tableCC.
		Assert.Equal(8, buildings.Length);
		Assert.Equal(20, board.tableCC.GetComponentsInChildren<AnalyticsGraphic>().Length);
		string[] goldMine = Bars(buildings[1]);
		// 42 points, one per city level 0..41.
		Assert.Equal(42, goldMine.Length);
		Assert.EndsWith(": 3", goldMine[3]);
		// cid, at city level 50, goes into the last point with goldMine 8; level 4 has nobody and
		// shows 0.
		Assert.EndsWith(": 8", goldMine[41]);
		Assert.EndsWith(": 0", goldMine[4]);
	}

	// ---- spell stats ----

	[Fact]
	public void SpellShowsTheShareOfHeroesInTheLevelRangeHavingEachSpellLevel() {
		AddUser("u1", "ann", kingLevel: 3);
		AddUser("u2", "bob", kingLevel: 2);
		AddUser("u3", "cid", kingLevel: 5);
		// Local helper: one AnalyticsBoats per player, holding one hero ship of the given level,
		// with spell ids and spell levels as parallel comma-separated strings.
		void Boats(string userId, int heroLevel, string spellIds, string spellLevels) {
			var boats = new AnalyticsBoats(new DatabaseObject().Set("ships", new DatabaseArray().Add(Ship("h0", "hero", heroLevel)))
				.Set("heroSpellIds", spellIds).Set("heroSpellLevels", spellLevels));
			boats.userId = userId;
			engine.boats.Add(boats);
		}
		// berserk is spell 0, mist spell 11.
		Boats("u1", 5, "0,11", "2,1");
		// The 1..10 range is matched against hero level. Heroes 5 and 7 are in; cid's hero 20 is
		// out, although his king level 5 is inside the range.
		Boats("u2", 7, "0", "1");
		Boats("u3", 20, "0", "3");
		AnalyticDisplaySpell board = Board<AnalyticDisplaySpell>();
		// SpellManager sits on an inactive GameObject, so its own start-up does not run, and the
		// test fills allSpells itself.
		var spells = new GameObject("SpellManager");
		spells.SetActive(false);
		board.spellManager = spells.AddComponent<SpellManager>();
		// One Spell per SpellName value. availableAt is the enum index plus one; even indexes are
		// Offensive and odd ones Defensive, so spell 0 lands in tableOffensive and spell 11 in
		// tableDefensive.
		foreach (SpellManager.SpellName name in Enum.GetValues(typeof(SpellManager.SpellName))) {
			Spell spell = EngineLoop.Prefab(name.ToString()).AddComponent<Spell>();
			(spell.spellName, spell.availableAt) = (name, (int)name + 1);
			spell.category = (int)name % 2 == 0 ? Spell.SpellCategory.Offensive : Spell.SpellCategory.Defensive;
			board.spellManager.allSpells.Add(spell.gameObject);
		}
		// The levelObject template gets an icon and one jauge per level "1".."3", each with a
		// percent text and a Background.
		Child<Image>(board.levelObject.transform, "icon");
		foreach (string level in new[] { "1", "2", "3" }) {
			AnalyticsJaugeColored jauge = Child<AnalyticsJaugeColored>(board.levelObject.transform, level);
			jauge.foreground.rectTransform.sizeDelta = new Vector2(10, 100);
			Child<Text>(jauge, "percent");
			Child<Image>(jauge, "Background");
		}
		board.levelObject.SetActive(false);
		// The levelPopu template gets an icon and a 200-high SliderTable holding an inactive Bar
		// with parts "1".."3", a Level text and a Note with a Text.
		Child<Image>(board.levelPopu.transform, "icon");
		GameObject sliders = Child(board.levelPopu.transform, "SliderTable");
		sliders.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 200);
		GameObject bar = Child(sliders.transform, "Bar");
		foreach (string part in new[] { "1", "2", "3" }) Child(bar.transform, part);
		Child<Text>(bar.transform, "Level");
		Child<Text>(Child(bar.transform, "Note").transform, "Text");
		bar.SetActive(false);
		board.levelPopu.SetActive(false);
		(board.levelfrom.text, board.levelto.text) = ("1", "10");
		Show(board);

		// ann's and bob's heroes: berserk at 2 and 1, mist at 1 for ann.
		Assert.Equal("2", board.peopleFound.text);
		string Percent(GameObject table, int spell, int level) => TextOf(table.transform.Find(spell.ToString()).Find(level.ToString()).gameObject, "percent");
		// For spell 0, both heroes reach level 1 (100%), only ann's reaches 2 (50%) and none
		// reaches 3 (0%); spell 11 level 1 is ann's alone, 50%.
		Assert.Equal(new[] { "100%", "50%", "0%" }, new[] { 1, 2, 3 }.Select(l => Percent(board.tableOffensive, 0, l)));
		Assert.Equal("50%", Percent(board.tableDefensive, 11, 1));
		// A 0% cell is coloured grey.
		Assert.Equal(Color.grey, board.tableOffensive.transform.Find("0").Find("3").Find("percent").GetComponent<Text>().color);
		// Popularity of berserk at king level 5 (ann's hero alone), all three levels up to 2.
		Transform berserk = board.tableSpellPopu.transform.GetChild(0).Find("SliderTable").Find("04");
		// ann's spell at level 2 fills parts 1 and 2 to the 200 height and leaves part 3 at 0.
		Assert.Equal(new[] { 200f, 200f, 0f }, new[] { "1", "2", "3" }.Select(l => berserk.Find(l).GetComponent<RectTransform>().sizeDelta.y));
		// Two charts are expected in tableGraph.
		Assert.Equal(2, board.tableGraph.GetComponentsInChildren<AnalyticsGraphic>().Length);
	}

	// ---- loading times per device ----

	[Fact]
	public void TechStatusShowsTheLoadingTimesOfEachDevice() {
		AddUser("u1", "ann");
		AddUser("u2", "bob");
		// cid has no session, so no entry: the board skips him.
		AddUser("u3", "cid");
		// ann's two sessions give splash times 4 and 6, one download of 10, battles of 2 and 4 and
		// one map of 3; bob's gives a splash of 10 and an intro of 5.
		AddSession("u1", day, 600, "iPhone6", Act("SceneLoading", 1, "SplashToIsland", "4"), Act("SceneLoading", 2, "DownloadingTime", "10"), Act("SceneLoading", 3, "Battle", "2"));
		AddSession("u1", day.AddDays(1), 600, "iPhone6", Act("SceneLoading", 1, "SplashToIsland", "6"), Act("SceneLoading", 2, "Battle", "4"), Act("SceneLoading", 3, "Map", "3"));
		// After the intro battle, the splash's time is not counted.
		AddSession("u2", day, 600, "GalaxyS5", Act("SceneLoading", 1, "SplashToIsland", "10"), Act("SceneLoading", 2, "IntroBattle", "5"), Act("SceneLoading", 3, "SplashToIsland", "20"));
		AnalyticDisplayTechStatus board = Board<AnalyticDisplayTechStatus>();
		// Two splash colours are given.
		board.splashToIslandColor = new List<Color> { Color.green, Color.red };
		// Scene colours are images named after scenes. IntroBattle gets none, so it gets no
		// segment.
		Child<Image>(board.sceneColors.transform, "Battle").color = Color.blue;
		Child<Image>(board.sceneColors.transform, "Map").color = Color.yellow;
		// The lineGraph template is an AnalyticsDeviceGraph with a 300-wide segment template; both
		// are switched off.
		AnalyticsDeviceGraph line = Wire(board.lineGraph.AddComponent<AnalyticsDeviceGraph>());
		line.segment.rectTransform.sizeDelta = new Vector2(300, 10);
		line.segment.gameObject.SetActive(false);
		board.lineGraph.SetActive(false);
		Show(board);

		// Info finds the one info copy with that description; Single throws if none or several
		// match.
		string Info(string desc) => board.GetComponentsInChildren<AnalyticsInfoStandard>().Single(i => i.infoDesc.text == desc).infoValue.text;
		// Only ann's first session has a download time, 10.
		Assert.Equal("10.00s", Info("Average downloading time"));
		// The counted splash times 4, 6 and 10 average 20 / 3 = 6.67.
		Assert.Equal("6.67s", Info("Average Splash to Island time"));
		// Battle 3 s, map 3 s, intro 5 s; 14 s over 4 loads.
		Assert.Equal("11.00s", Info("Average other scene cumulated loading time"));
		// The loads 2, 4, 3 and 5 sum to 14; over 4 loads that is 3.50.
		Assert.Equal("3.50s", Info("Average loading scene time"));
		// Splash bars fastest first, then the other scenes' bars (the intro has no colour).
		AnalyticsDeviceGraph[] bars = board.GetComponentsInChildren<AnalyticsDeviceGraph>();
		// Splash bars come first, sorted: iPhone6 at (4 + 6) / 2 = 5 before GalaxyS5 at 10; the
		// iPhone6 bar for the other scenes follows.
		Assert.Equal(new[] { "iPhone6 5.00s", "GalaxyS5 10.00s", "iPhone6 3.00s" }, bars.Select(b => b.deviceName.text + " " + b.timeText.text));
		// Only active images count, and the segment template itself is excluded; they come blue
		// for battle, then yellow for map.
		Image[] segments = bars[2].GetComponentsInChildren<Image>().Where(i => i.gameObject.activeSelf && i != bars[2].segment).ToArray();
		// 1.5 × 300 / 7 = 64.2857…, compared to two decimal places.
		Assert.Equal(new[] { Color.blue, Color.yellow }, segments.Select(s => s.color));
		// Each 1.5 s of a 7 s scale (twice the average) on 300.
		Assert.All(segments, s => Assert.Equal(64.29, s.rectTransform.sizeDelta.x, 2));
	}

	// ---- the first-hour funnel ----

	[Fact]
	public void FirstHourShowsTheTutorialTimesPurchasesAndFirstActions() {
		// ann stops at tutorial step 18 and bob at step 5. ann finishes steps 1, 2 and 18 at 30,
		// 100 and 300 s and buys at 350; her second session, two hours later, visits a friend and
		// then buys again.
		AddUser("u1", "ann").tutoStep = 18;
		AddUser("u2", "bob").tutoStep = 5;
		AddSession("u1", day, 400, "iPhone6", Act("FinishTutoStep", 30, "1"), Act("ResearchBought", 40, "pierce", "5"), Act("FinishTutoStep", 100, "2"),
			Act("FinishTutoStep", 300, "18"), Act("ItemBought", 350, "diamondpack1", "1"));
		AddSession("u1", day.AddHours(2), 600, "iPhone6", Act("VisitFriend", 10), Act("ItemBought", 20, "diamondpack2", "1"));
		AddSession("u2", day, 100, "iPhone6");
		AnalyticsDisplayFirstHour board = Board<AnalyticsDisplayFirstHour>();
		// Each figure gets a Value text child for the board to fill.
		foreach (GameObject figure in new[] { board.tutoTime, board.timePlay, board.buyTuto, board.buyAfter, board.sessionCountValue }) Child<Text>(figure.transform, "Value");
		// The templates are given the texts their clones are read by, then switched off.
		Template(board.pins, "Value");
		Template(board.tutoStepAna, "Rank", "Time");
		Template(board.yValue, "Value");
		// objValue carries its Text on itself rather than on a child.
		Template(board.objValue).AddComponent<Text>();
		Show(board);

		// Here the first dropdown option is an empty string, followed by the users.
		Assert.Equal(new[] { string.Empty, "ann", "bob" }, board.userDropdown.options.Select(o => o.text));
		// Step 18 was finished at 300 s: 5m 00s.
		Assert.Equal("5m 00s", TextOf(board.tutoTime, "Value"));
		// The first day: both sessions, 400 s and 600 s.
		Assert.Equal("16m 40s", TextOf(board.timePlay, "Value"));
		Assert.Equal("100%", TextOf(board.buyTuto, "Value"));
		Assert.Equal("2.0", TextOf(board.buyAfter, "Value"));
		// One grid row per tutorial step, 18 rows.
		Assert.Equal(18, board.grid.transform.childCount);
		// Each row shows the gap since the previous finished step. Step 1 is 30 s, and step 2 is
		// 100 − 30 = 70 s, shown as 1m 10s. Step 3 was never finished and shows 0s.
		Assert.Equal(new[] { "30s", "1m 10s", "0s" }, new[] { 0, 1, 2 }.Select(i => TextOf(board.grid.transform.GetChild(i).gameObject, "Time")));
		// Step 18 comes 300 − 100 = 200 s after step 2: 3m 20s.
		Assert.Equal("3m 20s", TextOf(board.grid.transform.GetChild(17).gameObject, "Time"));
		// The first actions after the tutorial: an item, a visit, a second item.
		Assert.Equal(new[] { "100%", "90%", "80%" }, Enumerable.Range(0, board.table.transform.childCount).Select(i => TextOf(board.table.transform.GetChild(i).gameObject, "Value")));
	}

	// ---- one player's profile ----

	[Fact]
	public void PlayerInfoShowsThePlayerChosenWithSessionsReadFromBigDB() {
		User ann = AddUser("u1", "ann", cityLevel: 7, kingLevel: 12);
		(ann.winPvpCombatCount, ann.pvpCombatCount, ann.friendCount, ann.boatGivenCount, ann.winWithGift, ann.userOS, ann.connectionTime) = (3, 5, 4, 2, 1, "Android", 3909);
		AddUser("u2", "bob");
		// The hero is level 12, the gunner level 3 and dead, and the submarine level 1.
		var boats = new AnalyticsBoats(new DatabaseObject().Set("ships", new DatabaseArray().Add(Ship("h0", "hero", 12)).Add(Ship("s1", "gunner", 3, false)).Add(Ship("s2", "submarine", 1))));
		boats.userId = "u1";
		engine.boats.Add(boats);
		// The research ids are the names of every public nested enum of AnalyticsEngine except
		// BDDTables, flattened into one list; goldMine gets 3 and all the others 0.
		var researches = typeof(AnalyticsEngine).GetNestedTypes().Where(t => t.IsEnum && t != typeof(AnalyticsEngine.BDDTables)).SelectMany(Enum.GetNames);
		AddIsland("u1", researches.Select(id => (id, id == "goldMine" ? 3 : 0)).ToArray());
		// Local helper: one CampainResults for u1 per call, with level, win, power force and a
		// date on that day of the month, plus its id.
		void Result(string key, int level, bool win, float pf, int dayOfMonth) {
			engine.campainResults.Add(new CampainResults(new DatabaseObject().Set("playerId", "u1").Set("level", level).Set("win", win)
				.Set("powerForce", pf).Set("date", new DateTime(2015, 3, dayOfMonth))) { campainResultId = key });
		}
		// The results are added in date order: the 1st, 2nd and 3rd.
		Result("r1", 1, false, 20, 1);
		Result("r2", 1, true, 30, 2);
		Result("r3", 2, false, 25, 3);
		// The cohort loaded no sessions: the board reads the player's from BigDB.
		db.Put("Sessions", "s1", SessionDoc("u1", day, 600, "iPhone6", Act("VisitFriend", 5), Act("BoatRez", 9, "s1", "gunner", "100", "1")));
		db.Put("Sessions", "s2", SessionDoc("u2", day, 600, "iPhone6", Act("VisitFriend", 5)));

		AnalyticsDisplayPlayerInfo board = Board<AnalyticsDisplayPlayerInfo>();
		// Each desc and desc2 text is a child named after its figure.
		board.desc = new[] { "CityLevel", "PlayerLevel", "PVP", "Friends", "AccountDate", "TotalPlay", "Device" }.Select(n => Child<Text>(board, n).gameObject).ToArray();
		board.desc2 = new[] { "AddFriend", "BirdKill", "BoatLost", "BoatNameChanged", "Duel", "FishermanClicked", "LifeguardBought", "MedalsBought", "missionFinished",
			"ResearchFinished", "ShieldBought", "VisitFriend", "VisitorBoatDestroyed", "WorkerBought", "BoatRez" }.Select(n => Child<Text>(board, n).gameObject).ToArray();
		// Each text starts as "Name :", and the board is expected to append the value after it, as
		// in "CityLevel : …".
		foreach (Text t in board.desc.Concat(board.desc2).Select(d => d.GetComponent<Text>())) t.text = t.name + " :";
		// Each icon group gets an icon and becomes a template with a Level text.
		foreach (GameObject icons in new[] { board.armyObj, board.townhallObj, board.ccenterObj, board.cityObj, board.laboObj }) {
			Child<Image>(icons.transform, "icon");
			Template(icons, "Level");
		}
		// 52 entries indexed by campaign level; entry 1, 28, is the Reference PF in level 1's
		// note.
		board.campaignPowerForces = new float[52];
		board.campaignPowerForces[1] = 28;
		// multiPointGraphObject gets a Graph child, then becomes a template with MaxY and Name
		// texts.
		Child(board.multiPointGraphObject.transform, "Graph");
		Template(board.multiPointGraphObject, "MaxY", "Name");
		// The bar jauge is moved to be the first child of the multi-point value.
		AnalyticsGraphicSuperPointValue multiPoint = Wire(board.multiPointObject.AddComponent<AnalyticsGraphicSuperPointValue>());
		AnalyticsJaugeColored bar = Child<AnalyticsJaugeColored>(multiPoint, "bar");
		bar.transform.SetAsFirstSibling();
		multiPoint.textValuePrefab.AddComponent<Text>();
		multiPoint.gameObject.SetActive(false);
		// The campaign level panel template and its combat line template are both switched off.
		AnalyticsCampainLevelPanel levelPanel = Wire(board.campainLevelPanelPrefab.AddComponent<AnalyticsCampainLevelPanel>());
		levelPanel.combatPrefab.gameObject.SetActive(false);
		levelPanel.gameObject.SetActive(false);
		Show(board);

		Assert.Equal(new[] { "ann", "bob" }, board.userDropdown.options.Select(o => o.text));
		// With no General Average entry here, index 0 is ann; twelve more frames let her sessions
		// come in from BigDB.
		board.OnUserNameChange(0);
		EngineLoop.Frames(12);

		Assert.Empty(Debug.errors);
		string Desc(GameObject[] texts, string name) => texts.Single(d => d.name == name).GetComponent<Text>().text;
		Assert.Equal("CityLevel : <color=#ffee44ff>7</color>", Desc(board.desc, "CityLevel"));
		Assert.Equal("PVP : <color=#ffee44ff>3 / 5</color>", Desc(board.desc, "PVP"));
		// Friends show friendCount 4, boatGivenCount 2 and winWithGift 1, each in its own colour,
		// inside the value colour.
		Assert.Equal("Friends : <color=#ffee44ff><color=#ffffffff><color=#ffff00ff>4 </color> / <color=#00ff00ff>2</color> / <color=#ff0000ff>1</color></color></color>", Desc(board.desc, "Friends"));
		// 3909 s = 3600 + 5 × 60 + 9: 1h 05m 09s.
		Assert.Equal("TotalPlay : <color=#ffee44ff>1h 05m 09s</color>", Desc(board.desc, "TotalPlay"));
		// The hero and the dead gunner; the submarine is not listed.
		GameObject[] army = Copies(board.armyObj);
		// The hero comes first, then the gunner.
		Assert.Equal(new[] { "12", "3" }, army.Select(a => TextOf(a, "Level")));
		Assert.Equal(Color.red, army[1].transform.Find("icon").GetComponent<Image>().color);
		// The buildings' icons come first, named by their order: goldMine is the second.
		Assert.Equal("3", TextOf(board.transform.Find("01").gameObject, "Level"));
		// ann's session only, from BigDB: a visit and a boat raised with diamonds.
		Assert.Single(engine.sessionsPerUser["u1"]);
		// One visit is counted, from the BigDB session.
		Assert.Equal("VisitFriend : <color=#ffee44ff>1</color>", Desc(board.desc2, "VisitFriend"));
		Assert.Contains("<color=#00ff00ff> 1 </color>", Desc(board.desc2, "BoatRez"));
		// Level 1: lost at 20 then won at 30; level 2: lost at 25.
		Text[] LinesOf(AnalyticsCampainLevelPanel p) => p.combatTable.GetComponentsInChildren<Text>();
		AnalyticsCampainLevelPanel[] levels = board.campainLevelPanelTable.GetComponentsInChildren<AnalyticsCampainLevelPanel>();
		// One panel per campaign level, in level order.
		Assert.Equal(new[] { "Campain level 1", "Campain level 2" }, levels.Select(l => l.LevelLabel.text));
		// Level 1's combat lines are red for the loss and green for the win, in date order.
		Assert.Equal(new[] { Color.red, Color.green }, LinesOf(levels[0]).Select(t => t.color));
		GameObject chart = board.graphRoot.transform.GetChild(0).gameObject;
		Assert.Equal("60.0", TextOf(chart, "MaxY"));
		// The first point under Graph is level 1.
		AnalyticsGraphicSuperPointValue level1 = chart.transform.Find("Graph").GetChild(0).GetComponent<AnalyticsGraphicSuperPointValue>();
		Assert.Equal(new[] { "X : <color=#FFFFFFFF>1</color>", "Reference PF : <color=#0000FFFF>28.0</color>", "First win PF : <color=#00FF00FF>30.0</color>",
			"Max Lose PF before Win : <color=#FF0000FF>20.0</color>" }, level1.note.GetComponentsInChildren<Text>().Select(t => t.text));
	}


	// ---- one player's session timeline ----

	[Fact]
	public void TimeLineDrawsThePlayerSessionsAndDaysFocusesOnOneAndFiltersItsPins() {
		// The first session runs 900 s from 10:00, with a visit at 100, an item at 450 and a bird
		// at 500.
		AddUser("u1", "ann");
		AddSession("u1", day, 900, "iPhone6", Act("VisitFriend", 100), Act("ItemBought", 450, "diamondpack2", "1"), Act("BirdKill", 500, "3"));
		// Two days later, from 23:30 to 01:00.
		AddSession("u1", new DateTime(2015, 3, 11, 23, 30, 0), 5400, "iPhone6", Act("VisitFriend", 60));
		AnalyticsDisplayTimeLine board = Board<AnalyticsDisplayTimeLine>();
		// Bird is not displayed, so its pin starts hidden; Item is flagged as a diamond action.
		board.allActionAllowed = new List<ActionDisplay> {
			new ActionDisplay { name = "Visit", action = ActionSession.Actions.VisitFriend, displayed = true },
			new ActionDisplay { name = "Item", action = ActionSession.Actions.ItemBought, isDiamondAction = true, displayed = true },
			new ActionDisplay { name = "Bird", action = ActionSession.Actions.BirdKill } };
		(board.connectionColor, board.notPlayed, board.selectedColor) = (new List<Color> { Color.white, Color.red }, Color.grey, Color.blue);
		// The line length is in minutes: rows of 30.
		board.lineLength.text = "30";
		// Local helper: wires an AnalyticsTimeLine with the board as master. Its session bar gets
		// a LayoutElement, and two pin templates get four colours and a panel text. Everything is
		// left switched off.
		AnalyticsTimeLine Row(GameObject go) {
			AnalyticsTimeLine row = Wire(go.AddComponent<AnalyticsTimeLine>());
			row.master = board;
			AnalyticsTimeLineObject bar = Wire(row.sessionBar.AddComponent<AnalyticsTimeLineObject>());
			bar.lineSize = row.sessionBar.AddComponent<LayoutElement>();
			foreach (GameObject pinObject in new[] { bar.pinNormal, bar.pinDiamond }) {
				AnalyticsTimeLinePins pin = Wire(pinObject.AddComponent<AnalyticsTimeLinePins>());
				(pin.master, pin.rectTrans, pin.colorForPins) = (board, pin.GetComponent<RectTransform>(), new List<Color> { Color.green, Color.red, Color.yellow, Color.cyan });
				Child<Text>(pin.panel.transform, "Text");
				pinObject.SetActive(false);
			}
			bar.pinConnection.SetActive(false);
			row.sessionBar.SetActive(false);
			return row;
		}
		// connectionLine is a row of its own under the board, used for the day strip.
		board.connectionLine = Row(Child(board, "connectionLine"));
		Row(board.timelineModel);
		// Rows are 1000 wide.
		board.timelineModel.GetComponent<RectTransform>().sizeDelta = new Vector2(1000, 40);
		AnalyticsTimeLinePinsOption option = Wire(board.pinOption.AddComponent<AnalyticsTimeLinePinsOption>());
		board.pinOption.SetActive(false);
		Show(board);

		// One option an action, shown or not.
		Assert.Equal(new[] { true, true, false }, board.allOptions.Select(o => o.buttonHide.activeSelf));
		// The name is typed as "Ann", while the stored name is "ann"; after refresh the sessions
		// are still expected in the row.
		board.username.text = "Ann";
		board.refresh();
		EngineLoop.Frames(4);
		Assert.Empty(Debug.errors);
		Assert.Equal("Complete time line : Click on session to look closer", board.instructions.text);
		// Rows of 30 min (1000 wide): the two sessions in the first, 15 min then 1h30.
		GameObject[] rows = Copies(board.timelineModel);
		Assert.Single(rows);
		AnalyticsTimeLine row1 = rows[0].GetComponent<AnalyticsTimeLine>();
		AnalyticsTimeLineObject[] bars = Copies(row1.sessionBar).Select(b => b.GetComponent<AnalyticsTimeLineObject>()).ToArray();
		// 15 minutes of a 30-minute row on 1000 gives 500; 90 minutes gives 3000, wider than the
		// row.
		Assert.Equal(new[] { 500f, 3000f }, bars.Select(b => b.lineSize.preferredWidth));
		// The row runs from 00:00h to 01:45h: 15 + 90 = 105 minutes of play.
		Assert.Equal(("00:00h", "01:45h"), (row1.dateStart.text, row1.dateEnd.text));
		// The day strip: the 9th (15 min), the 10th (not played), the 11th (30 min), the 12th (1h),
		// coloured against the busiest day.
		Assert.Equal(("09/03/2015", "12/03/2015"), (board.connectionLine.dateStart.text, board.connectionLine.dateEnd.text));
		// Against the busiest day's 60 minutes, 15 minutes lerps 0.25 and 30 minutes 0.5 toward
		// red; the 60-minute day is red, and the unplayed day is grey.
		Assert.Equal(new[] { Color.Lerp(Color.white, Color.red, 0.25f), Color.grey, Color.Lerp(Color.white, Color.red, 0.5f), Color.red },
			Copies(board.connectionLine.sessionBar).Select(d => d.GetComponent<AnalyticsTimeLineObject>().lineImage.color));
		// The pins: the item bought on the diamond line, the bird hidden by its filter.
		Assert.Equal(new[] { "VisitFriend True", "ItemBought True", "BirdKill False", "VisitFriend True" }, board.allPins.Select(p => p.action.action + " " + p.gameObject.activeSelf));
		// The label "Pack 2" comes from the value diamondpack2.
		Assert.Equal("Pack 2", board.allPins[1].actiontext.text);
		// 450 of 900 s places the item pin at anchor 0.5.
		Assert.Equal(0.5f, board.allPins[1].rectTrans.anchorMin.x);
		// Showing Bird and hiding Visit flips those pins, while the item pin stays on.
		board.allOptions[2].show();
		board.allOptions[0].hide();
		Assert.Equal(new[] { false, true, true, false }, board.allPins.Select(p => p.gameObject.activeSelf));

		// The second session, focused: rows of a minute up to its visit at 60 s.
		bars[1].OnPointerEnter(null);
		Assert.Equal(Color.blue, bars[1].lineImage.color);
		// Clicking the bar focuses that session.
		bars[1].OnPointerClick(null);
		EngineLoop.Frames(4);
		Assert.Equal("Session from 11/03/2015 23:30 : Right click to unfocus", board.instructions.text);
		// Focused, the session spreads over two rows.
		Assert.Equal(2, Copies(board.timelineModel).Length);
		// Mouse button 1, the right button, unfocuses, back to one row.
		Input.PressMouse(1);
		EngineLoop.Frames(4);
		Assert.Single(Copies(board.timelineModel));
		Assert.Empty(Debug.errors);

		// A line length that is not a number: rows of the focus length, a session each.
		board.lineLength.text = "half";
		// "half" is not a number, so the row length falls back to the focus length.
		board.refresh();
		EngineLoop.Frames(4);
		Assert.Equal(2, Copies(board.timelineModel).Length);
		// The loading panel is hidden again after this refresh.
		Assert.False(AnalyticsBoardManager.instance.panelLoading.gameObject.activeSelf);
	}
}
