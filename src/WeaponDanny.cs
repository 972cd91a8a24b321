/*
 * Fires lobbed projectiles with a launch angle computed from distance and gravity. The first time
 * the owner's health falls past each of 80, 60, 40 and 20 percent, it runs angryAttack instead: a
 * warning, the boat locked and turned, a dialog on level 5, then ten fast shots at the position
 * captured at the start. isBeingAngry records which thresholds have already triggered.
 */
using UnityEngine;
using System.Collections;

public class WeaponDanny : Weapon {
	public GameObject projectileAngry;

	public Vector3 targetPositionModifier = Vector3.zero;
	public bool shootRandomInRange = true;
	
	Transform shootPosition;
	bool[] isBeingAngry = new bool[4];
	
	public bool shootInFront=false;
	public bool adjustVelocityWithDistance =false;
	public bool horizontalDispersionOnly  = false;
	private float maxVelocity;
	private float effectiveVelocity;
	private bool onCooldown;
	private float lastShot;
	public float velocityBoost = 20;
	
	// Use this for initialization
	void Start () {
		base.Start();
		shootPosition = boatUnit.shootPosition.transform;
		lastShot = Time.time;		
	}
	
	// Update is called once per frame
	void Update () {
		onCooldown = Time.time - lastShot < getCooldown();

		if(!onCooldown){
			CombatComponent nearestTarget= null;
			if(shootRandomInRange){
				nearestTarget = getTarget(Weapon.TargetMode.Randomize);
			}else{
				nearestTarget= getTarget(targetMode);
			}
			if(nearestTarget!=null){
				
				// For example, with maxHealth 1000 and health 550, both the 80% and 60% flags are
				// unset, but only one attack starts before both flags are set below.
				if(owner!= null && 
				   (owner.health <= owner.maxHealth*0.8f && !isBeingAngry[0] ||
				 	owner.health <= owner.maxHealth*0.6f && !isBeingAngry[1] ||
				 	owner.health <= owner.maxHealth*0.4f && !isBeingAngry[2] ||
				 	owner.health <= owner.maxHealth*0.2f && !isBeingAngry[3])){

					StartCoroutine(angryAttack(nearestTarget.gameObject));

					// The flags are recomputed from current health, so healing back above a
					// threshold clears its flag, and crossing it again starts another attack.
					for(int i=0; i < isBeingAngry.Length;i++){
						isBeingAngry[0] = owner.health <= owner.maxHealth*0.8f;
						isBeingAngry[1] = owner.health <= owner.maxHealth*0.6f;
						isBeingAngry[2] = owner.health <= owner.maxHealth*0.4f;
						isBeingAngry[3] = owner.health <= owner.maxHealth*0.2f;
					}
				}else{
					shoot(nearestTarget.gameObject,false, Vector3.zero);	
				}
			}
		}
	}

	/// <summary>
	/// The aim is captured once at the start, so all ten shots go to where the target stood then.
	/// </summary>
	IEnumerator angryAttack(GameObject target){



		GameObject warning = transform.FindChild("Warning").gameObject;
		warning.SetActive(true);

		Vector3 angryTargetPosition = adjustPosition(target.transform,targetPositionModifier);
		owner.boatUnit.agentManager.stuckBoat(true);
		
		owner.boatUnit.agentManager.rotateSnapOnTarget(target.transform.position);


		// StartCoroutine runs this code before Update sets the flags, so isBeingAngry[0] still
		// holds its earlier value. The dialog therefore appears only on the attack that first
		// crosses 80 percent.
		if(GameManager.instance.levelAsked ==5 && !isBeingAngry[0]){
			lastShot = Time.time + 9999999;

			ShipData sdHero= BattleBoatsManager.instance.allInstantiateBoats.Find(c=> c.ship.type == Ship.ShipType.hero && 
			                                                                       c.GetComponent<TeamLayerManager>().team == TeamLayerManager.Hostility.Friendly);
			if(sdHero!=null){
				sdHero.GetComponent<BoatUnit>().getWeapon().enabled = false;
			}

			BattleUI.instance.timeStopped = true;
			
			float timeStartDialog = Time.time;
			yield return StartCoroutine(TutorialManager.instance.showIntroDialog(TutorialManager.NPCDisplay.OLD_ANGRY,"DannyTuto_1",true,true));
			yield return StartCoroutine(TutorialManager.instance.showIntroDialog(TutorialManager.NPCDisplay.OLD_ANGRY,"DannyTuto_2",true,true));
			BattleUI.instance.timeStopped = false;
			// Moves the battle start forward by the dialog's length, so the battle clock leaves it
			// out.
			BattleBoatsManager.instance.timeStart+= Time.time -timeStartDialog;

			if(sdHero!=null){
				GameObject t = new GameObject("target");
				// The swipe arrow's end point sits 125 units to the hero's right.
				t.transform.position = sdHero.GetComponent<BoatUnit>().combatComponent.transform.position + sdHero.GetComponent<BoatUnit>().combatComponent.transform.right * 125;
				TutorialManager.instance.setArrowSwipeTuto(sdHero.GetComponent<BoatUnit>().combatComponent.transform,t.transform,-45);
			}
			
			if(sdHero!=null){
				sdHero.GetComponent<BoatUnit>().getWeapon().enabled = true;
			}
		}

		if(GameManager.instance.levelAsked ==5)
			TutorialManager.instance.displayInfoTuto(GameLocalization.instance.Get("DannyTuto_Help"),false,false);

		lastShot = Time.time + 5;
		yield return new WaitForSeconds(4f);

		TutorialManager.instance.closeArrowTuto();

		warning.SetActive(false);

		// Tighter dispersion for the barrage. The old value is restored after the ten shots.
		float oldDispertion = dispersion;
		dispersion = 3f;
		for(int i=0; i <10;i++){
			// After game over the loop keeps its timing but fires nothing.
			if(!BattleBoatsManager.instance.invokeGameOverDone){
				shoot(target,true,angryTargetPosition);
			}
			yield return new WaitForSeconds(0.15f);
		}
		TutorialManager.instance.closeLastInfoPopup();

		if(owner!=null)
			owner.boatUnit.agentManager.unlockBoat();
		
		dispersion =oldDispertion;

	}
	
