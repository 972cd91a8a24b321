/*
 * Fires a lobbed projectile at a target each time the weapon cooldown lapses, choosing between a
 * normal, a leadership and an overpowered projectile. Update compares the time since lastShot with
 * getCooldown, picks a target either randomly or by the configured mode, and passes it to shoot.
 * shoot computes launch speed and pitch from the distance, spawns and configures the projectile,
 * and resets lastShot. nextShootOP arms a single overpowered shot and spawns a charging effect,
 * which shoot destroys when that shot fires.
 */
using UnityEngine;

public class WeaponHero : Weapon {

	private Transform shootPosition;
	
	public float velocityBoost = 20f;
	public float velocityBoostLeadership = 20f;
	public float velocityBoostOverpowered = 20f;
	
	public bool shootRandomInRange = true;
	
	public bool shootInFront;
	
	public bool adjustVelocityWithDistance;
	public bool horizontalDispersionOnly;
	
	// Vector3 used to shoot at a position which is different from target's position
	public Vector3 targetPositionModifier = Vector3.zero;
	public Vector3 targetPositionModifierProjHero = Vector3.zero;
	
	private float maxVelocity;
	private float effectiveVelocity;
	
	private bool onCooldown;
	private float lastShot;

	public float cooldownEngagedProjectile;
	private float lastShotEngaged;

	public bool isLeurre = false;
	public bool isUnderLeadership = false;

	public GameObject projectileLeadership;

	public bool nextShootIsOverpowered = false;
	public GameObject projectileOverpowered;
	public GameObject overPoweredPrepareEffect;
	public GameObject overPoweredEffect;
	private GameObject instOPEffect;

	public int lastSpellCount;

	public bool noAnim = false;

	
	// Use this for initialization
	void Start () {

		// Si c'est le clown on ne veut pas qu'il tire
		if(!isLeurre) {
			base.Start();
			
			shootPosition = boatUnit.shootPosition.transform;
			// Starting lastShot at the current time makes the first shot wait a full cooldown.
			lastShot = Time.time;
			
		} else {
			// Decoy units keep this component disabled, so Update never runs and they never fire.
			this.enabled = false;
		}
	}
	
	// Hide base Update call (hide a warning)
	new void Update() {
		onCooldown = ( Time.time - lastShot < getCooldown() );
		
		// Get a target and shoot
		if( !onCooldown ) {
			
			CombatComponent target = null;
			
			if ( shootRandomInRange ) {
				target = getTarget( TargetMode.Randomize );
			} else {
				target = getTarget( targetMode );
			}
			
			if( target != null ) {
				shoot( target.gameObject );
			}
			
		} 
	}

