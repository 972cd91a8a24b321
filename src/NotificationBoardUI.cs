using UnityEngine;

/// <summary>
/// The mailbox board; its rows (MessageLine) keep it as their master. It also lists the player's
/// attacks and defences (CombatLine). Both are loaded when it opens.
/// </summary>
public class NotificationBoardUI : MonoBehaviour
{
	// Each kind of row: its prefab and where its rows go.
	public GameObject messageLine;
	public Transform messageRoot;
	public GameObject combatLine;
	public Transform combatRoot;

	void Start()
	{
		string userId = Player.instance.userData.userId;
		ServerManager.instance.loadMails(userId, mails => {
			foreach (Mail mail in mails) {
				MessageLine line = Instantiate(messageLine, messageRoot, false).GetComponent<MessageLine>();
				line.master = this;
				line.mail = mail;
				line.init();
			}
		});

		// A combat row builds itself at its Start.
		ServerManager.instance.loadCombats(new[] { userId }, new[] { userId }, combats => {
			foreach (Combat combat in combats) {
				CombatLine line = Instantiate(combatLine, combatRoot, false).GetComponent<CombatLine>();
				line.combat = combat;
				line.playerIsAttacker = combat.isMyAttack;
			}
		});
	}
}
