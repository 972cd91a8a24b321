using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tab bar: one tab selected at a time (ongletEnabled), its panel shown and the others hidden.
/// Every change fires OngletChangedEvent.
/// </summary>
public class OngletsManager : MonoBehaviour
{
	public List<Onglet> onglets = new List<Onglet>();
	public string ongletEnabled = string.Empty;

	void Start()
	{
		// The first tab shows unless a tab was already asked for before Start.
		if (string.IsNullOrEmpty(ongletEnabled) && onglets.Count > 0) {
			changeOngletById(onglets[0].id);
		}
	}

	/// <summary>
	/// Selects the tab id. Asking for the tab already selected does nothing unless force is set.
	/// An id with no tab of its own (a panel reached from another tab) hides every tab's panel.
	/// </summary>
	public void changeOngletById(string id, bool force = false)
	{
		if (id == ongletEnabled && !force) {
			return;
		}

		ongletEnabled = id;
		foreach (Onglet onglet in onglets) {
			onglet.setSelected(onglet.id == id);
		}

		Events.instance.FireOngletChangedEvent();
	}

	public Onglet getControlledObjetById(string id)
	{
		return onglets.Find(o => o.id == id);
	}
}
