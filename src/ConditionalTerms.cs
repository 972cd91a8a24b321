using System;

/// <summary>
/// A condition of the enemy king's spell AI (IASpellOpponent.validCondition): what is tested,
/// against which values (a percent, seconds), and whether it must hold (superiorOrTrue) or not.
/// </summary>
[Serializable]
public class ConditionalTerms
{
	public enum Condition
	{
		Always_True, Between_X_and_Y_sec, Get_DeathMeteor, Use_DeathMeteor, Rate_Enemy_Targeted, King_Life,
		King_Energy, One_Ally_Life, All_Ally_Life_Upper_X, Last_Ally_Life, Close_Ally, Dead_Ally, Close_Enemy,
		Solo_King, Has_Ally_Stun, Has_Ranged_Boats, Enemy_Targeted, Ratio_Spell_Available
	}

	public Condition condition;
	public bool superiorOrTrue = true;
	public float valueCondition;
	public float secondaryValueCondition;
}
