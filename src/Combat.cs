using System;
using PlayerIOClient;

/// <summary>
/// One fight from the Combats table.
/// </summary>
public class Combat
{
	public DateTime combatDate;

	/// <summary>
	/// True when the combat was loaded as one of the player's own attacks (the admin tool loads a
	/// player's combats by attacker), false for one where the player was attacked.
	/// </summary>
	public bool isMyAttack;

	/// <summary>
	/// "date" is the combat's date (the byAttackerDate index sorts on it).
	/// </summary>
	public Combat(DatabaseObject dbo, bool isMyAttack)
	{
		this.combatDate = dbo.GetDateTime("date");
		this.isMyAttack = isMyAttack;
	}
}
