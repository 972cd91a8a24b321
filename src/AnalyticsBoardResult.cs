using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the analytics boards: reload computes the board from AnalyticsEngine's data and draws
/// it; loaded tells that the last reload is done. The charts and info lines a board asks for are
/// copies of AnalyticsGraphEngine's prefabs, added last under content; the next reload removes them.
/// </summary>
public class AnalyticsBoardResult : MonoBehaviour {

	public bool loaded;
	// Where the board's charts and info lines go; the board itself when none is set.
	public Transform content;

	List<GameObject> made = new List<GameObject>();

	// A board's reload starts here: the charts and infos of the last one go (at the end of this
	// frame), then the board draws the new ones and sets loaded.
	public virtual IEnumerator reload() {
		loaded = false;
		foreach (GameObject go in made) {
			if (go != null) {
				Destroy(go);
			}
		}
		made.Clear();
		yield return null;
	}

	public void refresh() {
		StartCoroutine(reload());
	}

	public AnalyticsGraphicStandard getNewGraphicStandard() {
		return make(AnalyticsGraphEngine.instance.graphicStandard).GetComponent<AnalyticsGraphicStandard>();
	}

	public AnalyticsInfoStandard getNewInfoStandard() {
		return make(AnalyticsGraphEngine.instance.infoStandard).GetComponent<AnalyticsInfoStandard>();
	}

	GameObject make(GameObject prefab) {
		GameObject go = Instantiate(prefab) as GameObject;
		go.transform.SetParent(content != null ? content : transform, false);
		go.transform.SetAsLastSibling();
		go.SetActive(true);
		made.Add(go);
		return go;
	}
}
