using System;
using System.Collections.Generic;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// The game client's link to the backend. It signs in (the quick-connect account saved on the
/// device, or the device's own user), joins the player's room, reads the player's documents from
/// BigDB into Player, sends the room messages of the game's requests and handles the server's
/// replies, which update Player and fire the matching Events.
///
/// BigDB documents read: Users/{userId} (User), References/IslandProperties (Player's rules),
/// the "Researches" reference rows, Islands/{userId}, Boats/{userId} (UserBoats) and
/// ActiveMissions/{userId} ("missions": entries read by Mission).
///
/// Messages sent: launchResearch(researchId, buildingId), completeResearch(researchId),
/// cancelResearch(researchId), boostResearch(researchId, toProd, diamondCost),
/// instantBuyResearch(researchId, buildingId, diamonds), renovateMarket(diamonds),
/// unaffectPeasant(peasantId), wakeUpAllPeasantsInBuilding(buildingId), emptyAllPeasant(buildingId),
/// rescueShip(shipId, diamonds), gatherResource(resourceId, amount), getGeneralChat(language),
/// changeUserSponsor(name), connectedQuickConnectAccount(name), changeUserDisplayName(name).
///
/// Messages handled: see OnMessage.
/// </summary>
public class ServerManager : MonoBehaviour
{
	public static ServerManager instance;

	public string gameId = "YOUR_GAME_ID";
	public string roomType = "KoaluWarz";

	public Client pioclient;
	public Connection pioconnection;
	public bool connected;

	// The player's documents are in Player: the island with its properties, and the boats.
	public bool islandReady;
	public bool islandPropertiesReady;
	public bool boatsReady;

