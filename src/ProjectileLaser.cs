using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A bouncing laser (a piercing, bouncing Projectile): after each boat it hits it turns to the
/// nearest boat of targetsLayerName within bounceRange it has not hit yet, up to limitBounce boats.
/// With the fragmentation roll (isTargeting), its first hit also has the weapon fire a mini laser at
/// each other boat within bounceRange.
/// </summary>
public class ProjectileLaser : Projectile
{
	public float bounceRange = 60f;

	[HideInInspector]
	public CombatComponent targetLaser;
	[HideInInspector]
	public int limitBounce;
	[HideInInspector]
	public string targetsLayerName;
	[HideInInspector]
	public Vector3 targetPositionModifier;
	[HideInInspector]
	public float velocity;
	[HideInInspector]
	public bool isTargeting;
	[HideInInspector]
	public WeaponLaser weaponBase;

	private List<CombatComponent> hitBoats = new List<CombatComponent>();

	protected void Start()
	{
		base.Start();
	}

	protected void Update()
	{
		base.Update();
	}

	/// <summary>
	/// Called by the boat it hit (CombatComponent): the boat it was aimed at counts as hit.
	/// </summary>
	public override void rebounce()
	{
		if (targetLaser != null && !hitBoats.Contains(targetLaser))
			hitBoats.Add(targetLaser);

		List<CombatComponent> around = nearestBoats().Where(c => !hitBoats.Contains(c)).ToList();
		if (isTargeting && weaponBase != null) {
			isTargeting = false;
			weaponBase.shootMiniLasers(around);
		}

		if (hitBoats.Count >= Mathf.Max(1, limitBounce) || around.Count == 0) {
			destroyMe();
			return;
		}
		targetLaser = around[0];
		Vector3 aim = Weapon.adjustPosition(targetLaser.transform, targetPositionModifier);
		transform.LookAt(aim);
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null)
			body.velocity = transform.forward * velocity;
	}

	// The live boats of targetsLayerName within bounceRange, nearest first.
	private List<CombatComponent> nearestBoats()
	{
		int mask = 1 << LayerMask.NameToLayer(targetsLayerName);
		return Physics.OverlapSphere(transform.position, bounceRange, mask)
			.Select(c => c.GetComponent<CombatComponent>())
			.Where(c => c != null && c.health > 0)
			.OrderBy(c => Vector3.Distance(c.transform.position, transform.position))
			.ToList();
	}
}
