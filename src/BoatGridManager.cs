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

	void Awake() {
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start() {
		if (ServerManager.instance.boatsReady) {
			fillHarbour();
		} else {
			Events.instance.BoatsReadyEvent += fillHarbour;
		}
	}

	void OnDestroy() {
		if (Events.instance != null) {
			Events.instance.BoatsReadyEvent -= fillHarbour;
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
	/// The boats afloat in the harbour; the hero (king) only when includeHero.
	/// </summary>
	public List<ShipData> getAllBoatsInHarbour(bool includeHero) {
		harbourBoats.RemoveAll(b => b == null);
		return harbourBoats.FindAll(b => b.ship.alive && (includeHero || b.ship.type != Ship.ShipType.hero));
	}
}
