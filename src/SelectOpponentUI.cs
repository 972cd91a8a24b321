using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The screen before a PvP battle (the level "SelectOpponent"). It gets the rival that GameManager's
/// move asked for (a duel, a revenge, a random battle of the campaign map, or else the one the
/// server picks), makes him CombatCreatorManager's opponent, shows his name and fleet, and its
/// launch starts the battle. A bombarded rival ship (a tap on a BombardableComponent) is sunk
/// before the fight: it does not join the battle.
/// </summary>
public class SelectOpponentUI : MonoBehaviour
{
	public Text opponentName;
	// The rival's boats are shown in a row from here, shipSpacing apart.
	public Transform fleetRoot;
	public float shipSpacing = 40f;
	// A bombarded ship's explosion, and the seconds before the ship sinks.
	public GameObject explosion;
	public float bombardDelay = 1f;

	public List<ShipData> bombardedShips = new List<ShipData>();

	// The rival, once loaded: the launch waits for him.
	private Opponent opponent;

	void Start()
	{
		Events.instance.SingleOpponentLoadedEvent += onOpponentLoaded;
		GameManager game = GameManager.instance;
		if (!string.IsNullOrEmpty(game.opponentIdAsked)) {
			ServerManager.instance.loadOpponent(game.opponentIdAsked, game.revengeCombatId, null);
		} else {
			ServerManager.instance.sendFindOpponent(game.randomDifficulty);
		}
	}

	void OnDestroy()
	{
		if (Events.instance != null) {
			Events.instance.SingleOpponentLoadedEvent -= onOpponentLoaded;
		}
	}

	void onOpponentLoaded(User user, int league, string combatId, RandomCampainLevel randomLevel)
	{
		opponent = new Opponent();
		opponent.setUser(user);
		opponent.boats = ServerManager.instance.opponentBoats;
		opponent.league = league;
		opponent.fromCombatId = combatId;
		opponent.randomLevel = randomLevel;
		opponent.ready = true;

		CombatCreatorManager creator = CombatCreatorManager.instance;
		creator.bot = opponent;
		creator.isABot = opponent.isBot;
		creator.isRandomCampaign = randomLevel != null;
		creator.isARevenge = !string.IsNullOrEmpty(combatId);
		creator.isDuel = !creator.isARevenge && !string.IsNullOrEmpty(GameManager.instance.opponentIdAsked);
		// His boats wear his faction's sails, or his alliance's colour and flag (as the island's
		// visitors: "newPlayersArchipel" is no alliance).
		creator.factionOpponent = user.factionId;
		creator.getAnAlliance = false;
		if (!string.IsNullOrEmpty(user.allianceId) && user.allianceId != "newPlayersArchipel") {
			ServerManager.instance.loadAlliance(user.allianceId, alliance => {
				creator.getAnAlliance = true;
				creator.colorSails = AllianceManager.instance.getAvailableColorByHexCode(alliance.colorHexa);
				creator.pictoIndex = alliance.pictoIndex;
			});
		}
		if (creator.isRandomCampaign) {
			// A random battle's rival goes by his king's name.
			creator.randomHeroName = opponent.boats.ships.Find(s => s.type == Ship.ShipType.hero).name;
		}
		opponentName.text = creator.isRandomCampaign ? creator.randomHeroName : user.userDisplayName;
		showFleet();
	}

	/// <summary>
	/// The rival's boats that will fight (CombatCreatorManager.instantiateEnnemyBoats leaves out the
	/// sunk ones but the king, and the parked ones), shown still; each but the king can be bombarded.
	/// </summary>
	void showFleet()
	{
		int index = 0;
		foreach (Ship ship in opponent.boats.ships.FindAll(s => (s.alive || s.type == Ship.ShipType.hero) && s.position < Player.firstParkingPosition)) {
			GameObject model = ship.type == Ship.ShipType.hero ? CombatCreatorManager.instance.standardBadHero : BoatsManager.instance.getGameboatByType(ship.type);
			GameObject boat = Instantiate(model, fleetRoot.position + Vector3.right * shipSpacing * index++, Quaternion.identity) as GameObject;
			boat.GetComponent<ShipData>().ship = ship;
			// Shown only, as the island's visitors (BoatSpawnIsland): it neither sails nor fights, and
			// sinks with no battle to tell.
			BoatUnit unit = boat.GetComponent<BoatUnit>();
			unit.agentManager.agent.enabled = false;
			unit.agentManager.enabled = false;
			unit.agentManager.GetComponent<SinkableComponent>().boatUnit = null;
			unit.combatComponent.gameObject.SetActive(false);
			unit.weaponSlot.gameObject.SetActive(false);
			// A bombarded king would still fight (instantiateEnnemyBoats keeps a sunk king).
			if (ship.type != Ship.ShipType.hero) {
				BombardableComponent bombard = boat.AddComponent<BombardableComponent>();
				bombard.defaultExplosionObject = explosion;
				bombard.delay = bombardDelay;
				bombard.selectOpponentUI = this;
				bombard.enableBombard();
			}
		}
	}

	public void bombardShip(ShipData ship)
	{
		ship.ship.alive = false;
		bombardedShips.Add(ship);
	}

	/// <summary>
	/// Fights the rival shown; nothing before he is loaded.
	/// </summary>
	public void launch()
	{
		if (opponent == null) {
			return;
		}
		GameManager.instance.showLoading = true;
		GameManager.instance.goToBattle(0);
	}
}
