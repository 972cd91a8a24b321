/*
 * Fills a description label and a value label for one analytics entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalyticsInfoStandard : MonoBehaviour {
	public Text infoDesc;
	public Text infoValue;

	public void setInfo(string desc, string value) {
		infoDesc.text = desc;
		infoValue.text = value;
	}
}
