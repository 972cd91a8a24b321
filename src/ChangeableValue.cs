using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An axis bound of a point chart (AnalyticsGraphic) that the user can type: nameEntry is the bound
/// ("MinX", "MaxX", "MinY" or "MaxY"). standardValue is the text the chart gave; a typed text the
/// chart refuses goes back to it, one it takes draws the chart again.
/// </summary>
public class ChangeableValue : MonoBehaviour {

	public AnalyticsGraphic graph;
	public string nameEntry;
	public InputField field;
	public string standardValue;

	public void SetValue(string value) {
		standardValue = value;
		field.text = value;
	}

	// The field's end of edit.
	public void valueTyped() {
		if (string.IsNullOrEmpty(graph.recordInput(nameEntry, field.text))) {
			field.text = standardValue;
		} else {
			graph.construct();
		}
	}
}
