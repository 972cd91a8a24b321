/*
 * When applied, the buff locks the target boat's agent and disables its weapon, and for a hero it
 * tells SpellManager that the team is stunned. removeBuff undoes these steps in the same order
 * before the base removal.
 */
using UnityEngine;

/// <summary>
/// Stun: for the buff's length the boat neither moves nor fires, and a stunned king casts no spell.
/// </summary>
public class BuffStun : Buff
{
	private void Start()
	{
		base.Start();
	}

	private void Update()
	{
		base.Update();
	}

	public override void applyBuff(CombatComponent newTarget)
	{
		base.applyBuff(newTarget);
		if (effectOnApply != null) {
			// The effect is spawned at the target's position but parented to this buff's object,
			// not to the target.
			GameObject effect = Instantiate(effectOnApply, newTarget.transform.position, effectOnApply.transform.rotation) as GameObject;
			effect.transform.SetParent(transform);
		}
		newTarget.boatUnit.agentManager.stuckBoat(true);
		// A boat with no weapon is only locked in place.
		if (newTarget.boatUnit.getWeapon() != null)
			newTarget.boatUnit.getWeapon().enabled = false;
		if (newTarget.type == Ship.ShipType.hero && SpellManager.instance != null)
			SpellManager.instance.stunHero(newTarget.team);
	}

	public override void removeBuff()
	{
		target.boatUnit.agentManager.unlockBoat();
		if (target.boatUnit.getWeapon() != null)
			target.boatUnit.getWeapon().enabled = true;
		if (target.type == Ship.ShipType.hero && SpellManager.instance != null)
			SpellManager.instance.exitStunHero(target.team);
		base.removeBuff();
	}
}
