/*
 * Fires a laser projectile at an aligned target once the cooldown lapses, and can spray
 * mini-projectiles at a list of combat components. Update picks a target randomly or by mode and
 * calls shoot only when alignmentIsEnough passes. shoot gives the laser its target, bounce limit,
 * enemy layer and speed, points it at the aim point and rolls the fragmentation research.
 * shootMiniLasers is public and takes the components to hit from its caller.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeaponLaser : Weapon {
	
	private Transform shootPosition;

	public GameObject projectileMiniLaser;
	
	public bool shootRandomInRange;

	public float velocity = 300;
	private bool onCooldown;
	private float lastShot;
	public int limitCibleBounced;

	// Vector3 used to shoot at a position which is different from target's position
	public Vector3 targetPositionModifier = Vector3.zero;
	
	// Use this for initialization
	void Start () {
		
		base.Start();
		
		// The first shot waits a full cooldown.
		lastShot = Time.time;
		
		shootPosition = boatUnit.shootPosition.transform;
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
			
			if( target != null && alignmentIsEnough(target)) {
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

		GameObject laser = Instantiate( projectile, shootPosition.position , Quaternion.identity ) as GameObject;

		ProjectileLaser projLaser = laser.GetComponent<ProjectileLaser>();

		projLaser.launcher = boatUnit.combatComponent;
		projLaser.targetLaser = target.GetComponent<CombatComponent>();

		// limitCibleBounced caps the bounces, and the enemy combat layer comes from this boat's
		// team.
		projLaser.limitBounce = limitCibleBounced;

		projLaser.targetsLayerName = boatUnit.GetComponent<TeamLayerManager>().getEnemiesCombatBoatLayer();
		projLaser.targetPositionModifier = targetPositionModifier;
		projLaser.velocity = velocity;

		laser.transform.LookAt( aimpoint );

		// A successful fragmentation roll marks this laser. The projectile also holds this weapon
		// as weaponBase, which gives it a reference to shootMiniLasers.
		projLaser.isTargeting = boatUnit.combatComponent.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.fragmentation);
		
		projLaser.weaponBase = this;

		// The laser flies straight at the aim point at a fixed speed, with no ballistic pitch.
		laser.GetComponent<Rigidbody>().velocity = laser.transform.forward * velocity;
		
		laser.transform.parent = InstancesSingleton.instance.transform;
		
		applyDps( laser.GetComponent<Projectile>() );
		applyMissChance( laser.GetComponent<Projectile>() );
		
		shootAnim();

		GameObject effectShot = Instantiate(effectOnShoot, shootPosition.position, Quaternion.identity) as GameObject;
		// Parenting the flash to the muzzle with a zeroed local transform keeps it attached as the
		// boat moves.
		effectShot.transform.parent = shootPosition;
		effectShot.transform.localPosition = Vector3.zero;
		effectShot.transform.localRotation = Quaternion.identity;
		effectShot.transform.localScale = Vector3.one;
	}

	public void shootMiniLasers(List<CombatComponent> listCC) {
		// Nothing is fired if this boat has no combat component, and null entries are skipped.
		if(boatUnit.combatComponent != null) {
			foreach(CombatComponent cc in listCC) {
				if (cc != null) {
					GameObject proj = Instantiate( projectileMiniLaser, shootPosition.position, Quaternion.identity ) as GameObject;
					// Each mini projectile starts pointing up and is tilted by dispersion.
					proj.transform.forward = Vector3.up;
					ProjectileRocket projRocket = proj.GetComponent<ProjectileRocket>();
					
					projRocket.applyConeDispersion( dispersion );
					
					projRocket.launcher = boatUnit.combatComponent;
					projRocket.target = cc;
					// Damage comes from the fragmentation research variable, with 0 passed as the
					// third argument; speed comes from the projectile's own startVelocity.
					projRocket.damage = boatUnit.combatComponent.researchesTriggers.getVariable(ResearchesEffectManager.Researches.fragmentation, "damage", 0);

					proj.GetComponent<Rigidbody>().velocity = proj.transform.forward * projRocket.startVelocity;
					
					proj.transform.parent = InstancesSingleton.instance.transform;
				}
			}
		}
	}
}
