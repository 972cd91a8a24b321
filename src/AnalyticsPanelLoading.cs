using UnityEngine;

/// <summary>
/// The analytics tool's loading overlay (AnalyticsBoardManager.panelLoading): shown while data
/// loads or a board computes, hidden when it is done. A chart drawn again at once (withText false)
/// shows the overlay without its loading message.
/// </summary>
public class AnalyticsPanelLoading : MonoBehaviour {

	public GameObject loadingText;

	public void showLoading(bool withText = true) {
		gameObject.SetActive(true);
		loadingText.SetActive(withText);
	}

	public void hideLoading() {
		gameObject.SetActive(false);
	}
}
