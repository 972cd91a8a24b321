using UnityEngine;

/// <summary>
/// The passive spells of both teams that the combat calls on: resurrection, courage and ricochet.
/// </summary>
public class PassiveSpellManager : MonoBehaviour
{
	public static PassiveSpellManager instance;

	// Resurrections each team can still make, by team number (0 is the player's): the rez passive.
	public int[] rezLeft = new int[2];
	// Courage: a brave boat that takes a lethal hit fights on under this buff (BuffCourageInvincible,
	// which sinks the boat when it ends).
	public GameObject courageBuff;
	// Ricochet: put on the attacker whose shot a boat with the ricochet passive dodged.
	public GameObject ricochetBuff;

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	public bool canRez(TeamLayerManager.Hostility team)
	{
		return rezLeft[(int)team] > 0;
	}

	public void launchCouragePassive(CombatComponent boat)
	{
		boat.applyBuff(courageBuff);
	}

	public void launchRicochetPassive(CombatComponent attacker)
	{
		// A dodged shot may have no launcher left (sunk meanwhile, or none).
		if (attacker == null)
			return;
		attacker.applyBuff(ricochetBuff);
	}
}
