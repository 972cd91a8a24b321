using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves one boat: the agent object under the boat's root, with its NavMeshAgent.
/// </summary>
public class AgentManager : MonoBehaviour
{
	public NavMeshAgent agent;

	// Opponents this boat may attack: alive and inside the play area. BattleBoatsManager
	// refreshEnemiesList fills it.
	[HideInInspector]
	public List<CombatComponent> enemies = new List<CombatComponent>();
}
