using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Base of a boat's weapon. The weapon object sits under the boat's WeaponSlot, on the team's
/// weapon range layer; its SphereCollider radius is the weapon's range (BoatUnit.getRange), and the
/// opponent's boats that enter it are its targets. Each subclass runs its own fire loop: cooldown,
/// getTarget, then shoot, with applyDps and applyMissChance on each projectile.
/// </summary>
public class Weapon : MonoBehaviour
{
	// How getTarget picks among the boats in range: the nearest, any at random, or the king.
	public enum TargetMode { Nearest, Randomize, King }

	// Damage per second; a shot deals dps times the cooldown.
	public float dps;
	// Seconds between two shots, so a larger value means slower attacks.
	public float cooldown;
	public TargetMode targetMode = TargetMode.Nearest;

	// The projectile prefab, how many leave per shot (they share the shot's damage) and the spread
	// of their flight, in degrees.
	public GameObject projectile;
	public int projsPerShot = 1;
	public float dispersion;
	// Muzzle effect spawned on each shot.
	public GameObject effectOnShoot;
	// A weapon fires only at a boat within this angle of the boat's heading.
	public float alignmentAngle = 180f;
	// Animations of the boat's model (AnimationManager) played on a shot and while firing.
	public string shootAnimName = "shoot";
	public string shootLoopAnimName = "shootLoop";

	// Set by WeaponSlot when the weapon is mounted, before its Start.
	[HideInInspector]
	public int projectileLayer;
	[HideInInspector]
	public BoatUnit boatUnit;

	// The boat's own parts, found at Start.
	[HideInInspector]
	public CombatComponent owner;
	[HideInInspector]
	public AgentManager agent;
	[HideInInspector]
	public TeamLayerManager.Hostility team;

	// Opponent's boats inside the range sphere (their CombatCollider entered it). A boat sunk in
	// range stays listed as a destroyed (null) entry.
	[HideInInspector]
	public List<CombatComponent> targets = new List<CombatComponent>();

	protected void Start()
	{
		owner = boatUnit.combatComponent;
		agent = boatUnit.agentManager;
		team = boatUnit.GetComponent<TeamLayerManager>().team;
	}

	protected void Update()
	{
		targets.RemoveAll(t => t == null);
	}

	void OnTriggerEnter(Collider other)
	{
		CombatComponent boat = other.GetComponent<CombatComponent>();
		if (boat != null && boat != owner && !targets.Contains(boat))
			targets.Add(boat);
	}

	void OnTriggerExit(Collider other)
	{
		CombatComponent boat = other.GetComponent<CombatComponent>();
		if (boat != null)
			targets.Remove(boat);
	}

	/// <summary>
	/// Seconds between shots with the attack speed bonus: +25% gives cooldown / 1.25; a malus of
	/// -100% or more is held just above a full stop, as for the spells' cooldowns.
	/// </summary>
	public float getCooldown()
	{
		float bonus = owner != null ? owner.bonusAtkSpeedPercent : 0f;
		return cooldown / (1f + Mathf.Clamp(bonus / 100f, -0.999f, float.PositiveInfinity));
	}

	/// <summary>
	/// The boats this weapon may fire at now: the live ones in range, inside the play area.
	/// </summary>
	protected virtual List<CombatComponent> candidates()
	{
		return targets.Where(t => t != null && t.health > 0 && !t.notInBoundaries).ToList();
	}

	/// <summary>
	/// A target among the candidates. While opponents are forced onto a decoy, only decoys are
	/// taken. The boat its agent was ordered to attack comes first when in range; else the mode
	/// decides: the nearest, one at random, or the king (null when the king is not in range).
	/// </summary>
	public CombatComponent getTarget(TargetMode mode)
	{
		List<CombatComponent> inRange = candidates();
		if (agent != null && agent.isForcedToAttackClone && inRange.Any(t => t.isLeurre))
			inRange = inRange.Where(t => t.isLeurre).ToList();
		if (inRange.Count == 0)
			return null;

		if (mode == TargetMode.King)
			return inRange.FirstOrDefault(t => t.type == Ship.ShipType.hero);

		if (agent != null) {
			CombatComponent ordered = agent.getCombatFromTarget();
			if (ordered != null && inRange.Contains(ordered))
				return ordered;
		}

		if (mode == TargetMode.Randomize)
			return inRange[Random.Range(0, inRange.Count)];

		Vector3 from = transform.position;
		return inRange.OrderBy(t => Vector3.Distance(from, t.transform.position)).First();
	}

