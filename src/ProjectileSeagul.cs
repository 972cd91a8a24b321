using System.Linq;
using UnityEngine;

/// <summary>
/// A seagull of the Kwak boss's strike: it flies to targetPosition at speed and drops there, hitting
/// every boat of its launcher's opponent within impactRadius; the zone marked for it goes with it.
/// </summary>
public class ProjectileSeagul : Projectile
{
	public float speed = 60f;
	public float impactRadius = 15f;

	[HideInInspector]
	public Vector3 targetPosition;
	[HideInInspector]
	public GameObject zoneToDestroy;

	protected void Start()
	{
		base.Start();
	}

	protected void Update()
	{
		base.Update();
		transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);
		if (Vector3.Distance(transform.position, targetPosition) > 0.01f)
			return;

		if (launcher != null) {
			int mask = 1 << LayerMask.NameToLayer(TeamLayerManager.getEnemiesCombatBoatLayerToThis(launcher.team));
			foreach (CombatComponent boat in Physics.OverlapSphere(targetPosition, impactRadius, mask).Select(c => c.GetComponent<CombatComponent>()).Where(c => c != null).ToList()) {
				boat.forceTrigger(gameObject);
			}
		}
		if (zoneToDestroy != null)
			Destroy(zoneToDestroy);
		destroyMe();
	}
}
