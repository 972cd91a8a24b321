using System;
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// One fight from the Combats table.
/// </summary>
public class Combat
{
	// The combat's key in the Combats table.
	public string combatId;
	public DateTime combatDate;

	/// <summary>
	/// True when the combat was loaded as one of the player's own attacks (the admin tool loads a
	/// player's combats by attacker), false for one where the player was attacked.
	/// </summary>
	public bool isMyAttack;
	public string attacker;
	public string attackerName;
	public string defender;
	public string defenderName;
	// Hero templates of the two sides.
	public string attackerTemplate;
	public string defenderTemplate;
	public List<Ship> attackerShips;
	public List<Ship> defenderShips;
	public float goldSteal;
	public float manaSteal;
	// null while the fight was not played out.
	public CombatOutcome outcome;
	// The defender took his revenge already; the fight was a duel between friends (no loot).
	public bool revengeDone;
	public bool wasDuel;
	// The id of the fight's recorded video, 0 when none was recorded.
	public int video;

	// Won by the player the combat was loaded for: the attacker's win, or the defender's.
	public bool victory {
		get { return outcome != null && outcome.win == isMyAttack; }
	}

	// Level of the attacking hero (the king's level); 0 without a hero.
	public int heroAttackerLevel {
		get {
			Ship hero = attackerShips.Find(s => s.type == Ship.ShipType.hero);
			return hero != null ? hero.level : 0;
		}
	}

	// What the attacker took: the gold and mana stolen.
	public List<Resource> updateResources {
		get {
			return new List<Resource> {
				new Resource("gold", goldSteal) { delta = (int)goldSteal },
				new Resource("mana", manaSteal) { delta = (int)manaSteal }
			};
		}
	}

	/// <summary>
	/// "date" is the combat's date (the byAttackerDate index sorts on it).
	/// </summary>
	public Combat(DatabaseObject dbo, bool isMyAttack)
	{
		this.combatId = dbo.Key;
		this.combatDate = dbo.GetDateTime("date");
		this.isMyAttack = isMyAttack;
		this.attacker = dbo.GetString("attacker", string.Empty);
		this.attackerName = dbo.GetString("attackerName", string.Empty);
		this.defender = dbo.GetString("defender", string.Empty);
		this.defenderName = dbo.GetString("defenderName", string.Empty);
		this.attackerTemplate = dbo.GetString("attackerTemplate", string.Empty);
		this.defenderTemplate = dbo.GetString("defenderTemplate", string.Empty);
		this.attackerShips = CampainResults.Ships(dbo.GetArray("attackerShips"));
		this.defenderShips = CampainResults.Ships(dbo.GetArray("defenderShips"));
		this.goldSteal = dbo.GetFloat("goldSteal", 0f);
		this.manaSteal = dbo.GetFloat("manaSteal", 0f);
		DatabaseObject result = dbo.GetObject("outcome");
		this.outcome = result != null ? new CombatOutcome(result) : null;
		this.revengeDone = dbo.GetBool("revengeDone", false);
		this.wasDuel = dbo.GetBool("wasDuel", false);
		this.video = dbo.GetInt("video", 0);
	}
}
