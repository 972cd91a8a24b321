using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The alliance popup; callers open it on a tab (Mission, MissionRanking, Revenge...) through its
/// tab bar.
/// </summary>
public class AlliancePopup : MonoBehaviour
{
	public OngletsManager ongletsManager;

	// The alliance whose page the popup shows; empty for the player's own.
	public string allianceToDisplay = string.Empty;

	// The flag and colour picked for the alliance being created or edited, from the pickers'
	// buttons (AllianceFlagButton), which mark the one picked.
	public int selectedFanion = -1;
	public int selectedColor = -1;
	public List<AllianceFlagButton> fanionButtons = new List<AllianceFlagButton>();
	public List<AllianceFlagButton> colorButtons = new List<AllianceFlagButton>();
	// The flag as it will look.
	public Image fanionPreview;

	public void changeFanion(int id)
	{
		selectedFanion = id;
		markSelected(fanionButtons, id);
		fanionPreview.sprite = AllianceManager.instance.getSpriteAvailableFlag(id);
	}

	/// <summary>
	/// id is the colour's index in AllianceManager.availableColors.
	/// </summary>
	public void changeColor(int id)
	{
		selectedColor = id;
		markSelected(colorButtons, id);
		fanionPreview.color = AllianceManager.instance.availableColors[id];
	}

	private static void markSelected(List<AllianceFlagButton> buttons, int id)
	{
		foreach (AllianceFlagButton button in buttons) {
			button.selected.SetActive(button.id == id);
		}
	}

	/// <summary>
	/// The answer goes to the server (which moves the player into the alliance on an accept); the
	/// invitation's row leaves the list.
	/// </summary>
	public void acceptInvite(AllianceInvite invite)
	{
		ServerManager.instance.sendAnswerAllianceInvite(invite.allianceId, true);
		removeInviteLine(invite);
	}

	public void declineInvite(AllianceInvite invite)
	{
		ServerManager.instance.sendAnswerAllianceInvite(invite.allianceId, false);
		removeInviteLine(invite);
	}

	private void removeInviteLine(AllianceInvite invite)
	{
		foreach (AllianceInviteLine line in GetComponentsInChildren<AllianceInviteLine>(true)) {
			if (line.invite == invite) {
				Destroy(line.gameObject);
			}
		}
	}
}
