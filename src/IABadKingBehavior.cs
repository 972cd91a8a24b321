using System.Linq;
using UnityEngine;

/// <summary>
/// The enemy king. Its spell profile (IASpellOpponent) sets how it fights: offensive, it goes after
/// the nearest enemy; defensive, it stays back and only takes on the enemies already within its
/// weapon's reach.
/// </summary>
public class IABadKingBehavior : AgentManagerIA
{
	[HideInInspector]
	public IASpellOpponent.ProfileSpell profileIA = IASpellOpponent.ProfileSpell.Offensive;

	new void Start()
	{
		base.Start();
	}

	new void Update()
	{
		base.Update();
	}

	public override CombatComponent getAutoBoatTarget()
	{
		startRefresh();
		if (profileIA != IASpellOpponent.ProfileSpell.Defensive)
			return nearest(enemies);
		float reach = boatUnit != null ? boatUnit.getRange() : 0f;
		return nearest(enemies.Where(e => e != null && Vector3.Distance(e.transform.position, transform.position) <= reach));
	}
}
