using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A cannon: once its cooldown has passed it fires one projectile straight at a target in range,
/// at velocity. A cannon whose projectile heals (Projectile.isHeal) aims at the boats of its own
/// side within its range that are hurt, instead of the opponent's.
/// </summary>
public class WeaponCanon : Weapon
{
	public float velocity = 100f;
	public bool horizontalDispersionOnly = true;

	protected Transform shootPosition;
	protected float lastShot;
	protected bool onCooldown;

	protected void Start()
	{
		base.Start();
		shootPosition = boatUnit.shootPosition.transform;
		lastShot = Time.time;
	}

	protected void Update()
	{
		onCooldown = Time.time - lastShot < getCooldown();
		if (!onCooldown) {
			CombatComponent target = getTarget(targetMode);
			if (target != null)
				shoot(target.gameObject);
		}
	}

	protected override List<CombatComponent> candidates()
	{
		Projectile shot = projectile != null ? projectile.GetComponent<Projectile>() : null;
		if (shot == null || !shot.isHeal)
			return base.candidates();
		int mask = 1 << LayerMask.NameToLayer(boatUnit.GetComponent<TeamLayerManager>().getCombatBoatLayer());
		float range = GetComponent<SphereCollider>().radius;
		return Physics.OverlapSphere(transform.position, range, mask)
			.Select(c => c.GetComponent<CombatComponent>())
			.Where(c => c != null && c != owner && c.health > 0 && c.health < c.maxHealth && !c.cantBeHealed)
			.ToList();
	}

	protected void shoot(GameObject target)
	{
		lastShot = Time.time;
		GameObject proj = Instantiate(projectile, shootPosition.position, Quaternion.identity) as GameObject;
		Projectile shot = proj.GetComponent<Projectile>();
		shot.launcher = boatUnit.combatComponent;
		shot.target = target.GetComponent<CombatComponent>();
		proj.transform.LookAt(target.transform.position);
		if (horizontalDispersionOnly)
			shot.applyPlaneDispersion(dispersion);
		else
			shot.applyConeDispersion(dispersion);
		applyDps(shot);
		applyMissChance(shot);
		Rigidbody body = proj.GetComponent<Rigidbody>();
		if (body != null)
			body.velocity = proj.transform.forward * velocity;
		proj.transform.parent = InstancesSingleton.instance.transform;
		shootAnim();
		displayEffectOnShoot();
	}
}
