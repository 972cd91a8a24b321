/*
 * Shoots a flame projectile at a chosen target once the cooldown has passed and alignmentIsEnough
 * allows it, aiming at the shoot point's height. When this weapon's collider radius is larger than
 * the prefab's, the flame's reach and particle speeds are stretched by that ratio. Separate
 * research rolls can add a burn debuff and arm a kamikaze explosion.
 */
using UnityEngine;

public class WeaponFlamer : Weapon 
{
	bool onCooldown;
	float lastShot;
	
	public GameObject kamikazeExplosion;
	public float distanceExplosion ;
	public float minimalRangeExplosion;
	public float maximumTimeExplosion;
	bool underExplosion=false;
	public GameObject buffBrulure;

	public Vector3 targetPositionModifier = Vector3.zero;
	public float velocity = 300;
	public bool shootRandomInRange = true;

	SphereCollider scollider;
	float baseRange=220;
	
	// Use this for initialization
	void Start () {
		lastShot = Time.time;
		base.Start();
		// Radius of the weapon prefab's collider, used as the reference for ratioRange.
		baseRange = boatUnit.getWeaponPrefab().GetComponent<SphereCollider>().radius;
		scollider = GetComponent<SphereCollider>();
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
			if(nearestTarget!=null && alignmentIsEnough(nearestTarget)){
				shoot(nearestTarget.gameObject);				
			}
		}
	}
		
	void shoot(GameObject target){
		lastShot = Time.time;
		
		shootAnim();
		
		Vector3 targetPosition = new Vector3(target.transform.position.x,boatUnit.shootPosition.transform.position.y,target.transform.position.z);
		
		GameObject proj = Instantiate(projectile, boatUnit.shootPosition.transform.position,Quaternion.identity) as GameObject;
		proj.GetComponentInChildren<Projectile>().launcher = boatUnit.combatComponent;
		proj.transform.LookAt(targetPosition);
		proj.transform.parent = InstancesSingleton.instance.transform;

		float ratioRange = scollider.radius / baseRange;
		// Only ranges larger than the prefab's stretch the flame. Smaller ratios keep the prefab
		// values.
		if(ratioRange>1)
		{
			ProjectileFlamerIndex missileIndex = proj.GetComponent<ProjectileFlamerIndex>();
			// Sets the tween's end z to z × ratio and leaves x and y alone. For example, z 10 with
			// ratio 1.5 gives 15.
			missileIndex.tweenPos.to = missileIndex.tweenPos.to + Vector3.forward * ((missileIndex.tweenPos.to.z * ratioRange) - missileIndex.tweenPos.to.z);
			missileIndex.tweenScale.to = missileIndex.tweenScale.to + Vector3.forward * ((missileIndex.tweenScale.to.z * ratioRange)- missileIndex.tweenScale.to.z);

			// Particles get an extra 1.3 factor, so a ratio of 1.5 multiplies start speed by 1.95.
			missileIndex.mainParticleSystem.startSpeed *= ratioRange * 1.3f;
			missileIndex.secondaryParticleSystem.startSpeed *=  ratioRange * 1.3f;

		}
		
		if(owner.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.blind))
		{
			proj.GetComponentInChildren<Projectile>().buffs= new GameObject[1];
			buffBrulure.GetComponent<BuffBrulure>().MalusDefPercent = owner.researchesTriggers.getVariable(ResearchesEffectManager.Researches.blind,"defPercent",owner.bonusIntelPercent);
			proj.GetComponentInChildren<Projectile>().buffs[0] = buffBrulure;
		}
		
		applyDps(proj.GetComponentInChildren<Projectile>());
		ProjectileFlamer flameProj = proj.GetComponentInChildren<ProjectileFlamer>();
		flameProj.owner = boatUnit.combatComponent;
		
		// Rolled independently of the burn roll, so a projectile can get both, either or neither.
		if(owner.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.lastwish))
		{
			flameProj.isActive = true;
			flameProj.kamikazeExplosion = kamikazeExplosion;
			flameProj.projectileLayer = projectileLayer;
			flameProj.damageExplosion = owner.researchesTriggers.getVariable(ResearchesEffectManager.Researches.lastwish,"damage",owner.bonusIntelPercent);
			flameProj.distanceExplosion = distanceExplosion;
		}
	}
}