	/// <summary>
	/// Sets the shot's damage: dps times the (unbonused) cooldown, shared by the projectiles of a
	/// shot, raised by the attack bonus. A critical roll (criticalHit, in percent) multiplies it by
	/// criticalDamage; the factor is kept on the projectile for the one-shot rule on kings.
	/// Example: dps 10, cooldown 2, +50% attack: 30 damage, 90 on a crit with criticalDamage 3.
	/// </summary>
	public void applyDps(Projectile proj)
	{
		if (proj.launcher == null)
			proj.launcher = owner;
		float bonus = owner != null ? owner.bonusAtkPercent : 0f;
		proj.damage = dps * cooldown * (1f + bonus / 100f) / Mathf.Max(1, projsPerShot);

		proj.criticalDamageFactor = owner != null ? owner.criticalDamage : 1f;
		proj.isCriticalHit = owner != null && Random.Range(0f, 100f) < owner.criticalHit;
		if (proj.isCriticalHit)
			proj.damage *= proj.criticalDamageFactor;
	}

	/// <summary>
	/// A missed shot (the owner's missPercent, raised by blinding, plus what its accuracy lacks of
	/// 100) flies on as a dead projectile that every boat dodges.
	/// </summary>
	public void applyMissChance(Projectile proj)
	{
		if (owner == null)
			return;
		float missChance = owner.missPercent + (100f - owner.accuracy);
		proj.isDeadProjectile = missChance > 0f && Random.Range(0f, 100f) < missChance;
	}

	/// <summary>
	/// Whether the boat faces the target closely enough to fire: the angle, on the sea, between the
	/// boat's heading and the target is within alignmentAngle.
	/// </summary>
	public bool alignmentIsEnough(CombatComponent target)
	{
		if (target == null)
			return false;
		Transform boat = agent != null ? agent.transform : transform;
		Vector3 toTarget = target.transform.position - boat.position;
		toTarget.y = 0f;
		Vector3 heading = boat.forward;
		heading.y = 0f;
		if (toTarget == Vector3.zero || heading == Vector3.zero)
			return true;
		return Vector3.Angle(heading, toTarget) <= alignmentAngle;
	}

	/// <summary>
	/// Where to aim at a boat: its position moved by the modifier, turned with the boat.
	/// </summary>
	public static Vector3 adjustPosition(Transform target, Vector3 modifier)
	{
		return target.position + target.rotation * modifier;
	}

	/// <summary>
	/// Whether a decoy (BuffInvisibility's clone) is among the boats in range.
	/// </summary>
	public bool hasCloneInTarget()
	{
		return targets.Any(t => t != null && t.isLeurre);
	}

	protected void shootAnim()
	{
		AnimationManager anim = modelAnimation();
		if (anim != null)
			anim.playOnceEnforce(shootAnimName);
	}

	protected void shootAnimLoop()
	{
		AnimationManager anim = modelAnimation();
		if (anim != null)
			anim.playLoop(shootLoopAnimName);
	}

	private AnimationManager modelAnimation()
	{
		return boatUnit != null && boatUnit.model != null ? boatUnit.model.GetComponentInChildren<AnimationManager>() : null;
	}

	/// <summary>
	/// The muzzle effect at the boat's shoot position.
	/// </summary>
	protected void displayEffectOnShoot()
	{
		Transform muzzle = boatUnit.shootPosition != null ? boatUnit.shootPosition.transform : transform;
		displayEffectOnShoot(muzzle.position, muzzle.rotation, muzzle);
	}

	protected void displayEffectOnShoot(Vector3 position, Quaternion rotation, Transform parent)
	{
		if (effectOnShoot == null)
			return;
		GameObject effect = Instantiate(effectOnShoot, position, rotation) as GameObject;
		effect.transform.SetParent(parent);
	}
}
