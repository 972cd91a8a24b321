using UnityEngine;

/// <summary>
/// One shot in flight and the values of its hit. CombatComponent.OnTriggerEnter reads them when the
/// projectile's trigger meets a boat's CombatCollider: who fired it, how much it deals or heals,
/// whether it can be dodged, what it leaves on impact (effect, splash, buffs) and whether it flies on.
/// </summary>
public class Projectile : MonoBehaviour
{
	// The boat that fired it; a projectile never hits its launcher.
	[HideInInspector]
	public CombatComponent launcher;
	// The boat it was aimed at (see ignoreTarget and specialForTarget).
	[HideInInspector]
	public CombatComponent target;
	// For a splash projectile, the boat whose impact spawned it.
	[HideInInspector]
	public CombatComponent hit;

	// Flat damage (or heal), or a percent of the boat's max health with dmgIsPercent.
	public float damage;
	public bool dmgIsPercent;
	public bool isHeal;

	[HideInInspector]
	public bool isCriticalHit;
	// Multiplier of a critical hit; a mustKill shot on a king deals this much more when not critical.
	[HideInInspector]
	public float criticalDamageFactor = 1f;
	// Kills any boat but a king outright.
	public bool mustKill;

	// Hits one boat only: hasAlreadyShot is set after its first hit.
	public bool onlyOneShot;
	[HideInInspector]
	public bool hasAlreadyShot;

	// A missed shot: every boat it meets counts it as dodged.
	[HideInInspector]
	public bool isDeadProjectile;
	public bool cantBeDodged;
	// Stopped (destroyed) when the boat it meets dodges it.
	public bool canBeReturned;
	// ignoreTarget: hits every boat but its target. specialForTarget: hits its target only.
	public bool ignoreTarget;
	public bool specialForTarget;

	// Flies on after a hit instead of being destroyed.
	public bool piercing;
	// Bounces (rebounce) after each hit.
	public bool isBouncing;

	// Adds percentPenetration percent of the health left after the hit, ignoring the shield bonus.
	public bool isPenetration;
	public float percentPenetration;

	// On impact, spawns splashProjectile there with splashDmgValue damage.
	public bool splashDmg;
	public GameObject splashProjectile;
	public float splashDmgValue;

	// Effect spawned on impact: around the boat hit, or where the projectile is with impactOnSelf;
	// facing back along the flight with directionalImpact.
	public GameObject effectOnImpact;
	public bool directionalImpact;
	public bool impactOnSelf;

	// Buff prefabs applied to the boat hit.
	public GameObject[] buffs = new GameObject[0];

	// Flies through obstacles (DestroyProjectiles) instead of being stopped.
	public bool ignoreObstacle;
	// A shot that meets nothing is gone after lifeTime seconds, or once it falls under the sea.
	public float lifeTime = 10f;
	public float destroyUnder = -20f;

	private float timeStart;

	/// <summary>
	/// A shot takes its launcher's projectile layer, which meets the opponent's boats only (heal
	/// shots: the launcher's own boats). Set before the shot's first physics step.
	/// </summary>
	protected void Start()
	{
		timeStart = Time.time;
		if (launcher != null)
			gameObject.layer = TeamLayerManager.getProjectileLayerOfTeam(launcher.team, isHeal);
	}

	protected void Update()
	{
		if (Time.time - timeStart > lifeTime || transform.position.y < destroyUnder)
			destroyMe();
	}

	/// <summary>
	/// Turns the flight (transform and velocity) by a random angle up to maxAngle degrees around
	/// its direction.
	/// </summary>
	public void applyConeDispersion(float maxAngle)
	{
		if (maxAngle <= 0f)
			return;
		Quaternion turn = Quaternion.AngleAxis(Random.Range(0f, 360f), transform.forward) * Quaternion.AngleAxis(Random.Range(0f, maxAngle), transform.right);
		turnFlight(turn);
	}

	/// <summary>
	/// Turns the flight by a random angle of up to maxAngle degrees to either side, on the sea's
	/// plane only.
	/// </summary>
	public void applyPlaneDispersion(float maxAngle)
	{
		if (maxAngle <= 0f)
			return;
		turnFlight(Quaternion.AngleAxis(Random.Range(-maxAngle, maxAngle), Vector3.up));
	}

	private void turnFlight(Quaternion turn)
	{
		transform.rotation = turn * transform.rotation;
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null)
			body.velocity = turn * body.velocity;
	}

	public virtual void destroyMe()
	{
		Destroy(gameObject);
	}

	/// <summary>
	/// Bounces back the way it came: it turns around and so does its velocity.
	/// </summary>
	public virtual void rebounce()
	{
		transform.rotation = Quaternion.LookRotation(-transform.forward);
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null)
			body.velocity = -body.velocity;
	}
}
