using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One bar of an AnalyticsGraphicStandard (its master). Heights are shares of the chart's top value:
/// the bar image's height at start is the full height, and a share above 1 is drawn full. The X
/// label sits under the bar; an ideal mark, a static text or picture (in place of the X label) and
/// stacked segments come on request. Hovering shows the bar's panel with the X and the value in the
/// chart's units.
/// </summary>
public class AnalyticsGraphBar : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public AnalyticsGraphicStandard master;

	public Image bar;
	public Text xText;
	public Text valueText;
	public Image idealMark;
	public Text staticText;
	public Image staticImage;
	// The stacked segments: copies of segment, under segments.
	public Transform segments;
	public Image segment;
	public GameObject panel;
	public Text panelText;

	float fullHeight;
	List<GameObject> madeSegments = new List<GameObject>();

	void Awake() {
		fullHeight = bar.rectTransform.sizeDelta.y;
	}

	// Bars are pooled by the chart: each value resets what an earlier one showed.
	void clear(string xLabel) {
		foreach (GameObject go in madeSegments) {
			Destroy(go);
		}
		madeSegments.Clear();
		idealMark.gameObject.SetActive(false);
		staticText.gameObject.SetActive(false);
		staticImage.gameObject.SetActive(false);
		xText.gameObject.SetActive(true);
		xText.text = xLabel;
		panel.SetActive(false);
	}

	float height(float ratio) {
		return Mathf.Clamp01(ratio) * fullHeight;
	}

	public void setBaseValue(float heightRatio, string xLabel, string value, Color color) {
		clear(xLabel);
		bar.gameObject.SetActive(true);
		bar.color = color;
		bar.rectTransform.sizeDelta = new Vector2(bar.rectTransform.sizeDelta.x, height(heightRatio));
		valueText.text = value;
		panelText.text = xLabel + " " + master.getXUnit() + "\n" + value + " " + master.getYUnit();
	}

	public void setIdealValue(float ratio) {
		idealMark.gameObject.SetActive(true);
		idealMark.rectTransform.anchoredPosition = new Vector2(idealMark.rectTransform.anchoredPosition.x, height(ratio));
	}

	// A picture is the sprite of that name.
	public void displayStaticInfo(string text, bool isPicto) {
		xText.gameObject.SetActive(false);
		if (isPicto) {
			staticImage.sprite = GUIContentManager.instance.getSprite(text);
			staticImage.gameObject.SetActive(true);
		} else {
			staticText.text = text;
			staticText.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Each segment rises from the bottom to its value, the tallest behind, so both running totals
	/// (stacked) and separate values (overlapping) show. The bar itself is not drawn.
	/// </summary>
	public void setMultipleValues(float totalRatio, string xLabel, string sum, List<AnalyticsGraph3DValue> values) {
		clear(xLabel);
		bar.gameObject.SetActive(false);
		valueText.text = sum;
		string lines = xLabel + " " + master.getXUnit() + "\n" + sum + " " + master.getYUnit();
		List<AnalyticsGraph3DValue> tallestFirst = new List<AnalyticsGraph3DValue>(values);
		tallestFirst.Sort((a, b) => b.value.CompareTo(a.value));
		foreach (AnalyticsGraph3DValue value in tallestFirst) {
			Image part = Instantiate(segment) as Image;
			part.transform.SetParent(segments, false);
			part.transform.SetAsLastSibling();
			part.color = value.color;
			part.rectTransform.sizeDelta = new Vector2(part.rectTransform.sizeDelta.x, height(value.value));
			part.gameObject.SetActive(true);
			madeSegments.Add(part.gameObject);
		}
		foreach (AnalyticsGraph3DValue value in values) {
			lines += "\n<color=#" + ColorUtility.ToHtmlStringRGB(value.color) + ">" + value.desc + " : " + value.textValue + "</color>";
		}
		panelText.text = lines;
	}

	public void OnPointerEnter(PointerEventData eventData) {
		master.showPanelBar(panel);
	}

	public void OnPointerExit(PointerEventData eventData) {
		master.hidePanelBar(panel);
	}
}
