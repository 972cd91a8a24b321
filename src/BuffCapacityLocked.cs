/*
 * Silences the target by locking its capacities. With stunTheKing, a hero is also stunned and the
 * buff lasts one second.
 */
using UnityEngine;

public class BuffCapacityLocked : Buff {

	public bool stunTheKing;

	// Use this for initialization
	void Start () {
		base.Start();
	}
	
	// Update is called once per frame
	void Update () {
		base.Update();
	}
	
	public override void applyBuff(CombatComponent newTarget)
	{
		base.applyBuff(newTarget);
		// A hero gets no Silence feedback unless stunTheKing is set.
		if(stunTheKing || target.type != Ship.ShipType.hero) {
			ActionFeedbackManager.instance.callFeedback(GameLocalization.instance.Get("Silence"), newTarget);
		}
		if(target.type == Ship.ShipType.hero && stunTheKing) {
			// Overrides the configured length; Start still times the buff from its own call.
			buffLenght = 1f;
			SpellManager.instance.stunHero(newTarget.team);
			if(newTarget.team == TeamLayerManager.Hostility.TeamFoe) {
				BattleUI.instance.activePassiveFeedback("iconcancel", buffLenght, true);
			}
		}
		newTarget.lockCapacities();
	}

	public override void removeBuff()
	{
		target.unlockCapacities();
		if(target.type == Ship.ShipType.hero && stunTheKing) {
			SpellManager.instance.exitStunHero(target.team);
		}
		base.removeBuff();
	}
}
