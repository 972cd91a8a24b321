using UnityEngine;

/// <summary>
/// The flamer's flame. With the lastwish research (isActive, set by the weapon with the explosion's
/// values), a boat that dies in the flame explodes and hurts the boats around it.
/// </summary>
public class ProjectileFlamer : Projectile
{
	[HideInInspector]
	public bool isActive;
	[HideInInspector]
	public CombatComponent owner;
	[HideInInspector]
	public GameObject kamikazeExplosion;
	[HideInInspector]
	public int projectileLayer;
	[HideInInspector]
	public float damageExplosion;
	[HideInInspector]
	public float distanceExplosion;

	/// <summary>
	/// The dead boat blows up: the explosion projectile appears where it is, on the flamer's
	/// projectile layer, credited to the flamer, reaching distanceExplosion around it.
	/// </summary>
	public void explode(CombatComponent deadBoat)
	{
		GameObject blast = Instantiate(kamikazeExplosion, deadBoat.transform.position, Quaternion.identity) as GameObject;
		blast.transform.SetParent(InstancesSingleton.instance.transform);
		blast.layer = projectileLayer;

		Projectile blastProj = blast.GetComponent<Projectile>();
		blastProj.damage = damageExplosion;
		blastProj.launcher = owner;
		blastProj.hit = deadBoat;

		SphereCollider zone = blast.GetComponent<SphereCollider>();
		if (zone != null)
			zone.radius = distanceExplosion;
	}
}
