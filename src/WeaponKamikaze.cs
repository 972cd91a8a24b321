/*
 * Makes a unit detonate near a target, then reload before it can do so again. Update schedules
 * shoot through Invoke once a target appears, and hasShot blocks any further scheduling. shoot
 * spawns the explosion, hides the bomb and light models, sends the unit back or halts it, and
 * starts a reload timer. Update then fills the reload bar and calls reloadWeapon when the timer
 * ends; that call restores the visuals so the cycle can start over.
 */
using UnityEngine;

public class WeaponKamikaze : Weapon {

	private bool onCooldown;
	private float lastShot;

	public float range;

	private bool hasShot;

	public float timeBeforeExplosion;

	public Vector3 initialPosition;

	public Vector3 targetPositionModifier = Vector3.zero;

	public GameObject bombStructure;
	public GameObject light;

	public float maxTimeReload = 60f;

	public GameObject[] buffStun;

	private bool hasReallyShot = false;

	private float maxTime;
	private float time;

	void Start() {
		hasShot = false;
		// Recorded once at start; the unit is ordered back here after each detonation.
		initialPosition = boatUnit.agentManager.transform.position;
		// Overwrites any inspector value with the sail object found by path under the model's
		// first child.
		bombStructure = boatUnit.model.transform.GetChild(0).FindChild("Model").FindChild("shipkamikaze_voiles").gameObject;
		light = boatUnit.model.transform.GetChild(0).FindChild("Light").gameObject;
		base.Start();
	}

	// Hide base Update call (hide a warning)
	new void Update() {
		onCooldown = ( Time.time - lastShot < getCooldown() );
		
		// Get a target and shoot
		if( !onCooldown && !hasShot) {
			
			CombatComponent target = null;
			target = getTarget( targetMode );
			
			if( target != null && !hasShot) {
				// Runs after a delay of timeBeforeExplosion. hasShot stays set until reloadWeapon,
				// so only one detonation is pending at a time.
				Invoke("shoot", timeBeforeExplosion);
				hasShot = true;
			}
		}

		if (hasReallyShot) {
			time += Time.deltaTime;
			// The bar fraction is elapsed time over reload time; for example, 15 s of 60 gives
			// 0.25.
			boatUnit.getLifebar().reloadbar.value = time / (maxTime);
			// While reloading, any ordered attack is overridden: campaign enemies halt, and every
			// other unit is sent back to its starting point.
			if (agent.isTargetingSomeoneOnOrder()) {
				if ((GameManager.instance.campaignMode || CombatCreatorManager.instance.isRandomCampaign) && boatUnit.combatComponent.team == TeamLayerManager.Hostility.Enemy) {
					boatUnit.agentManager.stopDestination();
				} else {
					boatUnit.agentManager.orderPosition(initialPosition);
				}
			}
			if (time >= maxTime) {
				reloadWeapon();
			}
			
		}
	}
	
	///<summary>
	///Launching 
	///Data: Target's GameObject
	///</summary>
	void shoot(  ) {
		lastShot = Time.time;
		hasReallyShot = true;

		// shoot runs after the Invoke delay, so the combat component is checked again before it is
		// used.
		if(boatUnit.combatComponent != null) {
		
			GameObject proj = Instantiate( projectile, transform.position,Quaternion.identity ) as GameObject;
			proj.GetComponent<Projectile>().launcher = boatUnit.combatComponent;
			
			Projectile projScript = proj.GetComponent<Projectile>();
			
			proj.transform.parent = InstancesSingleton.instance.transform;
			applyDps( projScript );

			if (owner.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.shield)) {
				projScript.buffs = new GameObject[1];
				// Replaces the projectile's buffs with the stun buff indexed by team value, then
				// sets its duration from the shield research variable.
				projScript.buffs[0] = buffStun[(int)boatUnit.combatComponent.team];
				projScript.buffs[0].GetComponent<BuffStun>().buffLenght = owner.researchesTriggers.getVariable(ResearchesEffectManager.Researches.shield, "time", owner.bonusIntelPercent);
			}

			// The explosion's maximum size uses range on all three axes.
			proj.GetComponent<ProjectileKamikaze>().maxSize = new Vector3(range,range,range);
			
			GameObject eff = Instantiate( effectOnShoot, transform.position, transform.rotation ) as GameObject;
			eff.SetActive(true);
			
			eff.transform.parent = InstancesSingleton.instance.transform;

			if (bombStructure != null) bombStructure.SetActive(false);
			if (light != null) light.SetActive(false);

			if(!((GameManager.instance.campaignMode || CombatCreatorManager.instance.isRandomCampaign) && boatUnit.combatComponent.team == TeamLayerManager.Hostility.Enemy))
				boatUnit.agentManager.orderPosition(initialPosition);
			else if ((GameManager.instance.campaignMode || CombatCreatorManager.instance.isRandomCampaign) && boatUnit.combatComponent.team == TeamLayerManager.Hostility.Enemy)
				boatUnit.agentManager.stopDestination();

			((AgentManagerIA)boatUnit.agentManager).disableAutoOrder = true;
			// Automatic orders were just disabled for the reload; the bar shown here is filled
			// each frame by Update.
			boatUnit.getLifebar().displayReload(true);

			time = 0f;
			maxTime = maxTimeReload;

			if (owner.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.boost)) {
				// The boost research shortens the reload by a percentage of maxTimeReload; for
				// example, 60 s at 25 gives 60 - 15 = 45 s.
				maxTime -= (maxTimeReload * owner.researchesTriggers.getVariable(ResearchesEffectManager.Researches.boost, "timePercent", owner.bonusIntelPercent)) /100f;
			}
		}
	}

	public void reloadWeapon() {
		// Resetting lastShot starts a fresh cooldown before the next detonation can be scheduled.
		lastShot = Time.time;
		hasShot = false;
		hasReallyShot = false;
		((AgentManagerIA)boatUnit.agentManager).disableAutoOrder = false;

		if (bombStructure != null) bombStructure.SetActive(true);
		if (light != null) light.SetActive(true);
	}
}
