/*
 * Sets up the analytics chart prefabs in code and tests the bar chart, the point chart and the
 * small widgets directly, with no engine data. AnalyticsCharts builds the templates both test
 * classes share: Install hands them to AnalyticsGraphEngine, Standard and Graphic return a fresh
 * chart for one test, and Bars reads back only the active bars. Most chart tests follow one order:
 * init, set the data, choose compression and colours, then calc. They read bar heights against the
 * 100-unit bar template and point heights against the 200-unit point graph.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ColorMethod = AnalyticsGraphicStandard.AnalyticsGraphicColorMethod;
using CompressMethod = AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod;

// The analytics tool's chart prefabs as its scene held them: the bar chart with a palette for each
// colour method, the point chart with its typed axis bounds, the info line.
public static class AnalyticsCharts
{
	/// <summary>
	/// Registers the standard chart, the info line and the point chart as the graph engine's
	/// prefabs; AnalyticsBoardsTests calls this before any board draws.
	/// </summary>
	public static void Install() {
		AnalyticsGraphEngine.instance.graphicStandard = Standard(true).gameObject;
		AnalyticsGraphEngine.instance.infoStandard = Scenes.Panel<AnalyticsInfoStandard>("InfoStandard", true).gameObject;
		AnalyticsGraphEngine.instance.graph = Graphic(true).gameObject;
	}

	// A scene object made inactive under parent: a template that only its copies run.
	public static T Template<T>(string name, Transform parent) where T : Component {
		// Deactivated after parenting, so the template stays hidden under its owner and only
		// active copies count in Bars and in the tests' queries.
		T template = Scenes.Panel<T>(name);
		template.transform.SetParent(parent);
		template.gameObject.SetActive(false);
		return template;
	}

	public static AnalyticsGraphicStandard Standard(bool prefab = false) {
		AnalyticsGraphicStandard chart = Scenes.Panel<AnalyticsGraphicStandard>("GraphicStandard", prefab);
		// At most ten columns; under this limit the compression tests' 25 columns drop to 9 bars.
		chart.maxColumn = 10;
		foreach (ColorMethod method in Enum.GetValues(typeof(ColorMethod))) {
			// MinIsBest and PositiveNegative run green to red, Graph3D uses red, blue and green,
			// and each other method runs red to green.
			List<Color> palette = method == ColorMethod.MinIsBest || method == ColorMethod.PositiveNegative ? new List<Color> { Color.green, Color.red }
				: method == ColorMethod.Graph3D ? new List<Color> { Color.red, Color.blue, Color.green } : new List<Color> { Color.red, Color.green };
			chart.colorDefitions.Add(new AnalyticsGraphicColorDef { methodName = method, colorGraph = palette });
		}
		AnalyticsGraphBar bar = Template<AnalyticsGraphBar>("GraphBar", chart.transform);
		// The bar template is 100 units tall, so a full-scale bar is 100 tall and heights read as
		// percentages of the top value.
		bar.bar.rectTransform.sizeDelta = new Vector2(10f, 100f);
		chart.graphBar = bar.gameObject;
		return chart;
	}

	public static AnalyticsGraphic Graphic(bool prefab = false) {
		AnalyticsGraphic graphic = Scenes.Panel<AnalyticsGraphic>("Graphic", prefab);
		var bounds = new Dictionary<string, ChangeableValue>();
		// One editable label per bound, pointing back to this graph and named by its bound; the
		// bound tests type into these.
		foreach (string bound in new[] { "MinX", "MaxX", "MinY", "MaxY" }) {
			bounds[bound] = Scenes.Panel<ChangeableValue>("label" + bound);
			bounds[bound].graph = graphic;
			bounds[bound].nameEntry = bound;
			bounds[bound].transform.SetParent(graphic.transform);
		}
		(graphic.labelMinX, graphic.labelMaxX, graphic.labelMinY, graphic.labelMaxY) = (bounds["MinX"], bounds["MaxX"], bounds["MinY"], bounds["MaxY"]);
		((RectTransform)graphic.graph.transform).sizeDelta = new Vector2(0f, 200f);
		// The graph area is 200 units tall, so a point at the top bound is 200 tall; the point
		// template holds a nested value template, one copy per stacked value.
		AnalyticsGraphicPoint point = Template<AnalyticsGraphicPoint>("GraphPoint", graphic.transform);
		AnalyticsGraphicPointValue value = Template<AnalyticsGraphicPointValue>("PointValue", point.transform);
		value.gameObject.AddComponent<LayoutElement>();
		point.pointValue = value.gameObject;
		graphic.graphPoint = point.gameObject;
		return graphic;
	}

	public static List<AnalyticsGraphBar> Bars(AnalyticsGraphicStandard chart) {
		// Filters on activeSelf, which leaves out the inactive template.
		return chart.allGraphBars.Where(b => b.gameObject.activeSelf).ToList();
	}
}

public class AnalyticsChartTests : Scene
{
	public AnalyticsChartTests() {
		Scenes.Administration();
		EngineLoop.Frames(3);
	}

	/// <summary>
	/// Keys start at 1, matching the x labels the bar tests read.
	/// </summary>
	static Dictionary<int, float> Series(params float[] values) {
		var series = new Dictionary<int, float>();
		for (int i = 0; i < values.Length; i++) series[i + 1] = values[i];
		return series;
	}

	/// <summary>
	/// The order the tests rely on: titles and units, data, compression, colours, and calc(true)
	/// last to draw.
	/// </summary>
	static AnalyticsGraphicStandard Draw(ColorMethod colours, CompressMethod compression, Dictionary<int, float> values) {
		AnalyticsGraphicStandard chart = AnalyticsCharts.Standard();
		chart.init("Wins", "Level", "lvl", "Ratio", "%");
		chart.setDatas(values);
		chart.setCompressionMethod(compression);
		chart.setColorMethod(colours);
		chart.calc(true);
		return chart;
	}

	static float Height(AnalyticsGraphBar bar) => bar.bar.rectTransform.sizeDelta.y;

	// ---- the bar chart ----

	[Fact]
	public void BarChartScalesColoursMarksTheIdealAndShowsOneHoverPanel() {
		// Values 5 and 10 with an ideal of 8 on column 1: bar 1 is 50 tall and halfway between red
		// and green, its ideal mark sits at 8 / 10 of 100 = 80, and column 2, having no ideal,
		// hides its mark.
		AnalyticsGraphicStandard chart = AnalyticsCharts.Standard();
		chart.init("Wins", "Level", "lvl", "Ratio", "%", "iconcourage");
		chart.setDatas(Series(5f, 10f));
		chart.setIdealValues(new Dictionary<int, float> { { 1, 8f } });
		chart.setColorMethod(ColorMethod.MaxIsBest);
		chart.calc(true);

		List<AnalyticsGraphBar> bars = AnalyticsCharts.Bars(chart);
		Assert.Equal((50f, 100f), (Height(bars[0]), Height(bars[1])));
		Assert.Equal((Color.Lerp(Color.red, Color.green, 0.5f), Color.green), (bars[0].bar.color, bars[1].bar.color));
		Assert.Equal(("1", "5.00", 80f), (bars[0].xText.text, bars[0].valueText.text, bars[0].idealMark.rectTransform.anchoredPosition.y));
		Assert.False(bars[1].idealMark.gameObject.activeSelf);
		Assert.Equal("Level (lvl)", chart.xAxisText.text);

		// Entering bar 2 and then leaving bar 1 leaves only bar 2's panel open.
		bars[0].OnPointerEnter(null);
		Assert.Equal("1 lvl\n5.00 %", bars[0].panelText.text);
		bars[1].OnPointerEnter(null);
		bars[0].OnPointerExit(null);
		Assert.Equal((false, true), (bars[0].panel.activeSelf, bars[1].panel.activeSelf));
	}

	/// <summary>
	/// Columns 0 to 24 go into 9 bars of three: NONE shows every third value (0, 3, ... 24),
	/// ADDITION sums each group (0+1+2 = 3, 3+4+5 = 12, top 21+22+23 = 66, then 24 alone), AVERAGE
	/// divides by the group size (1, 4, then 24 alone, also the top).
	/// </summary>
	[Theory]
	[InlineData(CompressMethod.NONE, "0.00", "3.00", "24.00", "24.00")]
	[InlineData(CompressMethod.ADDITION, "3.00", "12.00", "24.00", "66.00")]
	[InlineData(CompressMethod.AVERAGE, "1.00", "4.00", "24.00", "24.00")]
	public void TwentyFiveColumnsCompressToNineByTheirMethod(CompressMethod method, string first, string second, string last, string maxY) {
		var values = new Dictionary<int, float>();
		// Keys start at 0 here, unlike Series.
		for (int i = 0; i < 25; i++) values[i] = i;

		AnalyticsGraphicStandard chart = Draw(ColorMethod.MaxIsBest, method, values);

		List<AnalyticsGraphBar> bars = AnalyticsCharts.Bars(chart);
		Assert.Equal(9, bars.Count);
		Assert.Equal((first, second, last), (bars[0].valueText.text, bars[1].valueText.text, bars[8].valueText.text));
		// The first calc scales to the compressed top value.
		Assert.Equal(maxY, chart.maxYField.text);
	}

	[Fact]
	public void ADayMissingAtAGroupStartIsMergedFromTheOthers() {
		var values = new Dictionary<int, float>();
		// Day 3 is missing, so the group labelled 3 sums only 4 + 5 = 9.
		for (int i = 0; i < 25; i++) if (i != 3) values[i] = i;

		AnalyticsGraphicStandard chart = Draw(ColorMethod.MaxIsBest, CompressMethod.ADDITION, values);

		Assert.Equal("9.00", AnalyticsCharts.Bars(chart).Single(b => b.xText.text == "3").valueText.text);
	}

	[Fact]
	public void PositiveNegativeDrawsMagnitudesInTheSignsColour() {
		// Magnitudes are drawn: -4 is 4 / 8 = 50 tall in red, 8 is full height in green, and the y
		// axis starts at 0.
		AnalyticsGraphicStandard chart = Draw(ColorMethod.PositiveNegative, CompressMethod.NONE, Series(-4f, 8f));

		List<AnalyticsGraphBar> bars = AnalyticsCharts.Bars(chart);
		Assert.Equal(("0.00", "8.00"), (chart.minYField.text, chart.maxYField.text));
		Assert.Equal((50f, Color.red), (Height(bars[0]), bars[0].bar.color));
		Assert.Equal((100f, Color.green), (Height(bars[1]), bars[1].bar.color));
	}

	[Theory]
	[InlineData(ColorMethod.MinIsBest)]
	[InlineData(ColorMethod.GREEN_RED_PYRAMIDAL)]
	[InlineData(ColorMethod.RedIsBest)]
	[InlineData(ColorMethod.Upgrade)]
	public void EveryColourMethodDrawsFromItsPalette(ColorMethod method) {
		// Values 1 and 4: the first bar sits a quarter of the way along its method's first two
		// colours.
		AnalyticsGraphicStandard chart = Draw(method, CompressMethod.NONE, Series(1f, 4f));

		List<Color> palette = chart.colorDefitions.Find(d => d.methodName == method).colorGraph;
		Assert.Equal(Color.Lerp(palette[0], palette[1], 0.25f), AnalyticsCharts.Bars(chart)[0].bar.color);
	}

	[Fact]
	public void StackedBarsKeepEachSeriesColourAndRunningTotals() {
		AnalyticsGraphicStandard chart = AnalyticsCharts.Standard();
		chart.init("Buys", "Minute", "mn", "Payers", "users");
		// Column 1 totals 3, split 1 and 2; column 2 totals 4, all in the second series.
		chart.setMultidimentionalDatas(Series(3f, 4f), new Dictionary<int, Dictionary<string, float>> {
			{ 1, new Dictionary<string, float> { { "first", 1f }, { "second", 2f } } },
			{ 2, new Dictionary<string, float> { { "second", 4f } } } }, true);
		chart.calc(true);

		List<AnalyticsGraphBar> bars = AnalyticsCharts.Bars(chart);
		Image[] Segments(AnalyticsGraphBar bar) => bar.segments.GetComponentsInChildren<Image>(true).Where(i => i.gameObject.activeSelf).ToArray();
		// Tallest behind: the running total 3 of 4 first, then "first" at 1.
		Assert.Equal(new[] { (75f, Color.blue), (25f, Color.red) }, Segments(bars[0]).Select(s => (s.rectTransform.sizeDelta.y, s.color)));
		// Column 2's single series fills 4 / 4 = 100 in blue; the plain bar stays hidden in favour
		// of the segments.
		Assert.Equal(new[] { (100f, Color.blue) }, Segments(bars[1]).Select(s => (s.rectTransform.sizeDelta.y, s.color)));
		Assert.False(bars[0].bar.gameObject.activeSelf);
		Assert.Contains("first : 1.00", bars[0].panelText.text);
	}

	[Fact]
	public void TypedLimitsOnlyNarrowTheRangeAndRedrawBehindTheSilentOverlay() {
		AnalyticsGraphicStandard chart = Draw(ColorMethod.MaxIsBest, CompressMethod.NONE, Series(1f, 2f, 3f, 4f, 5f));
		// minX 3 narrows the columns, maxY 100 would widen the range and is replaced by the data's
		// 5.00, and the non-numeric minY leaves 1.00.
		chart.minXField.text = "3";
		chart.maxYField.text = "100";
		chart.minYField.text = "low";

		chart.recalc();

		Assert.Equal(new[] { "3", "4", "5" }, AnalyticsCharts.Bars(chart).Select(b => b.xText.text));
		Assert.Equal(("5.00", "1.00"), (chart.maxYField.text, chart.minYField.text));
		// The recalc leaves the loading overlay hidden, and showLoading(false) keeps its text
		// hidden too.
		AnalyticsPanelLoading loading = AnalyticsBoardManager.instance.panelLoading;
		Assert.False(loading.gameObject.activeSelf);
		loading.showLoading(false);
		Assert.False(loading.loadingText.activeSelf);
	}

	// ---- the point chart ----

	[Fact]
	public void PointChartDrawsItsWindowAndTakesOnlyTypedBoundsThatKeepIt() {
		AnalyticsGraphic graphic = AnalyticsCharts.Graphic();
		// Window x 0 to 10, y 0 to 8 on the 200-unit graph: values 2, 4 and 8 are 50, 100 and 200
		// tall.
		graphic.init(new List<Vector2> { new Vector2(0f, 2f), new Vector2(5f, 4f), new Vector2(10f, 8f) }, 0f, 10f, 0f, 8f, "Win ratio", "", "iconcourage", "PF", "Ratio");
		graphic.construct();

		AnalyticsGraphicPointValue[] Values() => graphic.graph.GetComponentsInChildren<AnalyticsGraphicPointValue>();
		Assert.Equal(new[] { 50f, 100f, 200f }, Values().Select(v => v.foreground.rectTransform.sizeDelta.y));
		Assert.Equal(("0", "10", "8"), (graphic.labelMinX.field.text, graphic.labelMaxX.field.text, graphic.labelMaxY.field.text));
		Assert.Equal("PF : 5", Values()[1].textXLabel.text);

		// A min of 5 drops the point at x 0 and becomes the label's stored value.
		graphic.labelMinX.field.text = "5";
		graphic.labelMinX.valueTyped();
		Assert.Equal(new[] { 100f, 200f }, Values().Select(v => v.foreground.rectTransform.sizeDelta.y));
		Assert.Equal("5", graphic.labelMinX.standardValue);

		// A max at or under the min is refused and the field shows the bound again.
		graphic.labelMaxX.field.text = "2";
		graphic.labelMaxX.valueTyped();
		// The refused max leaves the two points of the 5 to 10 window.
		Assert.Equal(("10", 2), (graphic.labelMaxX.field.text, Values().Length));
	}

	[Fact]
	public void StackedPointsColourEachKeyAlikeAndRecordTheirCsvBlock() {
		// CSV records go to a fresh temporary file set on CSVManager, deleted once read.
		string file = Path.Combine(Path.GetTempPath(), "graphs-" + Guid.NewGuid().ToString("N") + ".csv");
		CSVManager.instance.filePath = file;
		AnalyticsGraphic graphic = AnalyticsCharts.Graphic();
		graphic.use3DCoordinates = true;
		graphic.recordCSV = true;
		// x 1 stacks values from both keys, x 2 only from key 2; each key keeps one colour in
		// every stack, blue for key 2.
		graphic.coordinate3D = new Dictionary<float, List<Vector2>> {
			{ 1f, new List<Vector2> { new Vector2(1f, 1f), new Vector2(2f, 1f) } },
			{ 2f, new List<Vector2> { new Vector2(2f, 2f) } } };
		graphic.init(new List<Vector2> { new Vector2(1f, 2f), new Vector2(2f, 2f) }, 1f, 2f, 0f, 2f, "Medals", "", "", "Level", "Medals");
		graphic.construct();

		Color[] Colours(int point) => graphic.graph.transform.GetChild(point).GetComponentsInChildren<AnalyticsGraphicPointValue>().Select(v => v.foreground.color).ToArray();
		// Segments are added first-child first: the last key of a stack comes first.
		Assert.Equal(new[] { Color.blue, Color.red }, Colours(0));
		Assert.Equal(new[] { Color.blue }, Colours(1));
		// An empty line and the title precede one line per point.
		Assert.Equal(new[] { "", "Medals", "2;2", "1;2" }, File.ReadAllLines(file));
		File.Delete(file);

		// Reduced to one bar by addition, the stacks merge; a second construct merges them as stored.
		(graphic.recordCSV, graphic.reduceGraphTo, graphic.reduceGraphMethod) = (false, 1, AnalyticsGraphic.GraphReductionMethod.ADDITION);
		graphic.coordinate3D = new Dictionary<float, List<Vector2>> {
			{ 1f, new List<Vector2> { new Vector2(1f, 1f) } },
			{ 2f, new List<Vector2> { new Vector2(2f, 2f) } } };
		graphic.construct();
		graphic.construct();
		Assert.Equal(new[] { 100f, 50f }, graphic.graph.transform.GetChild(0).GetComponentsInChildren<AnalyticsGraphicPointValue>().Select(v => v.foreground.rectTransform.sizeDelta.y));
	}

	[Theory]
	[InlineData(AnalyticsGraphic.GraphReductionMethod.SKIP, new float[] { 1f, 3f, 5f, 7f })]
	[InlineData(AnalyticsGraphic.GraphReductionMethod.ADDITION, new float[] { 3f, 7f, 11f, 15f })]
	[InlineData(AnalyticsGraphic.GraphReductionMethod.AVERAGE, new float[] { 1.5f, 3.5f, 5.5f, 7.5f })]
	public void ReductionHalvesThePointsByItsMethod(AnalyticsGraphic.GraphReductionMethod method, float[] expected) {
		AnalyticsGraphic graphic = new GameObject("Graphic").AddComponent<AnalyticsGraphic>();
		graphic.reduceGraphMethod = method;
		// x 0, 2, ... 14 and y 1 to 8 halved to 4 points: SKIP keeps every other y (1, 3, 5, 7),
		// ADDITION sums pairs (1+2 = 3 ...), AVERAGE halves those sums (1.5 ...).
		List<Vector2> points = Enumerable.Range(0, 8).Select(i => new Vector2(i * 2, i + 1)).ToList();

		Assert.Equal(expected, graphic.reduceGraph(points, 0, 14, 4).Select(p => p.y));
	}

	[Fact]
	public void NumbersRoundHalfUpAndDropWholeDecimals() {
		AnalyticsGraphic graphic = new GameObject("Graphic").AddComponent<AnalyticsGraphic>();
		// 12.0004 prints as 12, while 12.5 keeps three decimals.
		Assert.Equal(("12", "12.500", "-3"), (graphic.parseToFloatint(12.0004f), graphic.parseToFloatint(12.5f), graphic.parseToFloatint(-3f)));
		Assert.Equal((3, 2, -1), (graphic.round(2.5f), graphic.round(2.49f), graphic.round(-1.7f)));
		// Three colours split the 0 to 1 range in halves: 0.75 lands halfway from yellow to green,
		// and 1.5 stays at the last colour.
		var def = new AnalyticsGraphicColorDef { colorGraph = new List<Color> { Color.red, Color.yellow, Color.green } };
		Assert.Equal((Color.Lerp(Color.yellow, Color.green, 0.5f), Color.green), (def.getColorFromPercent(0.75f), def.getColorFromPercent(1.5f)));
	}

	// ---- gauges, info lines, notes and tooltips ----

	[Fact]
	public void GaugeFillsItsLengthInTheBlendedColour() {
		AnalyticsJaugeColored gauge = Scenes.Panel<AnalyticsJaugeColored>("Gauge");
		// The fill is 200 tall: 0.75 draws 150 in the yellow-green blend, and -0.5 gives the first
		// colour, red.
		gauge.foreground.rectTransform.sizeDelta = new Vector2(20f, 200f);
		gauge.init();

		gauge.setValue(0.75f);
		Assert.Equal((150f, Color.Lerp(Color.yellow, Color.green, 0.5f)), (gauge.foreground.rectTransform.sizeDelta.y, gauge.foreground.color));
		gauge.setValue(-0.5f);
		Assert.Equal(Color.red, gauge.foreground.color);

		// A horizontal gauge scales its width instead: 2 draws 2 x 20 = 40, in the last colour.
		gauge.direction = SnapDirection.Horizontal;
		gauge.init();
		gauge.setValue(2f);
		Assert.Equal((40f, Color.green), (gauge.foreground.rectTransform.sizeDelta.x, gauge.foreground.color));
	}

	[Fact]
	public void MenuTooltipShowsTheHoveredButtonsTextUntilItIsLeft() {
		// Keys and texts pair by index; the trigger's object name, Monetization, is the key it
		// shows.
		AnalytoolLocalization.instance.keys.Add("Monetization");
		AnalytoolLocalization.instance.texts.Add("Revenue and payers");
		AnalyticsTooltipTrigger money = new GameObject("Monetization").AddComponent<AnalyticsTooltipTrigger>();
		AnalyticsTooltipTrigger cheats = new GameObject("Cheaters").AddComponent<AnalyticsTooltipTrigger>();
		AnalyticsPanelMenu menu = AnalyticsBoardManager.instance.panelMenu;

		// Leaving the earlier trigger keeps the tooltip opened by the later one; leaving the later
		// one closes it.
		cheats.OnPointerEnter(null);
		money.OnPointerEnter(null);
		cheats.OnPointerExit(null);
		Assert.Equal((true, "Revenue and payers"), (menu.tooltip.activeSelf, menu.tooltipText.text));
		money.OnPointerExit(null);
		Assert.False(menu.tooltip.activeSelf);

		AnalyticsInfoStandard info = Scenes.Panel<AnalyticsInfoStandard>("Info");
		info.setInfo("Paying users", "3");
		Assert.Equal(("Paying users", "3"), (info.infoDesc.text, info.infoValue.text));
	}

	[Fact]
	public void DeviceBarSplitsItsLengthByScene() {
		AnalyticsDeviceGraph line = Scenes.Panel<AnalyticsDeviceGraph>("Line");
		line.segment.rectTransform.sizeDelta = new Vector2(300f, 10f);
		// Segments scale by the third argument, 8: Island's 1 takes 300 x 1 / 8 = 37.5 and
		// Battle's 3 takes 112.5; the shown time and the recorded total come from the second
		// argument, 4.
		line.setTime("iPhone5", 4f, 8f, new[] { new TechLineInfo { nameTech = "Island", time = 1f, color = Color.red }, new TechLineInfo { nameTech = "Battle", time = 3f, color = Color.blue } });

		Assert.Equal(("iPhone5", "4.00s", 4f), (line.deviceName.text, line.timeText.text, line.totalTimeRecorded));
		Assert.Equal(new[] { 37.5f, 112.5f }, new[] { "Island", "Battle" }.Select(n => ((RectTransform)line.segments.Find(n)).sizeDelta.x));
	}
}
