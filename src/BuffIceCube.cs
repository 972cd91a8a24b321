/*
 * Freezes the target: shows an ice cube on its boat model, stops its agent's position and rotation
 * updates, disables its weapon and stuns it if it is a hero; removeBuff undoes each step and
 * destroys the cube.
 */
using UnityEngine;

public class BuffIceCube : Buff {
	

	private GameObject instantiateIceCube;

	private void Start () {
		base.Start ();
	
	}
	
	private void Update () {
		base.Update ();
	}

	public override void applyBuff (CombatComponent newTarget) {
		// Runs before the rest because the following lines read target rather than newTarget.
		base.applyBuff (newTarget);

		instantiateIceCube = Instantiate(effectOnApply,transform.position, transform.rotation) as GameObject;
		instantiateIceCube.name = "IceCubeBuff";
		instantiateIceCube.transform.SetParent(target.boatUnit.model.GetComponentInChildren<BoatModel>().transform);
		instantiateIceCube.SetActive(true);
		AgentManager agent = target.boatUnit.agentManager;
		agent.agent.updatePosition = false;
		agent.agent.updateRotation = false;

		if (newTarget.type == Ship.ShipType.hero) {
			SpellManager.instance.stunHero (newTarget.team);
			// Only the friendly hero gets the UI cancel icon, shown for buffLenght.
			if(newTarget.team == TeamLayerManager.Hostility.Friendly) BattleUI.instance.activePassiveFeedback("iconcancel", buffLenght, true);
		}

		target.boatUnit.getWeapon().enabled = false;
	}

	public override void removeBuff(){
		AgentManager agent = target.boatUnit.agentManager;
		agent.agent.updatePosition = true;
		agent.agent.updateRotation = true;

		target.boatUnit.getWeapon().enabled = true;

		if (target.type == Ship.ShipType.hero) {
			SpellManager.instance.exitStunHero (target.team);
		}

		Destroy (instantiateIceCube,0.02f);

		base.removeBuff ();
	}
}
