using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The analytics tool's texts: a chart's title, axis names and logo name go through Get. A text
/// with no entry stays as it is, so boards can pass plain English or already localised texts.
/// </summary>
public class AnalytoolLocalization : MonoBehaviour {

	public static AnalytoolLocalization instance;

	// The tool's entries, key and text at the same index.
	public List<string> keys = new List<string>();
	public List<string> texts = new List<string>();

	void Awake() {
		if (instance == null) {
			instance = this;
		}
	}

	public string Get(string key) {
		int index = keys.IndexOf(key);
		return index >= 0 ? texts[index] : key;
	}
}
