/*
 * Heals by firing healProjectile at a target chosen by targetMode through WeaponCanon's shoot. A
 * successful shrink research roll schedules shootShrink 0.2 s later, which fires projectileShrink
 * at a random enemy. The shared projectile field decides which prefab shoot uses.
 */
using UnityEngine;

public class WeaponHeal : WeaponCanon {
	public GameObject healProjectile;
	public GameObject projectileShrink;
	
	// Use this for initialization
	void Start () {
		base.Start();
		projectile = healProjectile;
		shootPosition = boatUnit.shootPosition.transform;
		lastShot = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		onCooldown = Time.time - lastShot < getCooldown();

		if(!onCooldown){
			CombatComponent nearestTarget= null;
			// Restored here because shootShrink leaves projectile set to the shrink prefab.
			projectile = healProjectile;
			nearestTarget= getTarget(targetMode);
			if(nearestTarget!=null){
				shoot(nearestTarget.gameObject);	
				if(owner.researchesTriggers.tryResearchesRoll(ResearchesEffectManager.Researches.shrink))
				{
					Invoke("shootShrink",0.2f);
				}
			}
		}
	}
	
	public void shootShrink()
	{
		// Does nothing after game over or once the boat has lost its combat component.
		if(!BattleBoatsManager.instance.invokeGameOverDone && boatUnit.combatComponent!=null){
			CombatComponent nearestTarget=null;
			
			// Mask containing only the enemy combat-boat layer, so the 10000-radius overlap
			// returns every enemy boat in effect.
			int layerIndex = 1 << LayerMask.NameToLayer(boatUnit.GetComponent<TeamLayerManager>().getCombatBoatEnemyLayer());
			
			Collider[] allEnemiesInRange = Physics.OverlapSphere(transform.position,10000,layerIndex);
			if(allEnemiesInRange.Length>0){
				// Random.Range with int bounds excludes the upper bound, so the index is already
				// in range.
				nearestTarget = allEnemiesInRange[Mathf.Clamp(Random.Range(0, allEnemiesInRange.Length), 0,allEnemiesInRange.Length-1)].GetComponent<CombatComponent>();
			}
			
			if(nearestTarget!=null){
				projectile = projectileShrink;
	
				shoot(nearestTarget.gameObject);	
			}
		}
		
	}
}
