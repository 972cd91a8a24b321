using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the analytics boards: reload computes the board from AnalyticsEngine's data and draws
/// it; loaded tells that the last reload is done.
/// </summary>
public class AnalyticsBoardResult : MonoBehaviour {

	public bool loaded;

	// A board's reload starts here, then sets loaded when it has drawn everything.
	public virtual IEnumerator reload() {
		loaded = false;
		yield return null;
	}
}
