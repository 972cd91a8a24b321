using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's boats sunk in battle, waiting to be rescued (they keep their place in the fleet):
/// deadBoats, and deadBoatsToCheck, the ones RezBoatPopup steps through, each leaving it once
/// rescued or given up. A boat is rescued for its rezCost in diamonds, or the same worth in gold
/// (goldPerDiamond). The server answers a rescue with shipRescued, which brings the boat back.
/// </summary>
public class RescueManager : MonoBehaviour
{
	public static RescueManager instance;

	public List<Ship> deadBoats = new List<Ship>();
	public List<Ship> deadBoatsToCheck = new List<Ship>();
	// The sunk boats' tappable elements on the island (they add themselves).
	public List<RescueElement> allElements = new List<RescueElement>();

	int counted = -1;

	/// <summary>
	/// Boats of the fleet while the player rescues: the alive ones, and one more when a boat is being
	/// built at the harbour. RezBoatPopup adds each boat it rescues; -1 counts them again.
	/// </summary>
	public int fleetSize {
		get {
			if (counted < 0) {
				counted = Player.instance.ships.FindAll(s => s.alive).Count;
				if (Player.instance.researches.Exists(r => r.type == Research.researchType.boatProduction.ToString() && r.started == 1)) {
					counted++;
				}
			}
			return counted;
		}
		set { counted = value; }
	}

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start()
	{
		if (instance != this) {
			return;
		}
		Events.instance.BoatRepairedEvent += onBoatRepaired;
		if (ServerManager.instance.boatsReady) {
			refreshDeadBoats();
		} else {
			Events.instance.BoatsReadyEvent += refreshDeadBoats;
		}
	}

	void OnDestroy()
	{
		if (instance != this || Events.instance == null) {
			return;
		}
		Events.instance.BoatRepairedEvent -= onBoatRepaired;
		Events.instance.BoatsReadyEvent -= refreshDeadBoats;
	}

	// The hero is never lost: only the other sunk boats wait for a rescue.
	void refreshDeadBoats()
	{
		Events.instance.BoatsReadyEvent -= refreshDeadBoats;
		deadBoats = Player.instance.ships.FindAll(s => !s.alive && s.type != Ship.ShipType.hero);
		deadBoatsToCheck = new List<Ship>(deadBoats);
	}

	void onBoatRepaired(string shipId)
	{
		deadBoats.RemoveAll(s => s.id == shipId);
		deadBoatsToCheck.RemoveAll(s => s.id == shipId);
	}

	public int getTotalRezCost()
	{
		int cost = 0;
		foreach (Ship ship in deadBoats) {
			cost += ship.rezCost;
		}
		return cost;
	}

	public int getTotalRezCostGold()
	{
		int cost = 0;
		foreach (Ship ship in deadBoats) {
			cost += getGoldCostForRez(ship);
		}
		return cost;
	}

	/// <summary>
	/// The boat's diamond price in gold, at the rate gold is bought with diamonds.
	/// </summary>
	public static int getGoldCostForRez(Ship ship)
	{
		return Mathf.CeilToInt(ship.rezCost * Player.instance.goldPerDiamond);
	}

	public void repairAllBoats()
	{
		foreach (Ship ship in deadBoats) {
			ServerManager.instance.sendRescueShip(ship.id, ship.rezCost);
		}
	}

	public void repairAllBoatsGold()
	{
		foreach (Ship ship in deadBoats) {
			ServerManager.instance.sendRescueShipGold(ship.id, getGoldCostForRez(ship));
		}
	}
}