	/// <summary>
	/// Uses the range formula R = v² sin(2θ)/g solved for θ. gravity.y is negative, so angle is
	/// negative, which pitches the projectile upward about its right axis.
	/// </summary>
	void shoot(GameObject target,bool angry,Vector3 angryTargetPosition){
		lastShot = Time.time;
		
		Vector3 targetPosition = target==null? angryTargetPosition: adjustPosition(target.transform,targetPositionModifier);
		// Speed whose best range is radius + velocityBoost. For example, radius 200, boost 20 and
		// g −9.81 give about 46.5.
		maxVelocity =Mathf.Sqrt(Mathf.Abs((GetComponent<SphereCollider>().radius+velocityBoost)* Physics.gravity.y));
		
		float distance = Vector3.Distance(angry?angryTargetPosition:targetPosition, transform.position);
		
		if(adjustVelocityWithDistance){
			// v² = (d+1)|g| keeps the asin argument at d/(d+1), below 1. For example, d = 99 gives
			// θ ≈ 41°.
			effectiveVelocity = Mathf.Sqrt(Mathf.Abs((distance+1)* Physics.gravity.y));
		}else{
			effectiveVelocity = maxVelocity;
		}
		
		GameObject proj = null;
		proj = Instantiate(angry?projectileAngry:projectile, shootPosition.position,Quaternion.identity) as GameObject;
		proj.GetComponent<Projectile>().launcher = boatUnit.combatComponent;
		
		float angle = 0;
		angle = 0.5f * Mathf.Asin((distance*Physics.gravity.y)/(effectiveVelocity* effectiveVelocity));
		// NaN means the target lies beyond reach at this speed, so speed is recomputed from
		// distance.
		if(double.IsNaN(angle)){
			effectiveVelocity = Mathf.Sqrt(Mathf.Abs((distance+1)* Physics.gravity.y));
			angle = 0.5f * Mathf.Asin((distance*Physics.gravity.y)/(effectiveVelocity* effectiveVelocity));
		}
		if(!shootInFront){
			proj.transform.LookAt(angry?angryTargetPosition:targetPosition);
		}else{
			// Faces the owner's heading and only applies the pitch.
			proj.transform.rotation = owner.transform.rotation;
		}
		proj.transform.Rotate(Vector3.right*Mathf.Rad2Deg*angle);
		
		if(horizontalDispersionOnly)
			proj.GetComponent<Projectile>().applyPlaneDispersion(dispersion);
		else
			proj.GetComponent<Projectile>().applyConeDispersion(dispersion);
		
		applyDps(proj.GetComponent<Projectile>());
		
		applyMissChance(proj.GetComponent<Projectile>());
		
		proj.GetComponent<Rigidbody>().velocity = proj.transform.forward*effectiveVelocity;
		
		proj.transform.parent = InstancesSingleton.instance.transform;

		if(target!=null)
			proj.GetComponent<Projectile>().target = target.GetComponent<CombatComponent>();
		
		displayEffectOnShoot();
	}
}
