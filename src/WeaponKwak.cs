/*
 * Fires rocket volleys and, on a separate timer, a special barrage of projectiles aimed at random
 * points around targets. Update waits out a cooldown jittered by a random percentage. When the
 * cooldown ends, it first starts the special barrage if that timer allows and targets exist.
 * Otherwise it fills rocketTargets with one entry per rocket and starts shootRoutine. The
 * coroutines spawn projectiles over time, so the running routine shares rocketTargets until Update
 * clears it on the next off-cooldown frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class WeaponKwak : Weapon {

	public bool shootRandomInRange = true;
	public bool shootMultipleTargets = true;
	public float velocityMin = 8f;
	public float velocityMax = 10f;

	public float intervalBetweenShots = 0.05f;

	public float percentCooldownRandom = 10f;
	
	private bool onCooldown;
	private float lastShot;

	private float actualRandomCooldown;

	private float effectiveVelocity;
	
	private float initialTimeBetweenProj;
	public float shortIntervalShot;
	private int initialProjPerShot;
	private List<CombatComponent> rocketTargets;
	private Transform shootPosition;

	public bool noAnim = false;

	public GameObject speAttackZone;
	public GameObject speAttackProjectile;
	public float cdSpecialAttack;
	private float lastAttackSpecial;
	public float dpsAttackSpe;
	// Use this for initialization
	void Start () {

		base.Start();
		
		lastShot = Time.time;
		lastAttackSpecial = Time.time;
		initialTimeBetweenProj = intervalBetweenShots;
		initialProjPerShot = projsPerShot;
		rocketTargets = new List<CombatComponent>();

		// Jitter percentage in [-percentCooldownRandom, percentCooldownRandom], drawn again at
		// each volley.
		actualRandomCooldown = Random.Range(-percentCooldownRandom, percentCooldownRandom);
		shootPosition = boatUnit.shootPosition.transform;
	}
	
	// Hide base Update call (hide a warning)
	new void Update() {
		// The effective cooldown is the base plus a jitter percentage of it; for example, base 2 s
		// gives 2.1 s with jitter 5 and 1.8 s with -10.
		onCooldown = ( Time.time - lastShot < getCooldown() + ((getCooldown() * actualRandomCooldown) / 100f));
		
		// Get a target and shoot
		if( !onCooldown ) {
			
			rocketTargets.Clear();
			CombatComponent target = null;

			// The special attack takes precedence, and returning skips the normal volley this
			// frame; the routine moves lastShot forward itself.
			if (Time.time > lastAttackSpecial + cdSpecialAttack && targets.Count > 0) {
				StartCoroutine(shootRoutineAtkSpe(targets));
				return;
			}

			if (shootMultipleTargets) {
				// Each of the projsPerShot picks is separate, so in random mode several rockets
				// may share a target. Null picks are dropped, which can leave fewer entries than
				// rockets.
				for (int i = 0; i < projsPerShot; i++) {
					CombatComponent trgt;
					if ( shootRandomInRange ) {
						trgt = getTarget( TargetMode.Randomize );
					} else {
						trgt = getTarget( targetMode );
					}
					
					if( trgt != null ) {
						rocketTargets.Add(trgt);
					}
				}
			} else {
				if ( shootRandomInRange ) {
					target = getTarget( TargetMode.Randomize );
				} else {
					target = getTarget( targetMode );
				}
				if (target != null) {
					for (int i = 0; i < projsPerShot; i++) {
						rocketTargets.Add(target);
					}
				}
			}

			// lastShot is reset only when a volley starts, so an empty search retries on every
			// frame.
			if (rocketTargets.Count > 0) {
				StartCoroutine(shootRoutine(rocketTargets));
				lastShot = Time.time;
			}
			
		} 
	}

	IEnumerator shootRoutineAtkSpe(List<CombatComponent> targets) {
		// Works on the passed list, the weapon's inherited targets list, removing destroyed
		// components in place.
		targets.RemoveAll(c => c == null);
		// Swaps in the special damage rate for the barrage and restores it at the end, so applyDps
		// on these projectiles uses dpsAttackSpe.
		float oldDps = dps;
		dps = dpsAttackSpe;

		// Setting lastShot 1.5 s ahead delays the next normal volley to 1.5 s plus the cooldown
		// from now.
		lastShot = Time.time + 1.5f;
		lastAttackSpecial = Time.time;
		for (int j = 0; j < 10; ++j) {
			// Pauses the barrage while the weapon is disabled or its object is inactive.
			while (!enabled || !gameObject.activeInHierarchy)
                yield return 0;
			targets.RemoveAll(c => c == null);
			if (targets.Count == 0)
				break;
			Vector3 randomPosition = Vector3.zero;
			CombatComponent randomTarget = targets[Random.Range(0, targets.Count)];
			Vector2 unitcircle = Random.insideUnitCircle;
			// The landing point is the target's position, shifted on the horizontal plane by up to
			// 150 units in a random direction.
			randomPosition = randomTarget.transform.position + new Vector3(unitcircle.x, 0, unitcircle.y) * 150;

			GameObject zoneInstObj = Instantiate(speAttackZone, randomPosition, speAttackZone.transform.rotation) as GameObject;

			GameObject proj = Instantiate(speAttackProjectile, shootPosition.position, Quaternion.identity) as GameObject;
			ProjectileSeagul projSea = proj.GetComponent<ProjectileSeagul>();

			projSea.launcher = boatUnit.combatComponent;

			proj.GetComponent<Projectile>().target = randomTarget;
			
			applyDps(proj.GetComponent<Projectile>());
			
			proj.transform.parent = InstancesSingleton.instance.transform;
			projSea.targetPosition = randomPosition;
			// The projectile receives both the landing point and the zone marker spawned there.
			projSea.zoneToDestroy = zoneInstObj;

			yield return new WaitForSeconds(0.1f);
		}

		// Reached after ten shots 0.1 s apart, or earlier once every target is gone.
		dps = oldDps;
	}

	///<summary>
	///Launching 
	///Data: Target's and number of rockets to be launched
	///</summary>
	IEnumerator shootRoutine( List<CombatComponent> targets ) {
		
		int cur = 0;
		
		// Draws the jitter that the following cooldown will use.
		actualRandomCooldown = Random.Range(-percentCooldownRandom, percentCooldownRandom);
		
		
		bool multipleUp = false;

		projsPerShot = initialProjPerShot;

		int bonusProj = 0;

		while( cur < projsPerShot + bonusProj ) {
			
			// A 0.2 s wait precedes every rocket on top of the interval below, so with the default
			// interval rockets leave every 0.25 s.
			yield return new WaitForSeconds( 0.2f );
			
			GameObject proj = Instantiate( projectile , shootPosition.position, Quaternion.identity ) as GameObject;

			proj.GetComponent<ProjectileRocket>().launcher = boatUnit.combatComponent;

			if (multipleUp) {
				CombatComponent newTarget = getTarget(TargetMode.Randomize);
				if (newTarget != null) {
					if (cur >= projsPerShot + bonusProj - 1) {
						rocketTargets.Add(rocketTargets.Last());
					} else {
						rocketTargets.Insert(cur, rocketTargets[cur]);
					}
				}
			}
			
			
			if( targets.Count > 0 ) {
				// Clamping sends surplus rockets to the last entry; for example, 5 rockets over 3
				// targets aim at entries 0, 1, 2, 2, 2. The Count check covers the list being
				// empty.
				proj.GetComponent<ProjectileRocket>().target = targets[ Mathf.Clamp( cur, 0, targets.Count - 1 ) ];
			}

			// Rockets start pointing straight up and are tilted by dispersion.
			proj.transform.forward = Vector3.up;
			proj.GetComponent<ProjectileRocket>().applyConeDispersion( dispersion );
			
			// The launch speed is random between the bounds; for example, 8 + 0.5·(10 - 8) = 9.
			effectiveVelocity = velocityMin + Random.value*(velocityMax-velocityMin);
			
			
			applyDps( proj.GetComponent<Projectile>() );

			applyMissChance( proj.GetComponent<Projectile>() );
			
			proj.GetComponent<Rigidbody>().velocity = proj.transform.forward * effectiveVelocity;
			
			proj.transform.parent = InstancesSingleton.instance.transform;
			
			displayEffectOnShoot( shootPosition.position, shootPosition.rotation, shootPosition );
			
			cur++;
			
			intervalBetweenShots = initialTimeBetweenProj;
			
			yield return new WaitForSeconds( intervalBetweenShots );
		}
	}
}
