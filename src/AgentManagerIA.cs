using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A boat that picks its own target once the battle has started: while it has no order of the
/// player, it attacks what getAutoBoatTarget gives (by default the nearest enemy; the nearest decoy
/// while forced onto one).
/// </summary>
public class AgentManagerIA : AgentManager
{
	[HideInInspector]
	public BoatUnit boatUnit;
	[HideInInspector]
	public bool battleStarted;
	// Set while the boat must not pick targets (a kamikaze reloading, a false retreat).
	[HideInInspector]
	public bool disableAutoOrder;
	// Seconds between two refreshes of the enemies list (startRefresh).
	public float refreshPeriod = 1f;

	private bool refreshing;

	protected void Start()
	{
		base.Start();
		boatUnit = unit;
		Events.instance.BattleStartEvent += onBattleStart;
	}

	void OnDestroy()
	{
		if (Events.instance != null)
			Events.instance.BattleStartEvent -= onBattleStart;
	}

	private void onBattleStart()
	{
		battleStarted = true;
	}

	protected void Update()
	{
		base.Update();
		if (!battleStarted || disableAutoOrder || onOrder || hasDestination || stuck)
			return;

		CombatComponent choice = isForcedToAttackClone ? nearest(getEnemies().Where(e => e != null && e.isLeurre)) : getAutoBoatTarget();
		if (choice != null && choice != target)
			orderBoatTarget(choice, false);
	}

	public virtual CombatComponent getAutoBoatTarget()
	{
		startRefresh();
		return nearest(enemies);
	}

	/// <summary>
	/// Keeps the enemies list fresh: from now on, every refreshPeriod seconds, the opponents that
	/// are alive and inside the play area.
	/// </summary>
	public void startRefresh()
	{
		if (refreshing || boatUnit == null)
			return;
		refreshing = true;
		InvokeRepeating("refreshEnemies", 0f, refreshPeriod);
	}

	void refreshEnemies()
	{
		if (boatUnit != null && BattleBoatsManager.instance != null)
			enemies = BattleBoatsManager.instance.getOpponents(boatUnit.GetComponent<TeamLayerManager>().team);
	}

	public bool hasNoOrder()
	{
		return target == null && !hasDestination;
	}

	public List<CombatComponent> getEnemies()
	{
		return enemies;
	}

	protected CombatComponent nearest(IEnumerable<CombatComponent> boats)
	{
		CombatComponent found = null;
		float distance = float.PositiveInfinity;
		foreach (CombatComponent boat in boats) {
			if (boat == null || boat.health <= 0)
				continue;
			float d = Vector3.Distance(boat.transform.position, transform.position);
			if (d < distance) {
				distance = d;
				found = boat;
			}
		}
		return found;
	}
}