	///<summary>
	///Launching 
	///Data: Target's GameObject
	///</summary>
	void shoot( GameObject target ) {
		lastShot = Time.time;
		
		Vector3 aimpoint = adjustPosition( target.transform, targetPositionModifier );
		
		// Launch speed is v = sqrt(|(radius + boost) * g|), with the boost chosen in priority
		// order: overpowered, then leadership, then normal. For example, radius 0.5, boost 20 and
		// g -9.81 give sqrt(201.1), about 14.2.
		maxVelocity = Mathf.Sqrt( Mathf.Abs( (GetComponent<SphereCollider>().radius + (nextShootIsOverpowered?velocityBoostOverpowered:(isUnderLeadership?velocityBoostLeadership:velocityBoost))) * Physics.gravity.y ) );
				
		float distance2D = Vector3.Distance( aimpoint, transform.position );
		
		
		if ( adjustVelocityWithDistance ) {
			// Choosing v² = (distance + 1)|g| keeps the arcsine argument below at -d/(d+1), inside
			// its domain; for example, d 9 gives -0.9.
			effectiveVelocity = Mathf.Sqrt( Mathf.Abs( (distance2D + 1) * Physics.gravity.y ) );
		} else {
			effectiveVelocity = maxVelocity;
		}
		
		GameObject proj = null;
		
		if (nextShootIsOverpowered) {
			proj = Instantiate( projectileOverpowered, shootPosition.position , Quaternion.identity) as GameObject;
			Instantiate(overPoweredEffect, shootPosition.position, shootPosition.rotation);
			Destroy(instOPEffect);
		} else if (isUnderLeadership) {
			proj = Instantiate( projectileLeadership, shootPosition.position , Quaternion.identity) as GameObject;
		} else {
			proj = Instantiate( projectile, shootPosition.position , Quaternion.identity) as GameObject;
		}
		
		proj.GetComponent<Projectile>().launcher = boatUnit.combatComponent;

		float rotationX = 0;
		
		// This is the range formula d = v² sin(2θ)/|g| solved for θ. Because gravity is negative,
		// θ is negative, which pitches the projectile upward when it is rotated about its right
		// axis. With d 9 and the adjusted speed, θ = 0.5·asin(-0.9), about -0.56 rad or -32°.
		rotationX = 0.5f*Mathf.Asin( distance2D * Physics.gravity.y / (effectiveVelocity * effectiveVelocity));
		
		// Asin yields NaN when d·|g| exceeds v², meaning the target is beyond reach at this speed.
		// The speed then falls back to the distance-based one, which always gives a valid angle
		// for a non-negative distance.
		if( double.IsNaN (rotationX) ) {
			effectiveVelocity = Mathf.Sqrt( Mathf.Abs( (distance2D + 1) * Physics.gravity.y ) );
			rotationX = 0.5f*Mathf.Asin( distance2D * Physics.gravity.y / (effectiveVelocity * effectiveVelocity));
		}
		
		// By default the projectile faces the aim point; with shootInFront it takes the owner's
		// heading, and only the pitch below changes its direction.
		if( !shootInFront ) {
			proj.transform.LookAt( aimpoint );
		} else {
			proj.transform.rotation = owner.transform.rotation;
		}
		
		proj.transform.Rotate( Vector3.right * Mathf.Rad2Deg * rotationX );

		if( horizontalDispersionOnly ) {
			proj.GetComponent<Projectile>().applyPlaneDispersion( dispersion );
		} else {
			proj.GetComponent<Projectile>().applyConeDispersion( dispersion );
		}

		applyDps( proj.GetComponent<Projectile>() );

		if (nextShootIsOverpowered) {
			// Overpowered shots take their damage from the research variable. It is assigned after
			// applyDps, so this value replaces any damage that call set.
			proj.GetComponent<Projectile>().damage = ResearchesEffectManager.instance.getVariable("whalebars", "damage", 1);
		}
		
		applyMissChance( proj.GetComponent<Projectile>() );
		
		if(!noAnim) {
			shootAnim();
		}
		
		// Velocity is set only after pitch and dispersion are applied, so it follows the final
		// forward direction.
		proj.GetComponent<Rigidbody>().velocity = proj.transform.forward * effectiveVelocity;

		proj.transform.parent = InstancesSingleton.instance.transform;
		
		proj.GetComponent<Projectile>().target = target.GetComponent<CombatComponent>();

		displayEffectOnShoot();

		if (nextShootIsOverpowered) {
			// Records the team's spell counter at the moment the overpowered shot fires and then
			// disarms it, so each nextShootOP call yields one overpowered shot.
			lastSpellCount = SpellManager.instance.spellLaunchedCounter[(int)team];
			nextShootIsOverpowered = false;
		}
		
	}

	/// <summary>
	/// Arms the next shot and spawns a preparing effect that follows the boat's combat component;
	/// shoot destroys that effect through instOPEffect.
	/// </summary>
	public void nextShootOP() {
		nextShootIsOverpowered = true;
		instOPEffect = Instantiate(overPoweredPrepareEffect, boatUnit.combatComponent.transform.position, overPoweredPrepareEffect.transform.rotation) as GameObject;
		instOPEffect.GetComponent<FollowCombatComponent>().followed = boatUnit.combatComponent;
	}

}
