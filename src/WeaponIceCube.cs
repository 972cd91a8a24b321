/*
 * Fires ice projectiles from two muzzles in turn at a target once the cooldown lapses and the
 * target is aligned, and loops the shooting animation while a target stays aligned. Start computes
 * a fixed launch speed and caches both muzzles. Update picks targets and drives the agent's
 * animation flag. shoot resolves research rolls that can swap in a bigger projectile, set up its
 * slowing buff or enable splash damage. It then launches along the owner's heading with a
 * ballistic pitch and drops a marker at the aim point.
 */
using UnityEngine;

public class WeaponIceCube : Weapon {

	private Transform shootPosition1;
	private Transform shootPosition2;
	
	public GameObject projectileBigIcecube;
	
	public float velocityBoost = 20f;
	public bool shootRandomInRange = true;
	
	
	public bool adjustVelocityWithDistance;
	public bool horizontalDispersionOnly;
	
	// Vector3 used to shoot at a position which is different from target's position
	public Vector3 targetPositionModifier = Vector3.zero;
	
	private float maxVelocity;
	private float effectiveVelocity;
	
	private bool onCooldown;
	private float lastShot;

	public GameObject cross;

	private bool left = false;

	// Use this for initialization
	void Start () {
		
		// Computed once, before base.Start, because it needs only the collider and the boost:
		// sqrt(|(radius + velocityBoost)·g|).
		maxVelocity = Mathf.Sqrt( Mathf.Abs( (GetComponent<SphereCollider>().radius + velocityBoost) * Physics.gravity.y ) );
		
		
		base.Start();
		
		GameObject model = boatUnit.shootPosition;
		// Child 0 serves left shots and child 1 right shots, so the shoot position model needs at
		// least two children.
		shootPosition1 = model.transform.GetChild(0);
		shootPosition2 = model.transform.GetChild(1);
		
		lastShot = Time.time;
		
	}
	
	// Hide base Update call (hide a warning)
	new void Update() {
		onCooldown = ( Time.time - lastShot < getCooldown() );
		CombatComponent target = null;
		
		// Get a target and shoot
		if( !onCooldown ) {
			
			
			
			if ( shootRandomInRange ) {
				target = getTarget( TargetMode.Randomize );
			} else {
				target = getTarget( targetMode );
			}
			
			if( target != null && alignmentIsEnough(target)) {
				shoot( target.gameObject );
			}

			// Refreshed on every off-cooldown frame, even to null, so the animation stops once no
			// target is found.
			targetAnim = target;
		}

		// While the tracked target is aligned, the agent is told to stop its own animation and the
		// loop plays; otherwise the flag is released once.
		if(targetAnim != null && alignmentIsEnough(targetAnim)) {
			agent.stopAnim = true;
			shootAnimLoop();
		} else if(agent.stopAnim) {
			agent.stopAnim = false;
		}
	}
	private CombatComponent targetAnim;
	///<summary>
	///Launching 
	///Data: Target's GameObject
	///</summary>
	void shoot( GameObject target ) {
		lastShot = Time.time;
		
		// Flipping before use makes the first shot leave from shootPosition1, after which the
		// muzzles alternate.
		left = ! left;
		
		Vector3 aimpoint = adjustPosition( target.transform, targetPositionModifier );
				
		float distance2D = Vector3.Distance( aimpoint, transform.position );
		
		if ( adjustVelocityWithDistance ) {
			effectiveVelocity = Mathf.Sqrt( Mathf.Abs( (distance2D + 1) * Physics.gravity.y ) );
		} else {
			effectiveVelocity = maxVelocity;
		}
		
		// The iceberg roll is made once per shot and decides both the prefab and the buff setup
		// below.
		bool iceberg = owner.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.iceberg);
		GameObject proj = Instantiate( (iceberg?projectileBigIcecube:projectile), (left ? shootPosition1.position : shootPosition2.position) , Quaternion.identity) as GameObject;
		
		proj.GetComponent<Projectile>().launcher = boatUnit.combatComponent;

		float rotationX = 0;
		
		// θ = 0.5·asin(d·g/v²) is negative because gravity is negative, so the shot tilts upward.
		// If d·|g| exceeds v², the arcsine is NaN, and the speed is raised to sqrt((d + 1)|g|),
		// which keeps the argument at -d/(d+1).
		rotationX = 0.5f*Mathf.Asin( distance2D * Physics.gravity.y / (effectiveVelocity * effectiveVelocity));
		
		if( double.IsNaN (rotationX) ) {
			effectiveVelocity = Mathf.Sqrt( Mathf.Abs( (distance2D + 1) * Physics.gravity.y ) );
			rotationX = 0.5f*Mathf.Asin( distance2D * Physics.gravity.y / (effectiveVelocity * effectiveVelocity));
		}

		// The shot always leaves along the owner's heading rather than turning toward the aim
		// point; the target's distance only sets the pitch.
		proj.transform.rotation = owner.transform.rotation;
		
		proj.transform.Rotate( Vector3.right * Mathf.Rad2Deg * rotationX );

		if( horizontalDispersionOnly ) {
			proj.GetComponent<Projectile>().applyPlaneDispersion( dispersion );
		} else {
			proj.GetComponent<Projectile>().applyConeDispersion( dispersion );
		}

		applyDps( proj.GetComponent<Projectile>() );

		if (iceberg) {
			// Expects the big projectile's first buff to carry BuffIceberg. Both slow limits are
			// read from research variables, with the owner's bonus intelligence percent passed in.
			proj.GetComponent<Projectile>().buffs[0].GetComponent<BuffIceberg>().slowAtkSpeedPercent = owner.researchesTriggers.getVariable(ResearchesEffectManager.Researches.iceberg, "AtkSpeed", owner.bonusIntelPercent);
			proj.GetComponent<Projectile>().buffs[0].GetComponent<BuffIceberg>().maxSlowAtkSpeed = owner.researchesTriggers.getVariable(ResearchesEffectManager.Researches.iceberg, "MaxAtkSpeed", owner.bonusIntelPercent);
		}

		// This is a separate roll, so any shot, big or small, can gain splash damage.
		if (owner.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.freezezone)) {
			proj.GetComponent<Projectile>().splashDmg = true;
		}
		
		proj.GetComponent<Rigidbody>().velocity = proj.transform.forward * effectiveVelocity;
		
		proj.transform.parent = InstancesSingleton.instance.transform;

		displayEffectOnShoot();

		// Optional marker at the aim point, parented to the shared instances object like the
		// projectile.
		if (cross != null) {
			GameObject crossInst = Instantiate(cross, aimpoint, Quaternion.identity) as GameObject;
			crossInst.transform.parent = InstancesSingleton.instance.transform;
		}
		
	}
}
