/*
 * Draws a bar chart from integer-keyed values, where the X and Y ranges shown in four input fields
 * both filter and scale the bars. A set*Datas call stores the data and its full range, and
 * optional calls add ideal values, static labels, a color method and a compression method. calc
 * then reads the fields and clamps them to that full range, filters a copy of the data, merges
 * neighbouring keys down to about maxColumn bars, and fills pooled AnalyticsGraphBar objects.
 * recalc repeats this path with firstCalc false. dontRecalc is held while this class writes the
 * fields, and recalc returns at once while it is set.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System;

public class AnalyticsGraphicStandard : MonoBehaviour {
	/// <summary>
	/// Picks how getColor chooses bar colors: PositiveNegative and Graph3D have their own branches,
	/// and every other value goes through the matching definition's percent lookup.
	/// </summary>
	public enum AnalyticsGraphicColorMethod {
		MaxIsBest,
		MinIsBest,
		PositiveNegative,
		Graph3D,
		NoRed,
		GREEN_RED_PYRAMIDAL, RedIsBest, Upgrade
	}

	/// <summary>
	/// How compressDatas merges neighbouring X keys when there are more than maxColumn of them:
	/// NONE keeps the first key of each group, ADDITION sums the group and AVERAGE averages it.
	/// </summary>
	public enum AnalyticsGraphicCompressMethod {
		NONE,
		ADDITION,
		AVERAGE,
		/// <summary>
		/// None is a second name for NONE with the same value.
		/// </summary>
		None = NONE
	}

	public GameObject buttonPopupInfo;
	public GameObject popupInfo;
	public Text infoText;

	public Image logoGraph;
	public Text titleGraph;
	public Text xAxisText;
	public Text yAxisText;

	public Transform rootGraphBar;
	public GameObject graphBar;
	/// <summary>
	/// Pool of bar instances reused across redraws; recalcGraph only adds to it and hides whatever
	/// a redraw does not use.
	/// </summary>
	public List<AnalyticsGraphBar> allGraphBars;

	public InputField minXField;
	public InputField maxXField;
	public InputField minYField;
	public InputField maxYField;

	/// <summary>
	/// Searched by methodName, so it needs an entry for each color method in use and one for
	/// Graph3D in 3D mode, because getColor and the 3D color count read the found definition.
	/// </summary>
	public List<AnalyticsGraphicColorDef> colorDefitions;

	/// <summary>
	/// Largest number of bars drawn before neighbouring keys are merged.
	/// </summary>
	public int maxColumn;

	private string generalInfoOnTitle;
	private float valueGeneralInfo;
	private string xAxisUnit;
	private string yAxisUnit;

	/// <summary>
	/// X key to bar value; keys are day offsets from referenceDateTime when useDateAxis is set.
	/// </summary>
	private Dictionary<int, float> graphValues;
	private Dictionary<int, float> graphIdealValues;
	private Dictionary<int, string> graphStaticInfos;
	/// <summary>
	/// Per X key, named series values drawn as segments of one bar in 3D mode.
	/// </summary>
	private Dictionary<int, Dictionary<string, float>> graphValues3D;

	/// <summary>
	/// Full data range set by the set*Datas and force*Axis calls; the fields are clamped to it.
	/// </summary>
	private int minX;
	private int maxX;
	private float minY;
	private float maxY;

	private DateTime referenceDateTime;
	private bool useDateAxis = false;
	private bool use3DGraph = false;
	private bool use3DCumulativeValues = false;
	private bool useIdealValues = false;
	private bool useStaticInfo = false;
	private bool useStaticImage = false;

	private AnalyticsGraphicCompressMethod compressMethod;
	private AnalyticsGraphicColorMethod colorMethod;

	private AnalyticsGraphicColorDef currentDef;

	GameObject currentPanelBar;

	bool isFirstCalc = false;
	bool dontRecalc = false;

	/// <summary>
	/// Range actually drawn, read from the fields by getFieldValues; currentMinX is also where
	/// compression groups start.
	/// </summary>
	private int currentMinX;
	private float currentMinY;
	private int currentMaxX;
	private float currentMaxY;

	/// <summary>
	/// An axis label gets its unit in parentheses only when a unit is given, e.g. "Time" and "s"
	/// give "Time (s)"; the info button stays hidden until setInfoPopup.
	/// </summary>
	public void init(string title, string xAxis, string xAxisUnit, string yAxis, string yAxisUnit, string logo = "") {
		titleGraph.text = title;
		xAxisText.text = xAxis + (String.IsNullOrEmpty(xAxisUnit) ? String.Empty : " (" + xAxisUnit + ")");
		yAxisText.text = yAxis + (String.IsNullOrEmpty(yAxisUnit) ? String.Empty : " (" + yAxisUnit + ")");
		this.xAxisUnit = xAxisUnit;
		this.yAxisUnit = yAxisUnit;
		if (!string.IsNullOrEmpty (logo)) {
			logoGraph.sprite = GUIContentManager.instance.getSprite(logo);
		}
		buttonPopupInfo.SetActive(false);
	}

	public void setGeneralInfo(string generalInfo, float valueGeneralInfo, string unit) {
		// Adds a smaller second title line with the value to two decimals; a second call appends
		// another line instead of replacing the first.
		titleGraph.text += "\n<size=10>" + generalInfo + " : <color=#FFCC00>" + valueGeneralInfo.ToString("0.00") + " " + unit + "</color></size>";
	}

	public void setInfoPopup(string info) {
		buttonPopupInfo.SetActive(true);
		infoText.text = info;
	}

	/// <summary>
	/// The X range comes from the smallest and largest keys and the Y range from the smallest and
	/// largest values; an empty dictionary is stored but leaves the old ranges and fields as they
	/// were.
	/// </summary>
	public void setDatas(Dictionary<int, float> graphValues) {
		this.graphValues = graphValues;
		if (graphValues.Count > 0) {
			minX = graphValues.Keys.Min(c => c);
			maxX = graphValues.Keys.Max(c => c);

			minY = graphValues.Values.Min(c => c);
			maxY = graphValues.Values.Max(c => c);
			setFields ();
		}
	}

	/// <summary>
	/// Keys are day offsets from beginTime, and the X range becomes 0 to the whole days between the
	/// dates, e.g. 1 March to 31 March gives 0..30. setDatas writes the fields before useDateAxis
	/// is set, so setFields runs again to show dates.
	/// </summary>
	public void setTimedDatas(Dictionary<int, float> graphValues, DateTime beginTime, DateTime endTime) {
		this.setDatas(graphValues);
		this.referenceDateTime = beginTime;
		this.useDateAxis = true;
		minX = 0;
		maxX = (int)(endTime - beginTime).TotalDays;
		setFields ();
	}

	public void setMultidimentionalDatas(Dictionary<int, float> graphValues, Dictionary<int, Dictionary<string, float>> graphValues3D, bool cumulativeValues) {
		this.graphValues = graphValues;
		this.graphValues3D = graphValues3D;
		// graphValues gives each bar's total and the ranges. graphValues3D needs a series
		// dictionary for every key that ends up drawn, because recalcGraph indexes it by those
		// keys.
		this.setColorMethod(AnalyticsGraphicColorMethod.Graph3D);
		if (graphValues.Count > 0) {
			minX = graphValues.Keys.Min(c => c);
			maxX = graphValues.Keys.Max(c => c);

			minY = graphValues.Values.Min(c => c);
			maxY = graphValues.Values.Max(c => c);
			setFields ();
			use3DGraph = true;
			use3DCumulativeValues = cumulativeValues;
		}
	}

	public void setMultidimentionalTimedDatas(Dictionary<int, float> graphValues, Dictionary<int, Dictionary<string, float>> graphValues3D, DateTime beginTime, DateTime endTime, bool cumulativeValues) {
		this.setMultidimentionalDatas (graphValues, graphValues3D, cumulativeValues);
		// Same X handling as setTimedDatas, layered on the 3D setup.
		this.referenceDateTime = beginTime;
		this.useDateAxis = true;
		minX = 0;
		maxX = (int)(endTime - beginTime).TotalDays;
		setFields ();
	}

	public void setIdealValues(Dictionary<int, float> graphIdealValues) {
		this.graphIdealValues = graphIdealValues;
		// Raises maxY so the ideal marks fit. setDatas must run first because graphValues is read
		// here, and both dictionaries must be non-empty because Max throws on an empty sequence.
		maxY = Mathf.Max (graphValues.Values.Max (c => c), graphIdealValues.Values.Max (c => c));
		useIdealValues = true;
	}

	public void setStaticInfos(Dictionary<int, string> graphStaticInfos, bool isPicto = false) {
		this.graphStaticInfos = graphStaticInfos;
		useStaticInfo = true;
		useStaticImage = isPicto;
		// The static labels take the place of the X axis, so the X range fields and the axis label
		// are hidden; the drawn X range then stays the full data range.
		maxXField.gameObject.SetActive (false);
		minXField.gameObject.SetActive (false);
		xAxisText.gameObject.SetActive (false);
	}

	public void setCompressionMethod(AnalyticsGraphicCompressMethod method) {
		this.compressMethod = method;
	}

	public void setColorMethod(AnalyticsGraphicColorMethod method) {
		this.colorMethod = method;
		this.currentDef = colorDefitions.Find (c => c.methodName == this.colorMethod);
		// PositiveNegative bars are drawn by magnitude from zero, so the Y range folds to
		// 0..largest magnitude, e.g. values -8..5 give 0..8. This must follow the data call, which
		// resets minY and maxY, and the fields are not rewritten here.
		if (colorMethod == AnalyticsGraphicColorMethod.PositiveNegative) {
			maxY = Mathf.Max (Mathf.Abs(minY), maxY);
			minY = 0.0f;
		}
	}

	/// <summary>
	/// Replaces the full X range and rewrites the fields; a later set*Datas call replaces it again.
	/// </summary>
	public void forceXAxis(int minX, int maxX) {
		this.minX = minX;
		this.maxX = maxX;
		setFields ();
	}

	/// <summary>
	/// The Y bounds are taken as ints.
	/// </summary>
	public void forceYAxis(int minY, int maxY) {
		this.minY = minY;
		this.maxY = maxY;
		setFields ();
	}

	public string getXUnit() {
		return this.xAxisUnit;
	}

	public string getYUnit() {
		return this.yAxisUnit;
	}

	public string getYAxisText() {
		return maxYField.text;
	}

	/// <summary>
	/// For percent-based methods, value is a bar's fraction of currentMaxY. For PositiveNegative it
	/// is the raw value, and a negative value picks the second color. For Graph3D, value is ignored
	/// and index picks a color cyclically, e.g. index 4 with 3 colors gives color 1.
	/// </summary>
	public Color getColor(float value, int index = 0) {
		switch (currentDef.methodName) {
		case AnalyticsGraphicColorMethod.PositiveNegative:
			if (value < 0) {
				return currentDef.colorGraph[1];
			} else {
				return currentDef.colorGraph [0];
			}
		case AnalyticsGraphicColorMethod.Graph3D:
			return currentDef.colorGraph[index%currentDef.colorGraph.Count];
		default:
			return currentDef.getColorFromPercent (value);
		}
	}

	public void setFields() {
		// recalc returns at once while this flag is set, so writing the texts cannot start a
		// nested recalculation.
		dontRecalc = true;
		if (!useDateAxis) {
			minXField.text = minX.ToString ("0");
			maxXField.text = maxX.ToString ("0");
		} else {
			// Dates are written as dd/MM/yyyy, the form getFieldValues splits back on '/'.
			minXField.text = referenceDateTime.Day.ToString("00") + "/" + referenceDateTime.Month.ToString("00") + "/" + referenceDateTime.Year.ToString("0000");
			maxXField.text = referenceDateTime.AddDays(maxX).Day.ToString("00") + "/" + referenceDateTime.AddDays(maxX).Month.ToString("00") + "/" + referenceDateTime.AddDays(maxX).Year.ToString("0000");
		}

		minYField.text = minY.ToString ("0.00");
		maxYField.text = maxY.ToString ("0.00");
		dontRecalc = false;
	}

	/// <summary>
	/// Only one detail panel is shown at a time: showing a new one hides the previous one.
	/// </summary>
	public void showPanelBar(GameObject panel) {
		if (panel != currentPanelBar) {
			if (currentPanelBar != null) {
				currentPanelBar.SetActive (false);
			}
			currentPanelBar = panel;
			currentPanelBar.SetActive (true);
		}
	}

	public void hidePanelBar(GameObject panel) {
		// Any panel other than the current one is ignored, so hiding a panel that was already
		// replaced has no effect.
		if (panel == currentPanelBar) {
			if (currentPanelBar != null) {
				currentPanelBar.SetActive (false);
			}
			currentPanelBar = null;
		}
	}

	public void showPopupInfo() {
		popupInfo.SetActive (true);
	}

	public void hidePopupInfo() {
		popupInfo.SetActive (false);
	}

	/// <summary>
	/// isFirstCalc is true only during this call, which lets compressDatas raise maxY to fit merged
	/// values on the first draw only.
	/// </summary>
	public void calc(bool firstCalc = true) {
		isFirstCalc = firstCalc;
		getFieldValues ();
		recalcGraph ();
		isFirstCalc = false;
	}

	/// <summary>
	/// Skipped while the fields are being written; otherwise redraws with the loading panel shown
	/// around the work.
	/// </summary>
	public void recalc() {
		if (dontRecalc) {
			return;
		}
		AnalyticsBoardManager.instance.panelLoading.showLoading (false);
		calc (false);
		AnalyticsBoardManager.instance.panelLoading.hideLoading ();
	}

	public void recalcGraph() {
		// Works on filtered copies, so compression never changes the stored data and a wider range
		// can be redrawn later.
		var localGraphValues= new Dictionary<int, float>();
		var localGraphIdealValues = new Dictionary<int, float>();
		var localGraph3DValues= new Dictionary<int, Dictionary<string, float>>();
		
		foreach(var value in graphValues) {
			// Keeps only keys inside the inclusive current range.
			if (value.Key >= currentMinX && value.Key <= currentMaxX) {
				localGraphValues.Add(value.Key, value.Value);
			}
		}

		compressDatas (ref localGraphValues);

		if (useIdealValues) {
			foreach(var value in graphIdealValues) {
				if (value.Key >= currentMinX && value.Key <= currentMaxX) {
					localGraphIdealValues.Add(value.Key, value.Value);
				}
			}
			compressDatas (ref localGraphIdealValues);
		}

		if (use3DGraph) {
			foreach(KeyValuePair<int, Dictionary<string, float>> item in graphValues3D) {
				if (item.Key >= currentMinX && item.Key <= currentMaxX) {
					// Each inner series dictionary is copied as well, because compress3DDatas adds
					// into the inner dictionaries.
					Dictionary<string, float> calcValues = new Dictionary<string, float> ();
					foreach (var dicItem in item.Value) {
						calcValues.Add (dicItem.Key, dicItem.Value);
					}
					localGraph3DValues.Add (item.Key, calcValues);
				}
			}
			compress3DDatas (ref localGraph3DValues);
		}

		// Every pooled bar is hidden first, so bars left from a larger earlier draw stay hidden.
		foreach (AnalyticsGraphBar graphBar in allGraphBars) {
			graphBar.gameObject.SetActive(false);
		}

		// i walks the pool. Once the pool runs out, recreateNewBar makes every later bar a new
		// instance that is added to the pool.
		int i = 0;
		int total = localGraphValues.Count;
		Dictionary<string, int> dicColorItemAssociation = new Dictionary<string, int>();
		int currentColorItem = 0;
		bool recreateNewBar = false;
		for (int barIndex = 0; barIndex < total; barIndex++) {
			AnalyticsGraphBar graph;
			if (i < allGraphBars.Count && !recreateNewBar) {
				graph = allGraphBars[i];
				++i;
				graph.gameObject.SetActive(true);
				// Moving each reused bar to the end of its siblings lays the bars out in the order
				// they are filled.
				graph.transform.SetAsLastSibling();
			} else {
				GameObject newGO = Instantiate (graphBar, graphBar.transform.position, graphBar.transform.rotation) as GameObject;
				newGO.transform.SetParent (rootGraphBar);
				newGO.transform.localScale = Vector3.one;
				newGO.transform.localPosition = Vector3.zero;
				newGO.SetActive (true);
				graph = newGO.GetComponent<AnalyticsGraphBar> ();
				graph.master = this;
				allGraphBars.Add (graph);
				recreateNewBar = true;
			}

			if (use3DGraph == false) {
				// Bars take the filtered entries in the dictionary's enumeration order.
				KeyValuePair<int, float> valueOnGraph = localGraphValues.ElementAt (barIndex);
				string textValue = valueOnGraph.Key.ToString ("0");
				if (useDateAxis) {
					textValue = referenceDateTime.AddDays (valueOnGraph.Key).Day.ToString ("00") + "/" + referenceDateTime.AddDays (valueOnGraph.Key).Month.ToString ("00") + "/" + referenceDateTime.AddDays (valueOnGraph.Key).Year.ToString ("0000");
				}
				string textInfo = valueOnGraph.Value.ToString ("0.00");
				// The height is the magnitude over the folded range, e.g. -5 with a 0..8 range
				// gives 0.625 and the negative color.
				if (currentDef.methodName == AnalyticsGraphicColorMethod.PositiveNegative) {
					graph.setBaseValue (Mathf.Abs (valueOnGraph.Value) / Mathf.Max (Mathf.Abs (currentMinY), currentMaxY),
											textValue,
											textInfo,
											getColor (valueOnGraph.Value));
					
				} else {
					// The height and the color use the fraction of currentMaxY, e.g. 3 with a max
					// of 12 gives 0.25; a value above currentMaxY gives a fraction above 1.
					graph.setBaseValue (valueOnGraph.Value / currentMaxY,
											textValue,
											textInfo,
											getColor (valueOnGraph.Value / currentMaxY));
				}
				if (useIdealValues && localGraphIdealValues.ContainsKey (valueOnGraph.Key)) {
					// Ideal marks use the same scale as the bars.
					graph.setIdealValue (localGraphIdealValues [valueOnGraph.Key] / currentMaxY);
				}
				if (useStaticInfo && this.graphStaticInfos.ContainsKey (valueOnGraph.Key)) {
					graph.displayStaticInfo (this.graphStaticInfos [valueOnGraph.Key], this.useStaticImage);
				}
			} else {
				KeyValuePair<int, float> valueOnGraph = localGraphValues.ElementAt (barIndex);
				Dictionary<string, float> graphItems = localGraph3DValues [valueOnGraph.Key];
				List<AnalyticsGraph3DValue> graph3DItems = new List<AnalyticsGraph3DValue> ();
				float lastSumValue = 0.0f;
				// Number of Graph3D colors, used to wrap series color indices.
				int numberOfElements = colorDefitions.Find(c => c.methodName == AnalyticsGraphicColorMethod.Graph3D).colorGraph.Count;
				foreach (var item in graphItems) {
					AnalyticsGraph3DValue graphItem = new AnalyticsGraph3DValue ();
					// Cumulative mode stacks segments by giving each one the running total, e.g.
					// with currentMaxY 10 the values 2 and 3 give 0.2 and 0.5, while each label
					// keeps its own value.
					if (use3DCumulativeValues) {
						lastSumValue += item.Value / currentMaxY;
						graphItem.value = lastSumValue;
					} else {
						graphItem.value = item.Value / currentMaxY;
					}

					graphItem.textValue = item.Value.ToString ("0.00");
					graphItem.desc = item.Key;
					// A series keeps one color across every bar of this redraw, and each new
					// series takes the next index with wrapping, e.g. with 3 colors the series A,
					// B, C, D get 0, 1, 2, 0.
					if (dicColorItemAssociation.ContainsKey (item.Key)) {
						graphItem.color = getColor (0, dicColorItemAssociation [item.Key]);
					} else {
						dicColorItemAssociation [item.Key] = currentColorItem;
						graphItem.color = getColor (0, currentColorItem);
						currentColorItem ++;
						if (currentColorItem >= numberOfElements) {
							currentColorItem = 0;
						}
					}
					graph3DItems.Add (graphItem);
				}

				string textTitle = valueOnGraph.Key.ToString ("0");
				if (useDateAxis) {
					textTitle = referenceDateTime.AddDays (valueOnGraph.Key).Day.ToString ("00") + "/" + referenceDateTime.AddDays (valueOnGraph.Key).Month.ToString ("00") + "/" + referenceDateTime.AddDays (valueOnGraph.Key).Year.ToString ("0000");
				}
				string textSum = valueOnGraph.Value.ToString ("0.00");
				// The bar's overall height comes from graphValues, not from the sum of its series.
				graph.setMultipleValues (valueOnGraph.Value/currentMaxY, textTitle, textSum, graph3DItems);
				if (useIdealValues && localGraphIdealValues.ContainsKey (valueOnGraph.Key)) {
					graph.setIdealValue (localGraphIdealValues [valueOnGraph.Key] / currentMaxY);
				}
			}
		}
	}

	/// <summary>
	/// Reads the fields into the current range and falls back to the full range when a field does
	/// not parse. The minimum is raised to the full minimum and the maximum lowered to the full
	/// maximum, so the fields can narrow the range but not widen it. Any corrected field is
	/// rewritten.
	/// </summary>
	public void getFieldValues() {
		dontRecalc = true;
		currentMinY = minY;
		if (!float.TryParse (minYField.text, out currentMinY)) {
			currentMinY = minY;
			minYField.text = minY.ToString ("0.00");
		}
		if (currentMinY < minY) {
			currentMinY = minY;
			minYField.text = minY.ToString ("0.00");
		}

		currentMaxY = maxY;
		if (!float.TryParse (maxYField.text, out currentMaxY)) {
			currentMaxY = maxY;
			maxYField.text = maxY.ToString ("0.00");
		}
		if (currentMaxY > maxY) {
			currentMaxY = maxY;
			maxYField.text = maxY.ToString ("0.00");
		}

		currentMinX = minX;
		currentMaxX = maxX;
		if (!useDateAxis) {
			if (!int.TryParse (minXField.text, out currentMinX)) {
				currentMinX = minX;
				minXField.text = minX.ToString ("0");
			}
			if (currentMinX < minX) {
				currentMinX = minX;
				minXField.text = minX.ToString ("0");
			}

			if (!int.TryParse (maxXField.text, out currentMaxX)) {
				currentMaxX = maxX;
				maxXField.text = maxX.ToString ("0");
			}
			if (currentMaxX > maxX) {
				currentMaxX = maxX;
				maxXField.text = maxX.ToString ("0");
			}
		} else {
			try {
				// The text is split as day/month/year, e.g. 05/03 with a reference of 01/03 in the
				// same year gives currentMinX 4. Any parse or index error resets the text and
				// leaves currentMinX at minX.
				string[] minDateStringArray = minXField.text.Split(new char[] { '/' });
				DateTime minDateFromField = new DateTime(int.Parse(minDateStringArray[2]), int.Parse(minDateStringArray[1]), int.Parse(minDateStringArray[0]));
				currentMinX = (int)(minDateFromField - referenceDateTime).TotalDays;
				if (currentMinX < minX) {
					currentMinX = minX;
					minXField.text = referenceDateTime.Day.ToString("00") + "/" + referenceDateTime.Month.ToString("00") + "/" + referenceDateTime.Year.ToString("0000");
				}
			} catch (Exception) {
				minXField.text = referenceDateTime.Day.ToString("00") + "/" + referenceDateTime.Month.ToString("00") + "/" + referenceDateTime.Year.ToString("0000");
			}

			try {
				string[] maxDateStringArray = maxXField.text.Split(new char[] { '/' });
				DateTime maxDateFromField = new DateTime(int.Parse(maxDateStringArray[2]), int.Parse(maxDateStringArray[1]), int.Parse(maxDateStringArray[0]));
				// The day count is truncated to whole days; a date past the full range is pulled
				// back to maxX, and a failed parse leaves currentMaxX at maxX.
				currentMaxX = (int)(maxDateFromField - referenceDateTime).TotalDays;
				if (currentMaxX > maxX) {
					currentMaxX = maxX;
					maxXField.text = referenceDateTime.AddDays(maxX).Day.ToString("00") + "/" + referenceDateTime.AddDays(maxX).Month.ToString("00") + "/" + referenceDateTime.AddDays(maxX).Year.ToString("0000");
				}
			} catch (Exception) {
				maxXField.text = referenceDateTime.AddDays(maxX).Day.ToString("00") + "/" + referenceDateTime.AddDays(maxX).Month.ToString("00") + "/" + referenceDateTime.AddDays(maxX).Year.ToString("0000");
			}
		}
		dontRecalc = false;
	}

	/// <summary>
	/// Collapses groups of compressWithDiviser + 1 consecutive keys, starting at currentMinX, onto
	/// each group's first key.
	/// </summary>
	public void compressDatas(ref Dictionary<int, float> graphValuesCalc) {
		int compressWithDiviser = 0;
		int currentTotal = graphValuesCalc.Count;
		// Finds the smallest divisor at which Count / (divisor + 1) fits maxColumn, e.g. 100
		// values with maxColumn 30 give 50, 33, then 25, so the divisor is 3, the groups hold 4
		// keys and about 25 bars remain.
		while (currentTotal > maxColumn) {
			currentTotal = graphValuesCalc.Count / (compressWithDiviser + 2);
			compressWithDiviser ++;
		}
		int total = graphValuesCalc.Count;
		if (compressWithDiviser > 0) {
			switch (this.compressMethod) {
			case AnalyticsGraphicCompressMethod.NONE:
				// Drops every key after the first in each group; j++ together with the added
				// divisor moves one whole group per pass.
				for (int j = 0; j < total; j++) {
					for (int k = 1; k <= compressWithDiviser; k++) {
						if (graphValuesCalc.ContainsKey (currentMinX + j + k )) {
							graphValuesCalc.Remove (currentMinX + j + k);
						}
					}
					j += compressWithDiviser;
				}
				break;
			case AnalyticsGraphicCompressMethod.ADDITION:
				// e.g. keys 0..3 holding 1, 2, 3, 4 collapse to key 0 holding 10. A group whose
				// first key is missing still gets that key when another key is present, with the
				// start read as 0 by TryGetValue.
				for (int i = 0; i < total; i++) {
					float localValue = 0;
					bool hasValue = graphValuesCalc.ContainsKey (currentMinX + i);
					for (int j = 1; j <= compressWithDiviser; j++) {
						if (graphValuesCalc.ContainsKey (currentMinX + i + j)) {
							localValue += graphValuesCalc [currentMinX + i + j];
							graphValuesCalc.Remove (currentMinX + i + j);
							hasValue = true;
						}
					}
					if (hasValue) {
						float startValue;
						graphValuesCalc.TryGetValue (currentMinX + i, out startValue);
						graphValuesCalc [currentMinX + i] = startValue + localValue;
					}
					i += compressWithDiviser;
				}
				break;
			case AnalyticsGraphicCompressMethod.AVERAGE:
				// Divides by the number of keys actually present, e.g. 1, 2, 3, 4 give 2.5, and a
				// group holding only 2 and 4 gives 3.
				for (int i = 0; i < total; i++) {
					float localValue = 0;
					float localTotal = graphValuesCalc.ContainsKey (currentMinX + i) ? 1.0f : 0.0f;
					for (int j = 1; j <= compressWithDiviser; j++) {
						if (graphValuesCalc.ContainsKey (currentMinX + i + j)) {
							localValue += graphValuesCalc [currentMinX + i + j];
							localTotal += 1.0f;
							graphValuesCalc.Remove (currentMinX + i + j);
						}
					}
					if (localTotal > 0) {
						float startValue;
						graphValuesCalc.TryGetValue (currentMinX + i, out startValue);
						graphValuesCalc [currentMinX + i] = (startValue + localValue) / localTotal;
					}
					i += compressWithDiviser;
				}
				break;
			}
			// On the first calc only, merged sums can exceed the original maxY. maxY is raised to fit
			// the merged values, and getFieldValues refreshes currentMaxY before the bars are
			// scaled.
			if (isFirstCalc && graphValuesCalc.Values.Count > 0) {
				this.maxY = Mathf.Max (this.maxY, graphValuesCalc.Values.Max (c => c));
				this.maxYField.text = this.maxY.ToString ("0.00");
				getFieldValues ();
			}
		}
	}

	/// <summary>
	/// Uses the same grouping as compressDatas but merges per series name inside each bar, and it
	/// does not change maxY.
	/// </summary>
	public void compress3DDatas(ref Dictionary<int, Dictionary<string, float>> graph3DValuesCalc) {
		int compressWithDiviser = 0;
		int currentTotal = graph3DValuesCalc.Count;
		while (currentTotal > maxColumn) {
			currentTotal = graph3DValuesCalc.Count / (compressWithDiviser + 2);
			compressWithDiviser ++;
		}
		int total = graph3DValuesCalc.Count;
		if (compressWithDiviser > 0) {
			switch (this.compressMethod) {
			case AnalyticsGraphicCompressMethod.NONE:
				for (int i = 0; i < total; i++) {
					for (int j = 1; j <= compressWithDiviser; j++) {
						if (graph3DValuesCalc.ContainsKey (currentMinX + i + j )) {
							graph3DValuesCalc.Remove (currentMinX + i + j);
						}
					}
					i += compressWithDiviser;
				}
				break;
			case AnalyticsGraphicCompressMethod.ADDITION:
				// Series are summed by name into the group's first key, which is created empty if
				// missing, e.g. A=1 and A=2 become A=3.
				for (int i = 0; i < total; i++) {
					Dictionary<string, float> localValues = new Dictionary<string, float>();
					for (int j = 1; j <= compressWithDiviser; j++) {
						if (graph3DValuesCalc.ContainsKey (currentMinX + i + j)) {
							foreach (KeyValuePair<string, float> valuescalc in graph3DValuesCalc[currentMinX + i + j]) {
								if (localValues.ContainsKey (valuescalc.Key)) {
									localValues [valuescalc.Key] += valuescalc.Value;
								} else {
									localValues [valuescalc.Key] = valuescalc.Value;
								}
							}
							graph3DValuesCalc.Remove (currentMinX + i + j);
						}
					}
					if (!graph3DValuesCalc.ContainsKey (currentMinX + i)) {
						graph3DValuesCalc [currentMinX + i] = new Dictionary<string, float> ();
					}
					foreach (KeyValuePair<string, float> valuescalc in localValues) {
						if (graph3DValuesCalc [currentMinX + i].ContainsKey(valuescalc.Key)) {
							graph3DValuesCalc [currentMinX + i] [valuescalc.Key] += valuescalc.Value;
						} else {
							graph3DValuesCalc [currentMinX + i] [valuescalc.Key] = valuescalc.Value;
						}
					}
					i += compressWithDiviser;
				}
				break;
			case AnalyticsGraphicCompressMethod.AVERAGE:
				// localCount counts each series in the later keys, and the first key's own value
				// counts once more, e.g. A=2 followed by A=4 and A=6 gives (2 + 10) / 3 = 4. A
				// series missing at the first key is averaged over its later values only.
				for (int i = 0; i < total; i++) {
					Dictionary<string, float> localValues = new Dictionary<string, float>();
					Dictionary<string, float> localCount = new Dictionary<string, float>();
					for (int j = 1; j <= compressWithDiviser; j++) {
						if (graph3DValuesCalc.ContainsKey (currentMinX + i + j)) {
							foreach (KeyValuePair<string, float> valuescalc in graph3DValuesCalc[currentMinX + i + j]) {
								if (localValues.ContainsKey (valuescalc.Key)) {
									localValues [valuescalc.Key] += valuescalc.Value;
								} else {
									localValues [valuescalc.Key] = valuescalc.Value;
								}
								if (localCount.ContainsKey(valuescalc.Key)) {
									localCount[valuescalc.Key] += 1.0f;
								} else {
									localCount[valuescalc.Key] = 1.0f;
								}
							}
							graph3DValuesCalc.Remove (currentMinX + i + j);
						}
					}
					if (!graph3DValuesCalc.ContainsKey (currentMinX + i)) {
						graph3DValuesCalc [currentMinX + i] = new Dictionary<string, float> ();
					}
					foreach (KeyValuePair<string, float> valuescalc in localValues) {
						if (graph3DValuesCalc [currentMinX + i].ContainsKey(valuescalc.Key)) {
							graph3DValuesCalc [currentMinX + i] [valuescalc.Key] = (graph3DValuesCalc [currentMinX + i] [valuescalc.Key] + valuescalc.Value) / (localCount[valuescalc.Key] + 1.0f);
						} else {
							graph3DValuesCalc [currentMinX + i] [valuescalc.Key] = valuescalc.Value/localCount[valuescalc.Key];
						}
					}
					i += compressWithDiviser;
				}
				break;
			}
		}
	}
}
