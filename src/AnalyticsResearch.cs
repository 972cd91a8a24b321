/*
 * Holds a research entry's percent label, colored gauge and icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalyticsResearch : MonoBehaviour {
	public Text percent;
	public AnalyticsJaugeColored jauge;
	public Image icon;
}
