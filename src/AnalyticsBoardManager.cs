using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The analytics tool's controller: the loading overlay, the menu with its tooltips, and the boards,
/// which it draws again when the cohort panel closes on a new cohort.
/// </summary>
public class AnalyticsBoardManager : MonoBehaviour {

	public static AnalyticsBoardManager instance;

	public AnalyticsPanelLoading panelLoading;
	public AnalyticsPanelMenu panelMenu;
	public List<AnalyticsBoardResult> boards = new List<AnalyticsBoardResult>();

	void Awake() {
		if (instance == null) {
			instance = this;
		}
	}

	/// <summary>
	/// noChanges is false when a query of the cohort panel found users: the boards on screen then
	/// show the old cohort, so they reload.
	/// </summary>
	public void cohortClosed(bool noChanges) {
		if (noChanges) {
			return;
		}
		foreach (AnalyticsBoardResult board in boards) {
			if (board != null && board.gameObject.activeInHierarchy) {
				StartCoroutine(reloadBoard(board));
			}
		}
	}

	IEnumerator reloadBoard(AnalyticsBoardResult board) {
		panelLoading.showLoading();
		yield return StartCoroutine(board.reload());
		panelLoading.hideLoading();
	}
}
