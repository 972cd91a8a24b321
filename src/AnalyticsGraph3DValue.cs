using UnityEngine;

/// <summary>
/// One segment of a stacked bar of AnalyticsGraphicStandard: its height as a share of the chart's
/// top value, the value as shown, the series it belongs to and its colour.
/// </summary>
public class AnalyticsGraph3DValue {
	public float value;
	public string textValue;
	public string desc;
	public Color color;
}
