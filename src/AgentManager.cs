using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves one boat: the agent object under the boat's root, with its NavMeshAgent. The boat goes
/// where it is ordered (orderPosition), or after the boat it is ordered to attack (orderBoatTarget)
/// until that boat is within its weapon's reach, then stays and faces it.
/// </summary>
public class AgentManager : MonoBehaviour
{
	public NavMeshAgent agent;
	// Share of the weapon's range at which a chasing boat stops.
	public float rangeRatioToStop = 0.8f;

	// Opponents this boat may attack: alive and inside the play area. BattleBoatsManager
	// refreshEnemiesList fills it.
	[HideInInspector]
	public List<CombatComponent> enemies = new List<CombatComponent>();

	// Set while a weapon plays its looping shoot animation.
	[HideInInspector]
	public bool stopAnim;
	// While an opponent's decoy (BuffInvisibility) is afloat, the boat must attack decoys.
	[HideInInspector]
	public bool isForcedToAttackClone;

	protected BoatUnit unit;
	protected CombatComponent target;
	// The target or destination was ordered (by the player or a special attack), not chosen by the
	// boat itself.
	protected bool onOrder;
	protected bool hasDestination;
	protected bool stuck;
	protected Vector3 startPoint;

	protected void Awake()
	{
		if (agent == null)
			agent = GetComponent<NavMeshAgent>();
	}

	protected void Start()
	{
		startPoint = transform.position;
		if (transform.parent != null)
			unit = transform.parent.GetComponent<BoatUnit>();
	}

	protected void Update()
	{
		// Arrived: the order is done.
		if (hasDestination && !agent.hasPath) {
			hasDestination = false;
			onOrder = false;
		}

		if (target == null)
			return;
		if (target.health <= 0 || target.notInBoundaries) {
			stopDestination();
			return;
		}
		if (stuck || !agent.enabled)
			return;

		float reach = unit != null ? unit.getRange() * rangeRatioToStop : 0f;
		if (Vector3.Distance(transform.position, target.transform.position) > reach) {
			agent.SetDestination(target.transform.position);
		} else {
			agent.ResetPath();
			if (agent.updateRotation)
				rotateSnapOnTarget(target.transform.position);
		}
	}

	/// <summary>
	/// Attack that boat: onOrder for an order of the player (or of a boss's attack), which the boat's
	/// own choice does not replace.
	/// </summary>
	public void orderBoatTarget(CombatComponent boat, bool isOnOrder)
	{
		target = boat;
		onOrder = isOnOrder;
		hasDestination = false;
	}

	public void orderPosition(Vector3 position)
	{
		target = null;
		onOrder = true;
		hasDestination = true;
		agent.SetDestination(position);
	}

	/// <summary>
	/// Drops the order, target or destination: the boat stops where it is.
	/// </summary>
	public void stopDestination()
	{
		target = null;
		onOrder = false;
		hasDestination = false;
		agent.ResetPath();
	}

	/// <summary>
	/// Turns the boat at once towards the point, on the sea's plane.
	/// </summary>
	public void rotateSnapOnTarget(Vector3 position)
	{
		Vector3 direction = position - transform.position;
		direction.y = 0f;
		if (direction != Vector3.zero)
			transform.rotation = Quaternion.LookRotation(direction);
	}

	/// <summary>
	/// Holds the boat in place (a boss's special attack): no move and no turn until unlockBoat.
	/// </summary>
	public void stuckBoat(bool isStuck)
	{
		stuck = isStuck;
		agent.ResetPath();
		agent.updateRotation = !isStuck;
	}

	public void unlockBoat()
	{
		stuckBoat(false);
	}

	/// <summary>
	/// Back at once to where the boat started the battle.
	/// </summary>
	public void teleportAtStartPoint()
	{
		agent.ResetPath();
		hasDestination = false;
		transform.position = startPoint;
	}

	public bool isTargetingSomeone()
	{
		return target != null;
	}

	public bool isTargetingSomeoneOnOrder()
	{
		return target != null && onOrder;
	}

	public CombatComponent getCombatFromTarget()
	{
		return target;
	}

	public Vector3 getStartPoint()
	{
		return startPoint;
	}
}
