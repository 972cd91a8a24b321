/*
 * Removes any Projectile entering this trigger unless it ignores obstacles, spawning its impact
 * effect first. With onlySpecialsTarget set, only target-specific projectiles are removed.
 */
using UnityEngine;

public class DestroyProjectiles : MonoBehaviour {

	public bool onlySpecialsTarget;

	private void OnTriggerEnter(Collider other) {

		Projectile p = other.GetComponent<Projectile>();
		if(p != null && !p.ignoreObstacle)
		{
			if(!onlySpecialsTarget || p.specialForTarget)
			{
				if(p.effectOnImpact != null)
				{
					Instantiate(p.effectOnImpact,p.transform.position,p.transform.rotation);
				}
				Destroy(other.gameObject);
			}
		}
	}
}