	// Signed in with a quick-connect account rather than as the device's own user.
	public bool isUsingAccount;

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
		// The island's requests go to the server; its answers fire the Granted events.
		Events.instance.LaunchResearchRequestEvent += onLaunchResearchRequest;
		Events.instance.CompleteResearchRequestEvent += onCompleteResearchRequest;
		Events.instance.CancelResearchRequestEvent += onCancelResearchRequest;
		Events.instance.BoostProdRequestEvent += onBoostProdRequest;
		Events.instance.UnaffectationRequestEvent += onUnaffectationRequest;
	}

	void OnDestroy()
	{
		if (instance != this || Events.instance == null) {
			return;
		}
		Events.instance.LaunchResearchRequestEvent -= onLaunchResearchRequest;
		Events.instance.CompleteResearchRequestEvent -= onCompleteResearchRequest;
		Events.instance.CancelResearchRequestEvent -= onCancelResearchRequest;
		Events.instance.BoostProdRequestEvent -= onBoostProdRequest;
		Events.instance.UnaffectationRequestEvent -= onUnaffectationRequest;
	}

	#region connection
	/// <summary>
	/// Signs in with the saved quick-connect account, or else as the device's own user (registered
	/// on the first run), then joins the player's room, which loads the player's documents.
	/// </summary>
	public void connect()
	{
		PlayerProperties properties = Player.instance.properties;
		isUsingAccount = !string.IsNullOrEmpty(properties.quickConnectAccount);
		if (isUsingAccount) {
			signIn(properties.quickConnectAccount, properties.quickConnectPassword);
			return;
		}

		string deviceUser = PlayerPrefs.GetString("deviceUser", string.Empty);
		if (!string.IsNullOrEmpty(deviceUser)) {
			signIn(deviceUser, PlayerPrefs.GetString("devicePassword"));
			return;
		}
		deviceUser = "device" + Guid.NewGuid().ToString("N");
		string devicePassword = Guid.NewGuid().ToString("N");
		PlayerIO.QuickConnect.SimpleRegister(gameId, deviceUser, devicePassword, null, client => {
			PlayerPrefs.SetString("deviceUser", deviceUser);
			PlayerPrefs.SetString("devicePassword", devicePassword);
			PlayerPrefs.Save();
			joinRoom(client);
		}, error => {
			Debug.LogError("Could not create the device's user: " + error.Message);
		});
	}

	void signIn(string user, string password)
	{
		PlayerIO.QuickConnect.SimpleConnect(gameId, user, password, null, client => {
			joinRoom(client);
		}, error => {
			Debug.LogError("Could not sign in: " + error.Message);
		});
	}

	/// <summary>
	/// Leaves the room and signs in again from the saved settings; the player's documents are
	/// loaded anew.
	/// </summary>
	public void reconnect()
	{
		disconnect();
		connect();
	}

	public void disconnect()
	{
		if (pioconnection != null) {
			pioconnection.OnMessage -= OnMessage;
			pioconnection.OnDisconnect -= OnDisconnect;
			pioconnection.Disconnect();
			pioconnection = null;
		}
		connected = false;
		islandReady = false;
		islandPropertiesReady = false;
		boatsReady = false;
	}

	/// <summary>
	/// Joins the room named after the player's user id. The client is kept for BigDB at once.
	/// </summary>
	void joinRoom(Client client)
	{
		pioclient = client;
		string userId = client.ConnectUserId;
		Debug.Log("Signed in to Player.IO as " + userId);
		client.Multiplayer.CreateJoinRoom(userId, roomType, false, null, null, connection => {
			Debug.Log("Joined room " + connection.RoomId);
			pioconnection = connection;
			connected = true;
			pioconnection.OnMessage += OnMessage;
			pioconnection.OnDisconnect += OnDisconnect;
			Events.instance.FireJoinedRoomEvent();
			loadPlayerData(userId);
		}, error => {
			Debug.LogError("Error Joining Room: " + error.ToString());
		});
	}

	void OnDisconnect(object sender, string message)
	{
		Debug.LogWarning("Disconnected: " + message);
		connected = false;
	}

	/// <summary>
	/// Signs in with a simple account. With joinRoom, the game switches to that account: the room
	/// is left and the account's room joined, which loads its documents. success gets the user id.
	/// </summary>
	public void simpleConnectUser(string userName, string password, bool joinRoom, Callback<string> success, Callback<PlayerIOError> error)
	{
		PlayerIO.QuickConnect.SimpleConnect(gameId, userName, password, null, client => {
			if (joinRoom) {
				disconnect();
				isUsingAccount = true;
				this.joinRoom(client);
			}
			success(client.ConnectUserId);
		}, pioError => {
			error(pioError);
		});
	}

	/// <summary>
	/// Creates a simple account for the player playing now: the server links it to this player,
	/// and this device keeps its credentials as the account's main device.
	/// </summary>
	public void registerUser(string userName, string password, string email, Callback<string> success, Callback<PlayerIORegistrationError> error)
	{
		PlayerIO.QuickConnect.SimpleRegister(gameId, userName, password, email, client => {
			sendConnectedQuickConnectAccount(userName);
			Player.instance.properties.saveQuickCOnnect(userName, password, true);
			success(userName);
		}, registrationError => {
			error(registrationError);
		});
	}
	#endregion

	#region loading
	/// <summary>
	/// Reads the player's documents in turn: user, island properties, research references, island,
	/// boats, active missions. Each ready flag is set, and its event fired, once Player holds the
	/// data (the island properties wait for the island, as their readers also need researches).
	/// </summary>
	void loadPlayerData(string userId)
	{
		loadUser(userId, user => {
			Player.instance.userData = user;
			pioclient.BigDB.Load("References", "IslandProperties", properties => {
				if (properties == null) {
					Debug.LogError("error loading island References");
					return;
				}
				pioclient.BigDB.LoadRange("Researches", "id", null, "aaaaaaaa", "zzzzzzz", 1000, researchReferences => {
					pioclient.BigDB.Load("Islands", userId, island => {
						if (island == null) {
							Debug.LogError("error loading player island");
							return;
						}
						Player.instance.setIsland(island, researchReferences);
						Player.instance.setIslandProperties(properties);
						Debug.Log("Island loaded: " + Player.instance.researches.Count + " researches, " + Player.instance.peasants.Count + " workers");
						islandPropertiesReady = true;
						Events.instance.FireIslandPropertiesReadyEvent();
						islandReady = true;
						Events.instance.FireIslandReadyEvent();
						loadBoats(userId);
					}, logError);
				}, logError);
			}, logError);
		});
	}

	void loadBoats(string userId)
	{
		pioclient.BigDB.Load("Boats", userId, boats => {
			if (boats == null) {
				Debug.LogError("error loading player boats");
				return;
			}
			Player.instance.ships = new UserBoats(boats).ships;
			Debug.Log("Boats loaded: " + Player.instance.ships.Count);
			boatsReady = true;
			Events.instance.FireBoatsReadyEvent();
			loadActiveMission(userId);
		}, logError);
	}

	/// <summary>
	/// Fills Player.activeMission from ActiveMissions/{userId}, then fires ActiveMissionReceived.
	/// </summary>
	public void loadActiveMission(string userId)
	{
		pioclient.BigDB.Load("ActiveMissions", userId, dbo => {
			List<Mission> missions = new List<Mission>();
			DatabaseArray array = dbo != null ? dbo.GetArray("missions") : null;
			if (array != null) {
				for (int i = 0; i < array.Count; i++) {
					missions.Add(new Mission(array.GetObject(i)));
				}
			}
			Player.instance.activeMission = missions;
			Events.instance.FireActiveMissionReceivedEvent();
		}, logError);
	}

	/// <summary>
	/// response is not called when there is no such user.
	/// </summary>
	public void loadUser(string userId, Callback<User> response)
	{
		pioclient.BigDB.Load("Users", userId, dbo => {
			if (dbo != null) {
				response(new User(dbo));
			} else {
				Debug.LogWarning("User does not exist : " + userId);
			}
		}, logError);
	}

	/// <summary>
	/// name as stored in the users' display name index (callers give it lower-cased). response is
	/// not called when no user has it.
	/// </summary>
	public void loadUserByName(string name, Callback<User> response)
	{
		pioclient.BigDB.LoadSingle("Users", "userDisplayNames", new object[] { name }, dbo => {
			if (dbo != null) {
				response(new User(dbo));
			} else {
				Debug.LogWarning("User does not exist : " + name);
			}
		}, logError);
	}

	/// <summary>
	/// Calls nameFree when no user has this display name, nameTaken when one has.
	/// </summary>
	public void checkIfUserDisplayNameExists(string name, Callback nameFree, Callback nameTaken)
	{
		pioclient.BigDB.LoadSingle("Users", "userDisplayNames", new object[] { name }, dbo => {
			if (dbo == null) {
				nameFree();
			} else {
				nameTaken();
			}
		}, logError);
	}

	void logError(PlayerIOError error)
	{
		Debug.LogWarning(error.Message);
	}
	#endregion

	#region requests
	void send(string type, params object[] args)
	{
		if (pioconnection == null) {
			Debug.LogWarning("Not connected: " + type + " not sent");
			return;
		}
		pioconnection.Send(type, args);
	}

	void onLaunchResearchRequest(Affectable affectable, Research research)
	{
		send("launchResearch", research.id, affectable.buildingId);
	}

	void onCompleteResearchRequest(Research research)
	{
		send("completeResearch", research.id);
	}

	void onCancelResearchRequest(Affectable affectable)
	{
		send("cancelResearch", affectable.currentResearch.id);
	}

	void onBoostProdRequest(Affectable affectable, float toProd, int diamondCost)
	{
		send("boostResearch", affectable.currentResearch.id, toProd, diamondCost);
	}

	void onUnaffectationRequest(KoaluUnit koalu)
	{
		send("unaffectPeasant", koalu.id);
	}

	/// <summary>
	/// Buys the research's next level (or the boat) at once for diamonds.
	/// </summary>
	public void sendInstantBuyResearch(string researchId, string buildingId, int diamonds)
	{
		send("instantBuyResearch", researchId, buildingId, diamonds);
	}

	/// <summary>
	/// Credits gold or mana the player collected from a mine; until the server confirms it, the
	/// amount is counted in Player's silent amounts.
	/// </summary>
	public void sendGatherResource(string resourceId, float amount)
	{
		send("gatherResource", resourceId, amount);
	}

	/// <summary>
	/// 0 pays the renovation in gold, more pays that many diamonds.
	/// </summary>
	public void sendRenovateMarket(int diamonds)
	{
		send("renovateMarket", diamonds);
	}

	public void sendRescueShip(string shipId, int diamonds)
	{
		send("rescueShip", shipId, diamonds);
	}

	public void sendWakeUpAllPeasantsInBuilding(string buildingId)
	{
		send("wakeUpAllPeasantsInBuilding", buildingId);
	}

	public void emptyAllPeasant(string buildingId)
	{
		send("emptyAllPeasant", buildingId);
	}

	/// <summary>
	/// The general chat is one channel per language.
	/// </summary>
	public void sendGetGeneralChat()
	{
		send("getGeneralChat", Player.instance.properties.language);
	}

	public void sendChangeUserSponsor(string sponsorName)
	{
		send("changeUserSponsor", sponsorName);
	}

	/// <summary>
	/// The name the player chose; the server answers userDisplayNameChanged, or a ServerMessage
	/// when it is taken.
	/// </summary>
	public void sendChangeUserDisplayName(string name)
	{
		send("changeUserDisplayName", name);
	}

	/// <summary>
	/// Any room message, typed by hand: the parameters are separated by commas.
	/// </summary>
	public void sendMethod(string method, string param)
	{
		send(method, string.IsNullOrEmpty(param) ? new object[0] : param.Split(','));
	}

	/// <summary>
	/// Tells the server which simple account this player now uses; empty for none.
	/// </summary>
	public void sendConnectedQuickConnectAccount(string accountName)
	{
		send("connectedQuickConnectAccount", accountName);
	}
	#endregion

	#region replies
	/// <summary>
	/// serverTime(DateTime now); ressourceChanged(gold, mana, diamond);
	/// resourceGathered(resourceId, amount); researchLaunched(researchId);
	/// researchCompleted(researchId, level); researchCanceled(researchId);
	/// researchBoosted(researchId, toProd); shipCreated(shipId, type, position); shipRescued(shipId);
	/// boatNameChanged(shipId, name); peasantUnaffected(peasantId); peasantEnergySet(peasantId,
	/// energy); shieldChanged(DateTime dateShieldDown); consumableChanged(type, value, DateTime
	/// dateEnd); ServerMessage(id, text); ServerError(text); userDisplayNameChanged(name).
	/// </summary>
	void OnMessage(object sender, Message m)
	{
		Player player = Player.instance;
		switch (m.Type) {
		case "serverTime":
			player.setServerTime(m.GetDateTime(0));
			break;
		case "ressourceChanged":
			// The server's stocks; what was collected and not yet confirmed still shows on top.
			player.setResourceQuantity("gold", m.GetFloat(0) + player.goldGatheredAwaitingSilent);
			player.setResourceQuantity("mana", m.GetFloat(1) + player.manaGatheredAwaitingSilent);
			player.setResourceQuantity("diamond", m.GetFloat(2));
			Events.instance.FireRefreshResourceDisplayEvent();
			break;
		case "resourceGathered":
			// The collected amount is now in the server's stock.
			if (m.GetString(0) == "gold") {
				player.goldGatheredAwaitingSilent = Mathf.Max(0f, player.goldGatheredAwaitingSilent - m.GetFloat(1));
			} else {
				player.manaGatheredAwaitingSilent = Mathf.Max(0f, player.manaGatheredAwaitingSilent - m.GetFloat(1));
			}
			break;
		case "researchLaunched": {
				Research research = player.getResearch(m.GetString(0));
				research.started = 1;
				research.progression = 0f;
				Events.instance.FireLaunchResearchGrantedEvent(research);
				break;
			}
		case "researchCompleted": {
				Research research = player.getResearch(m.GetString(0));
				player.setResearchLevel(research, m.GetInt(1));
				if (research.id == "goldMine" || research.id == "manaMine") {
					Events.instance.FireTransformationChangedEvent();
				}
				Events.instance.FireCompleteResearchGrantedEvent(research);
				break;
			}
		case "researchCanceled": {
				Research research = player.getResearch(m.GetString(0));
				research.started = 0;
				research.progression = 0f;
				Events.instance.FireCancelResearchGrantedEvent(research);
				break;
			}
		case "researchBoosted": {
				Research research = player.getResearch(m.GetString(0));
				float toProd = m.GetFloat(1);
				research.progression = Mathf.Max(research.progression, toProd);
				Events.instance.FireBoostProdGrantedEvent(research, toProd);
				break;
			}
		case "shipCreated": {
				DatabaseObject dbo = new DatabaseObject();
				dbo.Set("id", m.GetString(0));
				dbo.Set("type", m.GetString(1));
				dbo.Set("position", m.GetInt(2));
				dbo.Set("level", 1);
				player.ships.Add(new Ship(dbo));
				Events.instance.FireShipCreatedEvent(m.GetString(1));
				break;
			}
		case "shipRescued": {
				Ship ship = player.ships.Find(s => s.id == m.GetString(0));
				ship.alive = true;
				Events.instance.FireBoatRepairedEvent(ship.id);
				break;
			}
		case "boatNameChanged": {
				Ship ship = player.ships.Find(s => s.id == m.GetString(0));
				ship.name = m.GetString(1);
				Events.instance.FireBoatNameChangedEvent(ship.id);
				break;
			}
		case "peasantUnaffected": {
				KoaluUnit koalu = KoaluManager.instance.koalus.Find(k => k.id == m.GetString(0));
				Events.instance.FireUnaffectationGrantedEvent(koalu);
				break;
			}
		case "peasantEnergySet": {
				KoaluUnit koalu = KoaluManager.instance.koalus.Find(k => k.id == m.GetString(0));
				Events.instance.FireSetKoaluEnergyGrantedEvent(koalu, m.GetInt(1));
				break;
			}
		case "shieldChanged":
			player.dateShieldDown = m.GetDateTime(0);
			Events.instance.FireShieldTimeChangedEvent();
			break;
		case "consumableChanged": {
				Consumable consumable = new Consumable((Consumable.ConsumableType)Enum.Parse(typeof(Consumable.ConsumableType), m.GetString(0)), m.GetFloat(1), m.GetDateTime(2));
				player.setConsumable(consumable);
				if (consumable.type == Consumable.ConsumableType.city_gold || consumable.type == Consumable.ConsumableType.city_mana) {
					Events.instance.FireTransformationChangedEvent();
				}
				break;
			}
		case "ServerMessage":
			Events.instance.FireServerMessageReceivedEvent(m.GetInt(0), m.GetString(1));
			break;
		case "userDisplayNameChanged":
			player.userData.userDisplayName = m.GetString(0);
			Events.instance.FireUserDisplayNameChangedEvent(m.GetString(0));
			break;
		case "ServerError":
			Debug.LogError("Server Error : " + m.GetString(0));
			break;
		}
	}
	#endregion
}
