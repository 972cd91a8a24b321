using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Admin panel for the cheater reports: it asks the server for a new search
/// (AdministrationManager.sendCheckCheater) and deletes reports (sendDeleteCheat); the server's
/// answers arrive here.
/// </summary>
public class CheaterUI : MonoBehaviour
{
	/// <summary>The reports shown in the panel.</summary>
	public List<Cheat> cheats = new List<Cheat>();

	/// <summary>Shown while the server searches for cheaters.</summary>
	public GameObject checkingIndicator;
	public Text statusLabel;

	/// <summary>
	/// The server deleted the report with this id: it leaves the panel's list.
	/// </summary>
	public void CheatDeleted(string cheatId)
	{
		cheats.RemoveAll(c => c.cheatId == cheatId);
		statusLabel.text = "Cheat deleted : " + cheatId;
	}

	/// <summary>
	/// The server's search for cheaters is over.
	/// </summary>
	public void CheckFinished()
	{
		checkingIndicator.SetActive(false);
		statusLabel.text = "Cheaters check finished";
	}
}
