using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One device's loading-time bar on the tech status board: the device's name, its time, and one
/// coloured segment per scene, each as long as its time over the scale's maximum (scaleMax fills
/// the bar area, whose width at start is the full length).
/// </summary>
public class AnalyticsDeviceGraph : MonoBehaviour {

	public Text deviceName;
	public Text timeText;
	// The segments: copies of segment, under segments.
	public Transform segments;
	public Image segment;
	// The bar's time, by which the board orders the bars.
	public float totalTimeRecorded;

	public void setTime(string device, float time, float scaleMax, TechLineInfo[] lines) {
		totalTimeRecorded = time;
		deviceName.text = device;
		timeText.text = time.ToString("0.00") + "s";
		float fullWidth = segment.rectTransform.sizeDelta.x;
		foreach (TechLineInfo line in lines) {
			Image part = Instantiate(segment) as Image;
			part.transform.SetParent(segments, false);
			part.transform.SetAsLastSibling();
			part.name = line.nameTech;
			part.color = line.color;
			part.rectTransform.sizeDelta = new Vector2(Mathf.Clamp01(line.time / scaleMax) * fullWidth, part.rectTransform.sizeDelta.y);
			part.gameObject.SetActive(true);
		}
	}
}
