using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The boats of one battle, both teams, and the battle's level boosts.
/// </summary>
public class BattleBoatsManager : MonoBehaviour
{
	public static BattleBoatsManager instance;

	// Every boat spawned for this battle (the spawner adds them), both teams.
	public List<ShipData> allInstantiateBoats = new List<ShipData>();

	// The tutorial battle: every boat counts as a lazer and none is hidden outside the play area.
	public bool isTutorial;
	// Set the first time the player's king falls below half health.
	[HideInInspector]
	public bool kingUnderMidLife;

	// Max health added to a (non-king) boat per boat level, in percent of its max health.
	public float HPMaxShipsBoost;

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	/// <summary>
	/// Gives every boat of team the opponents it may attack now: the boats of the other team that
	/// are alive and inside the play area. Called when a boat leaves the battle (hidden, sunk).
	/// </summary>
	public void refreshEnemiesList(TeamLayerManager.Hostility team)
	{
		TeamLayerManager.Hostility opponent = TeamLayerManager.getOpponentToThisTeam(team);
		List<CombatComponent> enemies = boatsOf(opponent)
			.Select(s => s.GetComponent<BoatUnit>().combatComponent)
			.Where(c => c != null && c.health > 0 && !c.notInBoundaries)
			.ToList();

		foreach (ShipData boat in boatsOf(team)) {
			AgentManager agent = boat.GetComponent<BoatUnit>().agentManager;
			if (agent != null)
				agent.enemies = new List<CombatComponent>(enemies);
		}
	}

	private IEnumerable<ShipData> boatsOf(TeamLayerManager.Hostility team)
	{
		// Destroyed boats compare equal to null and are left out.
		return allInstantiateBoats.Where(s => s != null && s.GetComponent<TeamLayerManager>().team == team);
	}
}
