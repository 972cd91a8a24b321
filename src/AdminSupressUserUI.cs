using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Admin panel that resets a player's account by name (AdministrationManager.sendSupressUser) and
/// shows the server's confirmation.
/// </summary>
public class AdminSupressUserUI : MonoBehaviour
{
	public Text resultLabel;

	/// <summary>
	/// The server's answer to resetAccount, with the name of the account it deleted.
	/// </summary>
	public void accountDeleted(string userName)
	{
		resultLabel.text = "Account deleted : " + userName;
	}
}
