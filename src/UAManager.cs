using UnityEngine;

/// <summary>
/// The user-acquisition chart's scale, shared by its bars (UAGraphObject): a bar's height is
/// maxWidth times its share of currentMax, the highest acquired + lost + returning total.
/// </summary>
public class UAManager : MonoBehaviour {

	public static UAManager instance;

	public float currentMax;
	// Height of a bar at the maximum.
	public float maxWidth = 300f;

	void Awake() {
		if (instance == null) {
			instance = this;
		}
	}

	// A new maximum rescales the bars already drawn.
	public void changeCurrentMax(int max) {
		currentMax = max;
		foreach (UAGraphObject graph in FindObjectsOfType<UAGraphObject>()) {
			graph.refresh();
		}
	}
}
