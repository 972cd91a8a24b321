using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Journal of the battle's combat actions: every hit, heal, dodge, shield and death is written here
/// with its time, the boats involved and the amount, to check the combat rules.
/// </summary>
public class TestCombatLogger : MonoBehaviour
{
	public static TestCombatLogger instance;

	[System.Serializable]
	public class CombatAction
	{
		public float time;
		// "type (team)" of the boats; "-" when none is known.
		public string launcher;
		public string target;
		// Projectile object name; "-" for an action with no projectile.
		public string projectile;
		// Damage, heal or health taken; -1 for a dodge.
		public float amount;
		public string text;

		public override string ToString()
		{
			return time.ToString("0.00") + " " + launcher + " -> " + target + " [" + projectile + "] " + text + ": " + amount;
		}
	}

	public List<CombatAction> actions = new List<CombatAction>();
	// Also writes each action to the console.
	public bool logToConsole;

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	public void logAction(CombatComponent launcher, Projectile proj, CombatComponent target, float amount, string text)
	{
		CombatAction action = new CombatAction();
		action.time = Time.time;
		action.launcher = describe(launcher);
		action.target = describe(target);
		action.projectile = proj != null ? proj.name : "-";
		action.amount = amount;
		action.text = text;
		actions.Add(action);

		if (logToConsole)
			Debug.Log(action.ToString());
	}

	private static string describe(CombatComponent boat)
	{
		return boat != null ? boat.type + " (" + boat.team + ")" : "-";
	}
}
