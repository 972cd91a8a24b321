using UnityEngine;

/// <summary>
/// The voodoo puppet that protects a boat (CombatComponent.enableVoudouProtection). It takes the
/// boat's damage in its place until its own health runs out, then breaks.
/// </summary>
public class VoudouShield : MonoBehaviour
{
	// Damage the puppet can still take.
	public float health;

	/// <summary>
	/// Takes a hit as a health change (negative) and returns the part that still reaches the boat,
	/// also negative. A puppet with 30 health given -50 returns -20 and breaks.
	/// </summary>
	public float giveDamage(float negDamage)
	{
		float absorbed = Mathf.Clamp(-negDamage, 0f, health);
		health -= absorbed;
		// A broken puppet is destroyed, so the protected boat's voudou reference becomes null.
		if (health <= 0f)
			Destroy(gameObject);
		return negDamage + absorbed;
	}
}
