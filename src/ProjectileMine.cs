using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A mine on the sea: the first of its enemies (the dropping boat's opponents) that comes within
/// triggerRange sets it off, and takes its hit (damage or heal, and buffs, as a projectile's).
/// </summary>
public class ProjectileMine : Projectile
{
	public float triggerRange = 10f;

	[HideInInspector]
	public List<CombatComponent> enemies = new List<CombatComponent>();

	private bool exploded;

	protected void Start()
	{
		base.Start();
	}

	protected void Update()
	{
		base.Update();
		if (exploded || enemies == null)
			return;
		CombatComponent touched = enemies.FirstOrDefault(e => e != null && e.health > 0 && Vector3.Distance(e.transform.position, transform.position) <= triggerRange);
		if (touched != null) {
			exploded = true;
			touched.forceTrigger(gameObject);
			destroyMe();
		}
	}
}
