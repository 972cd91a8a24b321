using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The harbour: one boat (a ShipData under this object) for each of the player's boats afloat
/// (its grid position is the ship's position), with the icons of the grid's special spots.
/// It fills itself once the player's boats are loaded and keeps across scenes, as the battle
/// starts from it.
/// </summary>
public class BoatGridManager : MonoBehaviour
{
	public static BoatGridManager instance;

	// Icon of each special spot: entry i for GridPower.GridPowerId i.
	public Texture2D[] specialTextures = new Texture2D[0];
	public List<ShipData> harbourBoats = new List<ShipData>();
	// The boats the player placed on the battle grid for the next fight, each on its cell (the friend's
	// lent boat in its own slot); the battle spawns its fleet from them.
	public List<MoveableGridElement> currentElements = new List<MoveableGridElement>();

	void Awake() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start() {
		if (instance != this) {
			return;
		}
		Events.instance.RefreshBoatGridEvent += onRefreshBoatGrid;
		if (ServerManager.instance.boatsReady) {
			fillHarbour();
		} else {
			Events.instance.BoatsReadyEvent += fillHarbour;
		}
	}

	void OnDestroy() {
		if (instance == this && Events.instance != null) {
			Events.instance.BoatsReadyEvent -= fillHarbour;
			Events.instance.RefreshBoatGridEvent -= onRefreshBoatGrid;
		}
	}

	void fillHarbour() {
		Events.instance.BoatsReadyEvent -= fillHarbour;
		foreach (Ship ship in Player.instance.ships) {
			if (ship.alive) {
				addBoatToHarbour(ship, ship.position, false);
			}
		}
		Events.instance.FireBoatGridRefreshedEvent();
	}

	public Texture2D getTextureSpecial(GridPower.GridPowerId id) {
		int index = (int)id;
		return index < specialTextures.Length ? specialTextures[index] : null;
	}

	/// <summary>
	/// Puts a boat afloat in the harbour at this grid position (a rescued boat comes back this way).
	/// Each ship has one harbour boat. notify tells the grid's listeners.
	/// </summary>
	public void addBoatToHarbour(Ship ship, int position, bool notify) {
		ship.alive = true;
		ship.position = position;
		ShipData boat = harbourBoats.Find(b => b != null && b.ship.id == ship.id);
		if (boat == null) {
			GameObject go = new GameObject(ship.id);
			go.transform.SetParent(transform, false);
			boat = go.AddComponent<ShipData>();
			GameObject prefab = BoatsManager.instance != null ? BoatsManager.instance.getGameboatByType(ship.type) : null;
			if (prefab != null) {
				boat.cloneShipDataUI(prefab.GetComponent<ShipData>());
			}
			harbourBoats.Add(boat);
		}
		boat.ship = ship;
		if (notify) {
			Events.instance.FireAddBoatToHarbourEvent(ship.id);
			Events.instance.FireBoatGridRefreshedEvent();
		}
	}

	/// <summary>
	/// The harbour follows the player's boats: a boat no longer afloat (sunk, given up) leaves it, a
	/// boat afloat that has no harbour boat gets one. fireRefreshed tells the grid's listeners.
	/// </summary>
	public void onRefreshBoatGrid(bool fireRefreshed) {
		foreach (ShipData boat in harbourBoats.ToArray()) {
			if (boat == null || !boat.ship.alive || !Player.instance.ships.Contains(boat.ship)) {
				harbourBoats.Remove(boat);
				if (boat != null) {
					Destroy(boat.gameObject);
				}
			}
		}
		foreach (Ship ship in Player.instance.ships) {
			if (ship.alive && !harbourBoats.Exists(b => b.ship.id == ship.id)) {
				addBoatToHarbour(ship, ship.position, false);
			}
		}
		if (fireRefreshed) {
			Events.instance.FireBoatGridRefreshedEvent();
		}
	}

	/// <summary>
	/// The boats afloat in the harbour; the hero (king) only when includeHero.
	/// </summary>
	public List<ShipData> getAllBoatsInHarbour(bool includeHero) {
		harbourBoats.RemoveAll(b => b == null);
		return harbourBoats.FindAll(b => b.ship.alive && (includeHero || b.ship.type != Ship.ShipType.hero));
	}
}
