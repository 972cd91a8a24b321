/*
 * Replaces the target boat with a decoy (leurre): apply spawns a decoy copying the boat's model,
 * team, health, ship data, lifebar and velocity, sends the real boat to its start point, forces
 * opposing boats to attack the clone and flashes the main light. Update puts effectOnOtherBoat on
 * opponents whose weapon has a clone targeted, about once per second while the decoy exists.
 * removeBuff releases the opponents, sinks the decoy and finishes removal one frame later, after
 * both teams' enemy lists are refreshed.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Create invoc here
/// </summary>
public class BuffInvisibility : Buff {
	
	public GameObject leurre;
	/// <summary>
	/// Vertical offset above each boat for the spawned effects.
	/// </summary>
	public float heightInstanciate =5f;

	/// <summary>
	/// Live decoy instance; Update only scans opponents while this is set.
	/// </summary>
	private GameObject instanciateLeurre;

	/// <summary>
	/// damageLeurre, percentDamageLeurre and rangeBombLeurre are copied to the decoy's
	/// SinkableComponentLeurre; its bomb is armed only from level 3.
	/// </summary>
	public float damageLeurre;
	public float percentDamageLeurre;
	public float rangeBombLeurre;

	public GameObject effectOnOtherBoat;
	public GameObject effectOnInvoclvl1;
	public GameObject effectOnInvoclvl2;
	public GameObject effectAppear;

	public Color colorLight;
	

	/// <summary>
	/// Time of the last opponent scan; apply backdates it by one second so the first scan runs as
	/// soon as time advances: applied at t=10 it is set to 9, scans after 10, then after 11.
	/// </summary>
	private float timeStart;

	private void Start () {
		base.Start ();
	}
	
	private void Update () {
		base.Update ();

		if(Time.time > timeStart + 1f && instanciateLeurre != null){
			var targets = BattleBoatsManager.instance.findBoats(TeamLayerManager.getOpponentToThisTeam(target.team),true);

			foreach ( ShipData t in targets ) {
				BoatUnit model = t.GetComponent<BoatUnit>();
				if(model != null && model.getWeapon() != null){
					if(model.getWeapon().hasCloneInTarget() && BattleBoatsManager.instance.targetEffect != null){
					
								// Each matching opponent gets an effect that follows its combat
								// component.
								GameObject eff = Instantiate(effectOnOtherBoat, model.combatComponent.transform.position,effectOnOtherBoat.transform.rotation) as GameObject;
								eff.GetComponent<FollowCombatComponent>().followed = model.combatComponent;
							
					}
				}
			}

			timeStart = Time.time;
		}


	}

	public override void applyBuff (CombatComponent newTarget) {
		base.applyBuff (newTarget);

		BoatUnit unitBoat = target.boatUnit;
		GameObject agent = unitBoat.agentManager.gameObject;

		instanciateLeurre = Instantiate(leurre,agent.transform.position, agent.transform.rotation) as GameObject;

		// The real boat's model is cloned and parented under the decoy's model with zero local
		// offset and the original scale.
		GameObject boatModel = Instantiate<GameObject>(unitBoat.model);
		BoatUnit unitLeurre = instanciateLeurre.GetComponent<BoatUnit>();

		boatModel.SetActive(true);
		boatModel.transform.SetParent(unitLeurre.model.transform);
		boatModel.transform.localPosition=Vector3.zero;
		boatModel.transform.localRotation=Quaternion.identity;
		boatModel.transform.localScale= unitBoat.model.transform.localScale;
		
		// Only a friendly decoy gets an enabled selection collider.
		if(unitBoat.GetComponent<TeamLayerManager>().team == TeamLayerManager.Hostility.Friendly){
			unitLeurre.GetComponent<BoatUnit>().selectionCollider.GetComponent<SphereCollider>().enabled = true;
		}

		unitLeurre.GetComponent<TeamLayerManager>().team = unitBoat.GetComponent<TeamLayerManager>().team;
		BoatUnit unitBoatLeurre = unitLeurre.GetComponent<BoatUnit>();

		unitBoatLeurre.combatComponent.maxHealth = unitBoat.combatComponent.maxHealth ;
		unitBoatLeurre.combatComponent.health = unitBoat.combatComponent.health;
		// The decoy starts at the boat's current health, which also becomes its hpAtStart.
		unitBoatLeurre.combatComponent.hpAtStart = unitBoat.combatComponent.health;
		unitBoatLeurre.GetComponent<ShipData>().ship = target.boatUnit.GetComponent<ShipData>().ship;

		unitBoatLeurre.getLifebar().shipData = unitBoatLeurre.GetComponent<ShipData>();
		unitBoatLeurre.combatComponent.gameObject.layer = LayerMask.NameToLayer(unitLeurre.GetComponent<TeamLayerManager>().getCombatBoatLayer());
		unitBoatLeurre.getLifebar().displayMark(unitBoat.GetComponent<ShipData>().currentPower);
		unitBoatLeurre.getLifebar().changeLifebarColor(unitBoat.GetComponent<TeamLayerManager>().team);
		unitBoatLeurre.getLifebar().kingBoatName.enabled = false;
		unitBoatLeurre.combatComponent.isLeurre = true;
		unitBoatLeurre.combatComponent.modifyHealth(0,true);


		unitBoatLeurre.agentManager.GetComponent<SinkableComponentLeurre>().damage = damageLeurre;
		unitBoatLeurre.agentManager.GetComponent<SinkableComponentLeurre>().percent =percentDamageLeurre;
		unitBoatLeurre.agentManager.GetComponent<SinkableComponentLeurre>().range =rangeBombLeurre;

		// Copies the real boat's velocity to the Rigidbody on the decoy's first child, so the
		// decoy keeps moving the same way.
		unitLeurre.transform.GetChild(0).GetComponent<Rigidbody>().velocity = unitBoat.agentManager.GetComponent<Rigidbody>().velocity;

		if(level > 2){
			unitBoatLeurre.agentManager.GetComponent<SinkableComponentLeurre>().bombActive = true;
		}

		

		timeStart = Time.time-1f;

		Instantiate(effectOnInvoclvl1, unitBoatLeurre.combatComponent.transform.position + Vector3.up*heightInstanciate,effectOnInvoclvl1.transform.rotation);
		if(level > 1){
			Instantiate(effectOnInvoclvl2, unitBoatLeurre.combatComponent.transform.position + Vector3.up*heightInstanciate,effectOnInvoclvl2.transform.rotation);
		}

		// The real boat is moved away and halted after the decoy has taken its place.
		unitBoat.agentManager.teleportAtStartPoint();
		unitBoat.agentManager.stopDestination();

		Instantiate(effectAppear, unitBoat.combatComponent.transform.position + Vector3.up*heightInstanciate,effectAppear.transform.rotation);

		var targetsToRemove = BattleBoatsManager.instance.findBoats(TeamLayerManager.getOpponentToThisTeam(target.team),true);
		
		foreach ( ShipData t in targetsToRemove ) {
			if(t.GetComponent<BoatUnit>().agentManager != null){
				t.GetComponent<BoatUnit>().agentManager.isForcedToAttackClone = true;
			}
		}

		MainLightManager.instance.clignChangeColor (colorLight);

		StartCoroutine(delayRefreshList());
	}

	/// <summary>
	/// Waits one frame, then refreshes both teams' enemy lists; with andRemove it then calls
	/// base.removeBuff, so base removal comes after the refresh.
	/// </summary>
	private IEnumerator delayRefreshList(bool andRemove = false){
		yield return 0 ;

		BattleBoatsManager.instance.refreshEnemiesList(TeamLayerManager.Hostility.Friendly);
		BattleBoatsManager.instance.refreshEnemiesList(TeamLayerManager.Hostility.Enemy);

		if(andRemove)
		{
			base.removeBuff();
		}
	}

	public override void removeBuff(){
		BoatUnit unitBoat = target.boatUnit;

		var targetsToRemove = BattleBoatsManager.instance.findBoats(TeamLayerManager.getOpponentToThisTeam(target.team),true);
		
		foreach ( ShipData t in targetsToRemove ) {
			if(t.GetComponent<BoatUnit>().agentManager != null){
				t.GetComponent<BoatUnit>().agentManager.isForcedToAttackClone = false;
			}
		}

		// The decoy is sunk only if it still exists; base removal is deferred to the coroutine.
		if(instanciateLeurre != null)instanciateLeurre.GetComponent<BoatUnit>().agentManager.GetComponent<SinkableComponentLeurre>().sink();

		StartCoroutine(delayRefreshList(true));
	}

}
