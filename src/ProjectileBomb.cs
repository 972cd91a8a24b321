using System.Linq;
using UnityEngine;

/// <summary>
/// The bomb a decoy drops when it sinks: thrown up, it explodes when it falls back to the sea,
/// dealing damage to every boat of layerMask within range.
/// </summary>
public class ProjectileBomb : MonoBehaviour
{
	public float damage;
	public float range;
	public int layerMask;
	public GameObject explosion;
	public float seaLevel;

	private bool rising = true;

	void Update()
	{
		Rigidbody body = GetComponent<Rigidbody>();
		if (rising) {
			rising = body != null && body.velocity.y > 0f;
			return;
		}
		if (transform.position.y > seaLevel)
			return;
		if (explosion != null)
			Instantiate(explosion, transform.position, Quaternion.identity);
		foreach (CombatComponent boat in Physics.OverlapSphere(transform.position, range, layerMask).Select(c => c.GetComponent<CombatComponent>()).Where(c => c != null)) {
			TestCombatLogger.instance.logAction(null, null, boat, damage, "bomb of a decoy");
			boat.damage(damage);
		}
		Destroy(gameObject);
	}
}
