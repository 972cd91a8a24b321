using UnityEngine;

/// <summary>
/// A building's task feedback made of objects (coins, mana drops...) instead of particles: it emits
/// emissionRate copies of emittedObject a second at its own place; each copy lives lifetime seconds.
/// Affectable.refreshFeedback sets the rate from the building's work.
/// </summary>
public class ObjectsEmitter : MonoBehaviour
{
	public GameObject emittedObject;
	// Objects a second; 0 or less emits nothing.
	public float emissionRate;
	public float lifetime = 2f;

	// Fraction of an object owed from earlier frames, so low rates still emit in time.
	private float pending;

	void Update() {
		if (emittedObject == null || emissionRate <= 0) {
			pending = 0;
			return;
		}
		pending += emissionRate * Time.deltaTime;
		while (pending >= 1f) {
			pending -= 1f;
			emit();
		}
	}

	void emit() {
		GameObject copy = Instantiate(emittedObject, transform.position, transform.rotation);
		copy.transform.SetParent(transform, true);
		copy.SetActive(true);
		Destroy(copy, lifetime);
	}
}
