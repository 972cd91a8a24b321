using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The alliance popup; callers open it on a tab (Mission, MissionRanking, Revenge...) through its
/// tab bar. It builds its rows when it opens: the alliance's challenges (Mission) and their ladder
/// (MissionRanking), the alliance's combats (Revenge) and, on the player's own alliance's page, his
/// invitations.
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

	// Each kind of row: its prefab and where its rows go.
	public GameObject missionLine;
	public Transform missionRoot;
	public GameObject missionLadderLine;
	public Transform missionLadderRoot;
	public GameObject combatLine;
	public Transform combatRoot;
	public GameObject inviteLine;
	public Transform inviteRoot;

	/// <summary>
	/// The player's alliance: the challenges are those Player holds; the alliances of the ladder,
	/// the members' defences and the invitations are loaded. Another alliance (allianceToDisplay):
	/// its challenges and its members' defences are loaded.
	/// </summary>
	void Start()
	{
		if (!string.IsNullOrEmpty(allianceToDisplay)) {
			ServerManager.instance.loadAllianceMissions(allianceToDisplay, showChallenges);
			ServerManager.instance.loadAlliance(allianceToDisplay, alliance => showDefences(alliance.players.ToArray()));
			return;
		}
		showChallenges(Player.instance.allianceMissions, Player.instance.allianceTodayMissions);
		showDefences(AllianceManager.instance.allies.ConvertAll(u => u.userId).ToArray());

		ServerManager.instance.loadAllianceInvites(Player.instance.userData.userId, invites => {
			foreach (AllianceInvite invite in invites) {
				Instantiate(inviteLine, inviteRoot, false).GetComponent<AllianceInviteLine>().init(this, invite);
			}
		});
	}

	void showChallenges(List<AllianceMission> missions, List<AllianceTodayMission> todayMissions)
	{
		foreach (AllianceMission mission in missions) {
			AllianceMissionLine line = Instantiate(missionLine, missionRoot, false).GetComponent<AllianceMissionLine>();
			line.master = this;
			line.init(mission);
		}

		List<string> allianceIds = new List<string>();
		foreach (AllianceTodayMission atm in todayMissions) {
			allianceIds.AddRange(new[] { atm.firstBronze, atm.firstSilver, atm.firstGold, atm.idWorldRecord });
		}
		allianceIds.RemoveAll(string.IsNullOrEmpty);
		ServerManager.instance.loadAlliancesFromIds(allianceIds.ToArray(), alliances => {
			foreach (AllianceTodayMission atm in todayMissions) {
				Instantiate(missionLadderLine, missionLadderRoot, false).GetComponent<AllianceMissionLadderLine>().init(alliances, atm);
			}
		});
	}

	// A combat row builds itself at its Start.
	void showDefences(string[] memberIds)
	{
		ServerManager.instance.loadCombats(new string[0], memberIds, combats => {
			foreach (Combat combat in combats) {
				Instantiate(combatLine, combatRoot, false).GetComponent<AllianceCombatLine>().combat = combat;
			}
		});
	}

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
