using UnityEngine;

/// <summary>
/// The analytics tool's chart factory: the chart prefabs the boards copy. graph is the point chart
/// (AnalyticsGraphic); graphicStandard and infoStandard are the bar chart and the info line that
/// AnalyticsBoardResult.getNewGraphicStandard and getNewInfoStandard add to a board.
/// </summary>
public class AnalyticsGraphEngine : MonoBehaviour {

	public static AnalyticsGraphEngine instance;

	public GameObject graph;
	public GameObject graphicStandard;
	public GameObject infoStandard;

	void Awake() {
		if (instance == null) {
			instance = this;
		}
	}

	// A new point chart, last under parent.
	public AnalyticsGraphic instantiateNewGraph(Transform parent) {
		GameObject go = Instantiate(graph) as GameObject;
		go.transform.SetParent(parent, false);
		go.transform.SetAsLastSibling();
		go.SetActive(true);
		return go.GetComponent<AnalyticsGraphic>();
	}
}
