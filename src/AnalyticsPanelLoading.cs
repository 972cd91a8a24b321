using UnityEngine;

/// <summary>
/// The analytics tool's loading overlay (AnalyticsBoardManager.panelLoading): shown while data
/// loads or a board computes, hidden when it is done.
/// </summary>
public class AnalyticsPanelLoading : MonoBehaviour {

	public void showLoading() {
		gameObject.SetActive(true);
	}

	public void hideLoading() {
		gameObject.SetActive(false);
	}
}
