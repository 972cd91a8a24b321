using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Admin panel that edits one player's account. Each change goes to the server through an
/// AdministrationManager.send... call; the server's answer comes back here and updates the panel.
/// </summary>
public class AdminUserManagementUI : MonoBehaviour
{
	/// <summary>Shown while a change waits for the server's answer.</summary>
	public GameObject savingIndicator;
	public bool savePending;

	/// <summary>Last answer from the server, in words.</summary>
	public Text messageLabel;

	public InputField gold;
	public InputField mana;
	public InputField diamonds;
	public InputField level;
	public InputField xp;
	public InputField allianceId;
	public Text powerForce;

	// The player's island and fleet as the server last reported them.
	public List<string> peasants = new List<string>();
	public Dictionary<string, int> peasantCans = new Dictionary<string, int>();
	public List<int> swimmers = new List<int>();
	public Dictionary<string, int> researchLevels = new Dictionary<string, int>();
	public Dictionary<string, int> shipLevels = new Dictionary<string, int>();
	public Dictionary<string, string> shipTypes = new Dictionary<string, string>();
	public Dictionary<string, int> shipPositions = new Dictionary<string, int>();

	public void SavePending(bool pending)
	{
		savePending = pending;
		savingIndicator.SetActive(pending);
	}

	// Every answer below means the server has applied the change, so the save is over.

	public void ResseourcesChanged(double gold, double mana, double diamonds)
	{
		this.gold.text = gold.ToString();
		this.mana.text = mana.ToString();
		this.diamonds.text = diamonds.ToString();
		showAnswer("Resources changed");
	}

	/// <summary>The level the server worked out from the player's new xp.</summary>
	public void LevelAndXpCalculated(int level, int xp)
	{
		this.level.text = level.ToString();
		this.xp.text = xp.ToString();
		showAnswer("Level and xp calculated : level " + level + ", xp " + xp);
	}

	public void PeasantCreated(string peasantId)
	{
		peasants.Add(peasantId);
		showAnswer("Peasant created : " + peasantId);
	}

	public void PeasantDeleted(string peasantId)
	{
		peasants.Remove(peasantId);
		peasantCans.Remove(peasantId);
		showAnswer("Peasant deleted : " + peasantId);
	}

	public void SetCanCount(string peasantId, int count)
	{
		peasantCans[peasantId] = count;
		showAnswer("Peasant " + peasantId + " has " + count + " cans");
	}

	public void SwimmerCreated(int swimmerId)
	{
		swimmers.Add(swimmerId);
		showAnswer("Swimmer created : " + swimmerId);
	}

	public void SwimmerDeleted(int swimmerId)
	{
		swimmers.Remove(swimmerId);
		showAnswer("Swimmer deleted : " + swimmerId);
	}

	public void SetResearchLevel(string researchId, int level)
	{
		researchLevels[researchId] = level;
		showAnswer("Research " + researchId + " level set to " + level);
	}

	public void SetShipLevel(string shipId, int level)
	{
		shipLevels[shipId] = level;
		showAnswer("Ship " + shipId + " level set to " + level);
	}

	public void ShipCreated(string shipId, string shipType, int position)
	{
		shipTypes[shipId] = shipType;
		shipPositions[shipId] = position;
		showAnswer("Ship created : " + shipId + " (" + shipType + ") at position " + position);
	}

	public void ShipDeleted(string shipId)
	{
		shipTypes.Remove(shipId);
		shipPositions.Remove(shipId);
		shipLevels.Remove(shipId);
		showAnswer("Ship deleted : " + shipId);
	}

	public void AllianceChanged(string allianceId)
	{
		this.allianceId.text = allianceId;
		showAnswer("Alliance changed : " + allianceId);
	}

	/// <summary>The server refused the alliance change; the message says why.</summary>
	public void AllianceChangeError(string error)
	{
		showAnswer("Alliance change error : " + error);
	}

	public void PowerForceChanged(float value)
	{
		powerForce.text = value.ToString();
		showAnswer("Power force changed : " + value);
	}

	void showAnswer(string message)
	{
		messageLabel.text = message;
		SavePending(false);
	}
}
