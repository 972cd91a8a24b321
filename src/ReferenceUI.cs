using UnityEngine;

/// <summary>
/// Admin panel that edits the reference tables (game balance data). A change is sent with
/// AdministrationManager.sendSetReference; the server's ServerAdminMessage ends the save.
/// </summary>
public class ReferenceUI : MonoBehaviour
{
	/// <summary>Shown while a change waits for the server's answer.</summary>
	public GameObject savingIndicator;
	public bool savePending;

	public void SavePending(bool pending)
	{
		savePending = pending;
		savingIndicator.SetActive(pending);
	}
}
