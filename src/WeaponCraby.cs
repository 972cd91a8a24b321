/*
 * Runs three timed attacks for one boat weapon, driven each frame by Update: a mine drop, a
 * special torpedo attack, and a regular rocket volley. Mines run on their own timer. The special
 * attack takes priority over the volley, and while it runs it parks lastShot and lastSpecialShot
 * at 10000 so neither timer can elapse until angryAttack restarts them. The rail coroutines add
 * each finished torpedo to specialProjectileLaunched, and angryAttack reads that list to launch
 * them all together.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponCraby : Weapon {
	public GameObject projectileTorpedoSpecial;
	public GameObject minesCraby;
	public GameObject zoneCraby;
	public GameObject soundCraby;
	
	private bool onCooldown;
	private float lastShot;
	
	private float lastSpecialShot;
	public float coolDownSpecialAttack;
	public float velocityMin = 8f;
	public float velocityMax = 10f;
	public float dpsSpecialAttack;
	
	public float coolDownMines;
	public Vector2 rangeMines;
	private float lastMineShot;
	
	public bool shootRandomInRange = true;
	public bool shootMultipleTargets = true;
	public float intervalBetweenShots=0.05f;
	/// <summary>
	/// Random percentage added to the regular cooldown. It is rolled in Start and again at the
	/// start of each volley.
	/// </summary>
	private float actualRandomCooldown;
	public float percentCooldownRandom=10f;
	
	private float effectiveVelocity;
	private float initialTimeBetweenProj;
	public float shortIntervalShot;
	private int initialProjPerShot;
	
	public int mineNumber;
	
	/// <summary>
	/// Targets chosen for the next volley. The same list object is passed to shootRoutine.
	/// </summary>
	List<CombatComponent> rocketTargets;
	Transform shootPosition;

	private List<GameObject> specialProjectileLaunched = new List<GameObject>();
	public bool noAnim = false;

	public float specialProjVelocity;

	// Use this for initialization
	void Start () {

		base.Start();
		lastShot = Time.time;
		// The first special attack can come no sooner than 5 seconds plus coolDownSpecialAttack
		// after start.
		lastSpecialShot = Time.time + 5f;
		lastMineShot = Time.time;
		initialTimeBetweenProj = intervalBetweenShots;
		initialProjPerShot = projsPerShot;
		rocketTargets = new List <CombatComponent>();
		
		actualRandomCooldown = Random.Range(-percentCooldownRandom,percentCooldownRandom);

		shootPosition = boatUnit.shootPosition.transform;
	}
	
	// Update is called once per frame
	void Update () {
		// Cooldown with a random spread. For example, getCooldown() 2 and actualRandomCooldown 5
		// give 2 + 2*5/100 = 2.1 seconds.
		onCooldown=Time.time-lastShot<getCooldown() + getCooldown()*(actualRandomCooldown)/100;

		//Mines
		if(Time.time-lastMineShot>=coolDownMines){			
			StartCoroutine(mineDrop());
			lastMineShot = Time.time;
		}
			
		if(Time.time-lastSpecialShot>=coolDownSpecialAttack){
			CombatComponent nearestTargetSpecial= getTarget(Weapon.TargetMode.Randomize);
			if(nearestTargetSpecial!=null){
				// Time.time minus 10000 is negative, so the weapon stays on cooldown and the
				// special check fails until angryAttack resets both timers at its end, and it only
				// does that if owner is still set.
				lastShot = 10000f;
				lastSpecialShot = 10000f;
				StartCoroutine(angryAttack(nearestTargetSpecial));
			}else{
				// With no target, the regular shot is backdated by cooldown. The special attack is
				// retried 1.75 × coolDownSpecialAttack from now, for example 35 seconds for a
				// cooldown of 20.
				lastShot = Time.time-cooldown;
				lastSpecialShot=Time.time+(coolDownSpecialAttack*0.75f);
			}
			
		}
		else if(!onCooldown){
			rocketTargets.Clear();
			CombatComponent nearestTarget = null;
			// Each of the projsPerShot picks may be a different target. Null picks are dropped, so
			// the list can be shorter than projsPerShot.
			if(shootMultipleTargets){
				for(int i=0;i<projsPerShot;i++){
					CombatComponent pickedTarget=null;
					if(shootRandomInRange){
						pickedTarget = getTarget(Weapon.TargetMode.Randomize);
					}else{
						pickedTarget= getTarget(targetMode);
					}
					if(pickedTarget!=null){
						rocketTargets.Add(pickedTarget);
					}
				}
			}else{
				if(shootRandomInRange){
					nearestTarget = getTarget(Weapon.TargetMode.Randomize);
				}else{
					nearestTarget= getTarget(targetMode);
				}
				if(nearestTarget!=null){
					for(int i=0;i<projsPerShot;i++){			
						rocketTargets.Add(nearestTarget);
					}
				}
			}			
			// lastShot only moves when something fires, so a frame with no target retries on the
			// next frame.
			if(rocketTargets.Count>0){
				StartCoroutine(shootRoutine(rocketTargets));
				lastShot=Time.time;
			}
		}
	}

	/// <summary>
	/// Spawns mineNumber zone markers 0.1 seconds apart around the King target, or around the world
	/// origin if there is none. After 2 seconds it replaces each marker, in spawn order, with a
	/// mine, again 0.1 seconds apart.
	/// </summary>
	IEnumerator mineDrop(){
		Instantiate(soundCraby);
		int mineDroping =0;

		List<GameObject> allZones=new List<GameObject>();
		CombatComponent kingTarget = getTarget(TargetMode.King);

		while (mineDroping<mineNumber) {

			Vector3 spawnPos=Vector3.zero;
			if(kingTarget!=null){
				spawnPos = kingTarget.transform.position;
			}

			// Random direction times a distance between rangeMines.x and rangeMines.y. For
			// example, a King at x 540 and an offset of 80 give 620, which is clamped to 550.
			Vector2 randomSphere = Random.insideUnitCircle.normalized*Random.Range(rangeMines.x,rangeMines.y);
			spawnPos = new Vector3(Mathf.Clamp(spawnPos.x+randomSphere.x,-550,550),0,Mathf.Clamp(spawnPos.z+randomSphere.y,-550,550));

			NavMeshHit closestHit;
			// Snaps to the nearest NavMesh point within 300 units. If sampling fails, the clamped
			// point is kept.
			if(NavMesh.SamplePosition(spawnPos, out closestHit, 300, NavMesh.AllAreas)){
				spawnPos = closestHit.position;
			}

			GameObject zone =Instantiate(zoneCraby, spawnPos,zoneCraby.transform.rotation) as GameObject;
			allZones.Add(zone);
			mineDroping ++;
			yield return new WaitForSeconds(0.1f);
		}

		yield return new WaitForSeconds(2f);
		while (allZones.Count>0){
			GameObject mine =Instantiate(minesCraby, allZones[0].transform.position,minesCraby.transform.rotation) as GameObject;
			Destroy(allZones[0]);
			allZones.RemoveAt(0);

			ProjectileMine mineProj=mine.GetComponent<ProjectileMine>();
			// Each mine gets the enemy list from the owner's agent.
			mineProj.enemies=((AgentManagerIA)owner.agent).getEnemies();

			yield return new WaitForSeconds(0.1f);
		}
	}

	
	/// <summary>
	/// Timeline: a 1.8 s wind-up, then the boat is locked and snapped toward the target; after 0.2
	/// s the warning shows and two side torpedoes start; 0.5 s later a centre torpedo starts; 2 s
	/// later all parked torpedoes launch; 1 s later the boat is unlocked and both timers restart.
	/// </summary>
	IEnumerator angryAttack(CombatComponent target){
		// The target's last known position: a target destroyed meanwhile leaves the attack aimed
		// where it was last seen.
		Vector3 targetPosition = target.transform.position;
		yield return new WaitForSeconds(1.8f);
		if(target!=null){
			targetPosition = target.transform.position;
		}
		if(owner!=null){

			// Emptied so that torpedoes from an earlier attack are not launched again.
			specialProjectileLaunched.Clear();

			owner.boatUnit.agentManager.stuckBoat(true);
			owner.boatUnit.agentManager.rotateSnapOnTarget(targetPosition);
		}

		yield return new WaitForSeconds(0.2f);


		if(target!=null){
			targetPosition = target.transform.position;
		}

		GameObject warning = transform.FindChild("Warning").gameObject;
		if(owner!=null){
			warning.SetActive(true);
		}

		if(owner!=null){

			StartCoroutine(invokeRocketOnRail(targetPosition, 0.75f, 125,90));
			StartCoroutine(invokeRocketOnRail(targetPosition, 0.75f, 125,-90));
		}

		yield return new WaitForSeconds(0.5f);
		if(owner!=null){
			StartCoroutine(invokeRocketOnRail(targetPosition, 0.5f, 80f,0));
		}

		yield return new WaitForSeconds(2f);

		// By now the side rails (0.75 s plus a 0.3 s turn) and the centre rail (0.5 s plus 0.3 s,
		// started 0.5 s later) have normally finished and added their torpedoes to the list.
		foreach( GameObject speProj in specialProjectileLaunched){
			if(speProj!=null){
				speProj.GetComponent<Rigidbody>().velocity = speProj.transform.forward * specialProjVelocity;
			}
		}
		
		yield return new WaitForSeconds(1f);
		if(owner!=null){
			owner.boatUnit.agentManager.unlockBoat();
			warning.SetActive(false);
			lastSpecialShot = Time.time;
			lastShot = Time.time;
		}

	}

	/// <summary>
	/// Spawns a torpedo aimed at target, then yaws it by rotation degrees: ±90 slides it sideways,
	/// 0 sends it straight. It moves distance units in time seconds, turns back over 0.3 s,
	/// restores its saved aim and is parked in specialProjectileLaunched.
	/// </summary>
	IEnumerator invokeRocketOnRail(Vector3 target, float time, float distance,float rotation){
		GameObject proj = Instantiate(projectileTorpedoSpecial, shootPosition.position,Quaternion.identity) as GameObject;
		proj.GetComponent<Projectile>().launcher = boatUnit.combatComponent;
		
		proj.transform.position = new Vector3(proj.transform.position.x,target.y,proj.transform.position.z);
		
		proj.transform.LookAt(target);
		Quaternion rotationSaved = proj.transform.rotation;
		proj.transform.Rotate(Vector3.up * rotation);
		
		// dps holds dpsSpecialAttack only for this applyDps call, so regular rockets keep the
		// normal value.
		float oldDPS = dps;
		dps = dpsSpecialAttack ;
		applyDps(proj.GetComponent<Projectile>());
		dps = oldDPS ;
		
		applyMissChance(proj.GetComponent<Projectile>());
		
		proj.transform.parent = InstancesSingleton.instance.transform;
		
		displayEffectOnShoot(shootPosition.position,shootPosition.rotation,shootPosition);

		float distanceOnGo=0;
		// Constant speed. For example, 125 units in 0.75 s is about 166.7 units/s, or about 2.8
		// units per frame at 60 fps.
		float speed = distance / time;
		while(distanceOnGo< distance && proj!= null){
			float go = speed * Time.deltaTime;
			distanceOnGo+=go;
			// The last step is trimmed so the total travelled is exactly distance.
			if(distanceOnGo>distance){
				go-= (distanceOnGo - distance);
				distanceOnGo = distance;
			}
			proj.transform.position += proj.transform.forward * go;
			yield return null;
		}

		float timePast=0;

		while(timePast<0.3f && proj!= null){
			timePast+=Time.deltaTime;
		
			proj.transform.Rotate(-Vector3.up * rotation * Time.deltaTime/0.3f);
			yield return null;
		}

		if(proj!= null){
			// Per-frame turning need not sum exactly to rotation, so the aim at the target is set
			// directly. A torpedo destroyed on the rail is never added.
			proj.transform.rotation = rotationSaved;
			specialProjectileLaunched.Add(proj);
		}
	}
	
	IEnumerator shootRoutine(List<CombatComponent> targets){
		int currentShot = 0;
		// Rerolls the cooldown spread for the next volley and restores projsPerShot from its start
		// value.
		actualRandomCooldown = Random.Range(-percentCooldownRandom,percentCooldownRandom);
		projsPerShot = initialProjPerShot;
		int bonusProj = 0;
		while(currentShot<projsPerShot + bonusProj){
			yield return new WaitForSeconds(0.2f);
			// The clamp reuses the last target when the list is short. For example, 4 shots at 2
			// targets use indices 0, 1, 1, 1.
			CombatComponent targetSelected = targets[Mathf.Clamp(currentShot, 0, targets.Count-1)];

			if(targetSelected!=null){
				GameObject proj = Instantiate(projectile, shootPosition.position,Quaternion.identity) as GameObject;
				proj.GetComponent<ProjectileRocket>().launcher = boatUnit.combatComponent;
		                    
				if(targets.Count>0){
					proj.GetComponent<ProjectileRocket>().target = targetSelected;
				}
				                
				proj.transform.position = new Vector3(proj.transform.position.x,targetSelected.transform.position.y,proj.transform.position.z);
				                
				proj.transform.LookAt(targetSelected.transform);
				// Each rocket leaves at 90 degrees to the left or right of its target, chosen at
				// random.
				proj.transform.Rotate(Vector3.up * (Random.Range(0,2)==0?-90f:90f));
				                
				// Uniform speed between the bounds. For example, 8 + 0.5 × (10 − 8) = 9.
				effectiveVelocity = velocityMin + (Random.value*(velocityMax-velocityMin));
				                
				              
				applyDps(proj.GetComponent<Projectile>());
				
				applyMissChance(proj.GetComponent<Projectile>());
				
				proj.GetComponent<Rigidbody>().velocity = proj.transform.forward * effectiveVelocity;
				
				proj.transform.parent = InstancesSingleton.instance.transform;
				
				displayEffectOnShoot(shootPosition.position,shootPosition.rotation,shootPosition);
				
				intervalBetweenShots=initialTimeBetweenProj;
			}
			// A shot whose target was destroyed is skipped, so the rest of the volley still fires.
			currentShot++;
			yield return new WaitForSeconds(intervalBetweenShots);
		}
	}
}
