using System;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// A battle against a generated opponent, handed along with that opponent by
/// Events.SingleOpponentLoadedEvent, and kept in the RandomCampainLevels table, which the admin
/// tool extracts and its random battle board reads.
/// </summary>
public class RandomCampainLevel
{
	// Display name of the player who fought it.
	public string attackerName;
	public DateTime combatDate;
	// The attacker's power force when the battle started.
	public float entryPowerForce;
	// 0 easy, 1 medium, 2 hard.
	public int difficulty;
	// null while the battle was not played out.
	public CombatOutcome outcome;

	/// <summary>
	/// A document of the RandomCampainLevels table ("combatDate" is what its byCombatDate index
	/// sorts on); "outcome" as in a Combats document.
	/// </summary>
	public RandomCampainLevel(DatabaseObject dbo)
	{
		attackerName = dbo.GetString("attackerName", string.Empty);
		combatDate = dbo.GetDateTime("combatDate", DateTime.MinValue);
		entryPowerForce = dbo.GetFloat("entryPowerForce", 0f);
		difficulty = dbo.GetInt("difficulty", 0);
		DatabaseObject result = dbo.GetObject("outcome");
		outcome = result != null ? new CombatOutcome(result) : null;
	}
}
