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
/// affectPeasant(peasantId, buildingId), refillPeasantEnergy(peasantId),
/// rescueShip(shipId, diamonds), gatherResource(resourceId, amount), getGeneralChat(language),
/// changeUserSponsor(name), connectedQuickConnectAccount(name), changeUserDisplayName(name),
/// allianceChat(message), generalChat(language, message), allianceAction(action, data),
/// tribunalRequest(name, message), mailRead(mailKey), addFriendshipFromDisplayName(name),
/// deleteFriendship(friendId), askHelp(friendId), claimBoatGiftReward(giftId),
/// changePlayerFaction(factionId), leavePlayerFaction(), answerAllianceInvite(allianceId, accept).
///
/// Social documents read: Friendships (byPlayerId, byFriendId), Alliances/{allianceId},
/// Buoy/{userId}, BoatGifts (byReciever, byGiver, or by gift id), Factions (byFactionId).
///
/// Economy messages sent: buyShopItem(itemId, quantity), buyMedal(), buyResource(resourceId, amount,
/// diamonds, expectedTotal), buyShield(), buyPeasant(), recruitLifeguard(),
/// startResearchWithDiamond(researchId, buildingId, diamonds), purchaseCompleted(productId,
/// allianceBonus), rescueShipGold(shipId, gold), rescueWithBuoy(shipId), rescueWithVideo(shipId),
/// abandonShip(shipId), changeShipName(shipId, name), changeHeroTemplate(spellIds, spellLevels),
/// claimEventReward(), giveBoatToFriend(shipId, friendId), giveBuoy(friendId), addBuoy(lifeguardId).
/// Economy documents read: DailyRewards/{userId}, PlayerRankings/{userId}, Boats/{userId} of others
/// and their Islands/{userId}; the boats document's heroSpellIds and heroSpellLevels.
///
/// Battle, campaign, missions and leagues: endCombat(win, seconds, healthLeft, lostShipIds,
/// campaignLevel, rivalId, avengedCombatId, duel, allianceRevenge), claimRoulette(rouletteId),
/// askRewardMission(missionId), claimLeagueReward(), refreshPowerForce(),
/// changePlayerAlliance(fromAllianceId, toAllianceId) (an empty "from" with a name creates that
/// alliance). Documents read: Combats/{combatId}, LeagueRewards/{userId},
/// References/LeagueProperties, PlayerRankings (byLeagueKey: leagueKey, totalScore descending),
/// Alliances (byName).
/// PvP rivals: findOpponent(difficulty); documents read: Users, Boats and PlayerRankings of the
/// rival, RandomCampainLevels/{levelId}.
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
		Events.instance.AffectationRequestEvent += onAffectationRequest;
		Events.instance.RefillKoaluEnergyRequestEvent += onRefillKoaluEnergyRequest;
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
		Events.instance.AffectationRequestEvent -= onAffectationRequest;
		Events.instance.RefillKoaluEnergyRequestEvent -= onRefillKoaluEnergyRequest;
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
			// The campaign's levels and doors, which the map and the missions' advice read.
			CombatCreatorManager.instance.init();
			loadSocial(user);
			loadDailyRewards(user.userId);
			loadRankingData(user.userId, ranking => {
				Player.instance.currentLeague = ranking;
				Player.instance.actualRankingCombat = ranking.totalScore;
			});
			loadLeagueReward(user.userId);
			pioclient.BigDB.Load("References", "IslandProperties", properties => {
				if (properties == null) {
					Debug.LogError("error loading island References");
					return;
				}
				pioclient.BigDB.LoadRange("Researches", "id", null, "aaaaaaaa", "zzzzzzz", 1000, researchReferences => {
					// The same rows hold the researches' effects, which the battles read.
					ResearchesEffectManager.instance.researchEffects = new List<DatabaseObject>(researchReferences).ConvertAll(row => new ResearchesEffectManager.ResearchEffect(row));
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
			Player.instance.hero = new Hero(Player.instance.ships.Find(s => s.type == Ship.ShipType.hero),
				boats.GetString("heroSpellIds", string.Empty), boats.GetString("heroSpellLevels", string.Empty));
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
	/// <summary>
	/// The campaign's levels, from the reference document References/CampaignLevels ("levels": one
	/// object per level, as CampainLevel reads it); an empty list when there is none.
	/// </summary>
	public void loadCampainLevels(Action<List<CampainLevel>> response)
	{
		pioclient.BigDB.Load("References", "CampaignLevels", dbo => {
			List<CampainLevel> levels = new List<CampainLevel>();
			DatabaseArray array = dbo != null ? dbo.GetArray("levels") : null;
			for (int i = 0; array != null && i < array.Count; i++) {
				levels.Add(new CampainLevel(array.GetObject(i)));
			}
			response(levels);
		}, logError);
	}

	/// <summary>
	/// The campaign map's doors, from References/CampaignDoors ("doors").
	/// </summary>
	public void loadCampaignDoors(Action<List<CampaignDoors>> response)
	{
		pioclient.BigDB.Load("References", "CampaignDoors", dbo => {
			List<CampaignDoors> doors = new List<CampaignDoors>();
			DatabaseArray array = dbo != null ? dbo.GetArray("doors") : null;
			for (int i = 0; array != null && i < array.Count; i++) {
				doors.Add(new CampaignDoors(array.GetObject(i)));
			}
			response(doors);
		}, logError);
	}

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

	void onAffectationRequest(KoaluUnit koalu, Affectable affectable)
	{
		send("affectPeasant", koalu.id, affectable.buildingId);
	}

	// The server's answer is peasantEnergySet.
	void onRefillKoaluEnergyRequest(KoaluUnit koalu)
	{
		send("refillPeasantEnergy", koalu.id);
	}

	/// <summary>
	/// Puts the level in the campaign's list, References/CampaignLevels ("levels"), in place of
	/// the one of the same number.
	/// </summary>
	public void saveCampainLevel(CampainLevel level)
	{
		pioclient.BigDB.LoadOrCreate("References", "CampaignLevels", dbo => {
			DatabaseArray levels = dbo.GetArray("levels") ?? new DatabaseArray();
			int index = 0;
			while (index < levels.Count && levels.GetObject(index).GetInt("levelNum") != level.levelNum) {
				index++;
			}
			levels.Set(index, level.toDatabaseObject());
			dbo.Set("levels", levels);
			dbo.Save(null, logError);
		}, logError);
	}

	/// <summary>
	/// Takes the levels fromLevel to toLevel out of the campaign's list.
	/// </summary>
	public void removeCampainLevels(int fromLevel, int toLevel)
	{
		pioclient.BigDB.LoadOrCreate("References", "CampaignLevels", dbo => {
			DatabaseArray levels = new DatabaseArray();
			DatabaseArray old = dbo.GetArray("levels") ?? new DatabaseArray();
			for (int i = 0; i < old.Count; i++) {
				int levelNum = old.GetObject(i).GetInt("levelNum");
				if (levelNum < fromLevel || levelNum > toLevel) {
					levels.Add(old.GetObject(i));
				}
			}
			dbo.Set("levels", levels);
			dbo.Save(null, logError);
		}, logError);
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

	#region social
	/// <summary>
	/// The player's friends, alliance and buoys, and the factions one can join, read beside the
	/// island.
	/// </summary>
	void loadSocial(User user)
	{
		loadFriendships(user.userId, null);
		loadAlliance(user.allianceId);
		loadFactionData(1);
		loadNotifications(user.userId);
		pioclient.BigDB.Load("Buoy", user.userId, dbo => {
			Player.instance.buoysManager = dbo != null ? new BuoysManager(dbo) : new BuoysManager();
		}, logError);
	}

	/// <summary>
	/// SocialManager.friendships from the player's rows of the Friendships table (index byPlayerId:
	/// playerId, friendDisplayName), then done; the friends' connections and alliances follow.
	/// </summary>
	public void loadFriendships(string userId, Callback done)
	{
		pioclient.BigDB.LoadRange("Friendships", "byPlayerId", new object[] { userId }, null, null, 1000, rows => {
			List<Friendship> friendships = new List<Friendship>();
			foreach (DatabaseObject row in rows) {
				friendships.Add(new Friendship(row));
			}
			SocialManager.instance.friendships = friendships;
			if (done != null) {
				done();
			}
			refreshFriendshipConnection();
		}, logError);
	}

	/// <summary>
	/// A friendship is mutual when the friend has the player among his friends too (index
	/// Friendships/byFriendId: friendId).
	/// </summary>
	public void refreshMutualityVerification()
	{
		pioclient.BigDB.LoadRange("Friendships", "byFriendId", new object[] { Player.instance.userData.userId }, null, null, 1000, rows => {
			HashSet<string> friendOf = new HashSet<string>();
			foreach (DatabaseObject row in rows) {
				friendOf.Add(row.GetString("playerId"));
			}
			foreach (Friendship friendship in SocialManager.instance.friendships) {
				friendship.mutual = friendOf.Contains(friendship.friendId);
			}
			Events.instance.FireFriendshipRefreshedEvent();
		}, logError);
	}

	/// <summary>
	/// The friends' last connection and disconnection, from their user records, then their
	/// alliance's flag and colour; each part fires its event.
	/// </summary>
	public void refreshFriendshipConnection()
	{
		List<Friendship> friendships = SocialManager.instance.friendships;
		pioclient.BigDB.LoadKeys("Users", friendships.ConvertAll(f => f.friendId).ToArray(), users => {
			Dictionary<string, string> allianceOf = new Dictionary<string, string>();
			foreach (DatabaseObject dbo in users) {
				if (dbo == null) {
					continue;
				}
				User friend = new User(dbo);
				foreach (Friendship friendship in friendships.FindAll(f => f.friendId == friend.userId)) {
					friendship.lastConnection = friend.lastConnection;
					friendship.lastDeconnection = friend.lastDisconnect;
					friendship.allianceId = friend.allianceId;
				}
				if (!string.IsNullOrEmpty(friend.allianceId)) {
					allianceOf[friend.userId] = friend.allianceId;
				}

			}
			Events.instance.FireFriendshipConnectionRefreshedEvent();

			List<string> allianceIds = new List<string>(new HashSet<string>(allianceOf.Values));
			pioclient.BigDB.LoadKeys("Alliances", allianceIds.ToArray(), alliances => {
				foreach (DatabaseObject dbo in alliances) {
					if (dbo == null) {
						continue;
					}
					Alliance alliance = new Alliance(dbo);
					foreach (Friendship friendship in friendships.FindAll(f => allianceOf.ContainsKey(f.friendId) && allianceOf[f.friendId] == alliance.id)) {
						friendship.pictoIndex = alliance.pictoIndex;
						if (!string.IsNullOrEmpty(alliance.colorHexa)) {
							friendship.allianceColor = AllianceManager.instance.getColorFromHexCode(alliance.colorHexa);
						}
					}
				}
				Events.instance.FireFriendshipAllianceRefreshedEvent();
			}, logError);
		}, logError);
	}

	/// <summary>
	/// The player's alliance (Alliances/{allianceId}) with its members' user records, into
	/// AllianceManager; none when allianceId is empty.
	/// </summary>
	public void loadAlliance(string allianceId)
	{
		if (string.IsNullOrEmpty(allianceId)) {
			AllianceManager.instance.setAlliance(null, new List<User>());
			return;
		}
		loadAllianceMissions(allianceId, (missions, todayMissions) => {
			Player.instance.allianceTodayMissions = todayMissions;
			Player.instance.allianceMissions = missions;
		});
		pioclient.BigDB.Load("Alliances", allianceId, dbo => {
			if (dbo == null) {
				Debug.LogWarning("Alliance does not exist : " + allianceId);
				AllianceManager.instance.setAlliance(null, new List<User>());
				return;
			}
			Alliance alliance = new Alliance(dbo);
			pioclient.BigDB.LoadKeys("Users", alliance.players.ToArray(), users => {
				List<User> members = new List<User>();
				foreach (DatabaseObject member in users) {
					if (member != null) {
						members.Add(new User(member));
					}
				}
				AllianceManager.instance.setAlliance(alliance, members);
			}, logError);
		}, logError);
	}

	// Lent ships are rows of the BoatGifts table, keyed by gift id, with the indexes byReciever
	// (recieverUserId, giftDate descending) and byGiver (giverUserId, giftDate descending).
	static List<BoatGift> toGifts(DatabaseObject[] rows)
	{
		List<BoatGift> gifts = new List<BoatGift>();
		foreach (DatabaseObject row in rows) {
			gifts.Add(new BoatGift(row));
		}
		return gifts;
	}

	// Gifts made since then are still lent.
	DateTime giftsLentSince()
	{
		return Player.instance.getServerTime().AddMinutes(-Player.instance.boatGiftDurationInMinutes);
	}

	/// <summary>
	/// Ships lent to userId and still with him: Player.giftsFromMyFriends.
	/// </summary>
	public void loadGiftsFromMyFriends(string userId, Callback<List<BoatGift>> response)
	{
		pioclient.BigDB.LoadRange("BoatGifts", "byReciever", new object[] { userId }, null, giftsLentSince(), 1000, rows => {
			Player.instance.giftsFromMyFriends = toGifts(rows);
			response(Player.instance.giftsFromMyFriends);
		}, logError);
	}

	/// <summary>
	/// Ships userId lent that are still lent and were not fought with yet: Player.myDailyGifts.
	/// </summary>
	public void loadMyDailyGift(string userId, Callback<List<BoatGift>> response)
	{
		pioclient.BigDB.LoadRange("BoatGifts", "byGiver", new object[] { userId }, null, giftsLentSince(), 1000, rows => {
			Player.instance.myDailyGifts = toGifts(rows).FindAll(g => !g.combatDone);
			response(Player.instance.myDailyGifts);
		}, logError);
	}

	/// <summary>
	/// Ships userId lent that were fought with, while their reward is not claimed or they are still
	/// lent: Player.myGiftsDone. forCurrentFriendId keeps those lent to the friend being visited.
	/// </summary>
	public void loadMyGiftsThatAreDone(string userId, Callback<List<BoatGift>> response, bool forCurrentFriendId)
	{
		DateTime since = giftsLentSince();
		pioclient.BigDB.LoadRange("BoatGifts", "byGiver", new object[] { userId }, null, null, 1000, rows => {
			Player.instance.myGiftsDone = toGifts(rows).FindAll(g => g.combatDone && (!g.isRewarded || g.giftDate >= since)
				&& (!forCurrentFriendId || g.recieverUserId == SocialManager.instance.playerId));
			response(Player.instance.myGiftsDone);
		}, logError);
	}

	/// <summary>
	/// response is not called when there is no such gift.
	/// </summary>
	public void loadSpecificGift(string giftId, Callback<BoatGift> response)
	{
		pioclient.BigDB.Load("BoatGifts", giftId, dbo => {
			if (dbo != null) {
				response(new BoatGift(dbo));
			}
		}, logError);
	}

	/// <summary>
	/// FactionManager.factions from the Factions table, from this faction id up (index byFactionId),
	/// then FactionDataLoaded.
	/// </summary>
	public void loadFactionData(int fromFactionId)
	{
		pioclient.BigDB.LoadRange("Factions", "byFactionId", null, fromFactionId, null, 100, rows => {
			FactionManager.instance.factions.Clear();
			foreach (DatabaseObject row in rows) {
				FactionManager.instance.factions.Add(new Faction(row));
			}
			Events.instance.FireFactionDataLoadedEvent();
		}, logError);
	}

	/// <summary>
	/// The alliance chat; the server sends the message to every member (allianceChat).
	/// </summary>
	public void SendChat(string message)
	{
		send("allianceChat", message);
	}

	/// <summary>
	/// The general chat of the player's language.
	/// </summary>
	public void sendGeneralChat(string message)
	{
		send("generalChat", Player.instance.properties.language, message);
	}

	/// <summary>
	/// Asks the general chat's last messages (the server answers generalChat).
	/// </summary>
	public void refreshGeneralChat()
	{
		sendGetGeneralChat();
	}

	public void sendChatAction(string action, string data)
	{
		send("allianceAction", action, data);
	}

	/// <summary>
	/// Reports a player's chat message.
	/// </summary>
	public void sendTribunalRequest(string userName, string message)
	{
		send("tribunalRequest", userName, message);
	}

	public void sendMailRead(string mailKey)
	{
		send("mailRead", mailKey);
	}

	/// <summary>
	/// The server answers friendAdded, or a ServerMessage (15 to 17) when it cannot.
	/// </summary>
	public void sendAddFriendshipFromDisplayName(string name)
	{
		send("addFriendshipFromDisplayName", name);
	}

	public void sendDeleteFriendship(string friendId)
	{
		send("deleteFriendship", friendId);
	}

	public void sendAskHelp(string friendId)
	{
		send("askHelp", friendId);
	}

	/// <summary>
	/// The server answers boatGiftRewardClaimed.
	/// </summary>
	public void sendClaimBoatGiftReward(string giftId)
	{
		send("claimBoatGiftReward", giftId);
	}

	/// <summary>
	/// The server answers factionChanged.
	/// </summary>
	public void sendChangePlayerFaction(int factionId)
	{
		send("changePlayerFaction", factionId);
	}

	public void sendLeavePlayerFaction()
	{
		send("leavePlayerFaction");
	}

	public void sendAnswerAllianceInvite(string allianceId, bool accept)
	{
		send("answerAllianceInvite", allianceId, accept);
	}
	#endregion

	#region alliance page and notification board
	/// <summary>
	/// The day's challenges of an alliance (AllianceMissions/{allianceId}, "missions": entries read
	/// by AllianceMission), in idMission order (the order MissionResultPopup reads the saved scores
	/// in), with where each stands for every alliance (AllianceTodayMissions, by challenge id).
	/// </summary>
	public void loadAllianceMissions(string allianceId, Action<List<AllianceMission>, List<AllianceTodayMission>> response)
	{
		pioclient.BigDB.Load("AllianceMissions", allianceId, dbo => {
			List<AllianceMission> missions = new List<AllianceMission>();
			DatabaseArray array = dbo != null ? dbo.GetArray("missions") : null;
			for (int i = 0; array != null && i < array.Count; i++) {
				missions.Add(new AllianceMission(array.GetObject(i)));
			}
			missions.Sort((x, y) => x.idMission.CompareTo(y.idMission));
			pioclient.BigDB.LoadKeys("AllianceTodayMissions", missions.ConvertAll(m => m.idMission).ToArray(), rows => {
				List<AllianceTodayMission> todayMissions = new List<AllianceTodayMission>();
				foreach (DatabaseObject row in rows) {
					if (row != null) {
						todayMissions.Add(new AllianceTodayMission(row));
					}
				}
				response(missions, todayMissions);
			}, logError);
		}, logError);
	}

	/// <summary>
	/// These alliances, by id; unknown ids are left out.
	/// </summary>
	public void loadAlliancesFromIds(string[] allianceIds, Action<List<Alliance>> response)
	{
		pioclient.BigDB.LoadKeys("Alliances", allianceIds, rows => {
			List<Alliance> alliances = new List<Alliance>();
			foreach (DatabaseObject row in rows) {
				if (row != null) {
					alliances.Add(new Alliance(row));
				}
			}
			response(alliances);
		}, logError);
	}

	/// <summary>
	/// The fights of these players as attackers (Combats/byAttackerDate) and as defenders
	/// (Combats/byDefenderDate), the newest first; each is the player's attack when he was the
	/// attacker.
	/// </summary>
	public void loadCombats(string[] attackerIds, string[] defenderIds, Action<List<Combat>> response)
	{
		List<Combat> combats = new List<Combat>();
		int waiting = attackerIds.Length + defenderIds.Length;
		Callback<DatabaseObject[]> received = rows => {
			foreach (DatabaseObject row in rows) {
				combats.Add(new Combat(row, row.GetString("attacker", string.Empty) == Player.instance.userData.userId));
			}
			if (--waiting == 0) {
				combats.Sort((a, b) => b.combatDate.CompareTo(a.combatDate));
				response(combats);
			}
		};
		if (waiting == 0) {
			response(combats);
			return;
		}
		foreach (string attackerId in attackerIds) {
			pioclient.BigDB.LoadRange("Combats", "byAttackerDate", new object[] { attackerId }, null, null, 50, received, logError);
		}
		foreach (string defenderId in defenderIds) {
			pioclient.BigDB.LoadRange("Combats", "byDefenderDate", new object[] { defenderId }, null, null, 50, received, logError);
		}
	}

	/// <summary>
	/// The mails userId received (Mails/byToUserId) and sent (Mails/byFromUserId), the newest
	/// first.
	/// </summary>
	public void loadMails(string userId, Action<List<Mail>> response)
	{
		pioclient.BigDB.LoadRange("Mails", "byToUserId", new object[] { userId }, null, null, 50, received => {
			pioclient.BigDB.LoadRange("Mails", "byFromUserId", new object[] { userId }, null, null, 50, sent => {
				List<Mail> mails = new List<DatabaseObject>(received).ConvertAll(row => new Mail(row));
				mails.AddRange(new List<DatabaseObject>(sent).ConvertAll(row => new Mail(row)));
				mails.Sort((a, b) => b.dateCreation.CompareTo(a.dateCreation));
				response(mails);
			}, logError);
		}, logError);
	}

	/// <summary>
	/// The alliances' invitations to userId waiting for his answer (AllianceInvites/byUserId).
	/// </summary>
	public void loadAllianceInvites(string userId, Action<List<AllianceInvite>> response)
	{
		pioclient.BigDB.LoadRange("AllianceInvites", "byUserId", new object[] { userId }, null, null, 50, rows => {
			response(new List<DatabaseObject>(rows).ConvertAll(row => new AllianceInvite(row)));
		}, logError);
	}

	/// <summary>
	/// NotificationManager.notifications from userId's rows of the Notifications table (index
	/// byUserId).
	/// </summary>
	public void loadNotifications(string userId)
	{
		pioclient.BigDB.LoadRange("Notifications", "byUserId", new object[] { userId }, null, null, 1000, rows => {
			NotificationManager.instance.notifications = new List<DatabaseObject>(rows).ConvertAll(row => new Notification(row));
		}, logError);
	}
	#endregion

	#region economy
	/// <summary>
	/// Player.dailyRewards from DailyRewards/{userId}; no document means no reward waiting.
	/// </summary>
	void loadDailyRewards(string userId)
	{
		pioclient.BigDB.Load("DailyRewards", userId, dbo => {
			Player.instance.dailyRewards = new DailyRewards(dbo);
		}, logError);
	}

	/// <summary>
	/// The researches of another player (Islands/{userId} with the reference rows); response is not
	/// called when he has no island.
	/// </summary>
	public void loadUserResearches(string userId, Callback<List<Research>> response)
	{
		pioclient.BigDB.LoadRange("Researches", "id", null, "aaaaaaaa", "zzzzzzz", 1000, references => {
			pioclient.BigDB.Load("Islands", userId, island => {
				if (island == null) {
					Debug.LogWarning("Island does not exist : " + userId);
					return;
				}
				Dictionary<string, DatabaseObject> states = new Dictionary<string, DatabaseObject>();
				DatabaseArray stateArray = island.GetArray("researches");
				for (int i = 0; stateArray != null && i < stateArray.Count; i++) {
					states[stateArray.GetObject(i).GetString("id")] = stateArray.GetObject(i);
				}
				List<Research> researches = new List<Research>();
				foreach (DatabaseObject reference in references) {
					DatabaseObject state;
					states.TryGetValue(reference.GetString("id", reference.Key), out state);
					researches.Add(new Research(state, reference));
				}
				response(researches);
			}, logError);
		}, logError);
	}

	/// <summary>
	/// PlayerRankings/{userId}; response is not called when the player has no ranking.
	/// </summary>
	public void loadRankingData(string userId, Callback<PlayerRanking> response)
	{
		pioclient.BigDB.Load("PlayerRankings", userId, dbo => {
			if (dbo != null) {
				response(new PlayerRanking(dbo));
			}
		}, logError);
	}

	/// <summary>
	/// Any alliance, by id; notFound (when given) is called when there is no such alliance.
	/// </summary>
	public void loadAlliance(string allianceId, Callback<Alliance> response, Callback notFound = null)
	{
		pioclient.BigDB.Load("Alliances", allianceId, dbo => {
			if (dbo != null) {
				response(new Alliance(dbo));
			} else if (notFound != null) {
				notFound();
			}
		}, logError);
	}

	/// <summary>
	/// Another player's buoys (Buoy/{userId}); none when he has no buoy document.
	/// </summary>
	public void loadFriendBuoys(string userId, Callback<BuoysManager> response)
	{
		pioclient.BigDB.Load("Buoy", userId, dbo => {
			response(dbo != null ? new BuoysManager(dbo) : new BuoysManager());
		}, logError);
	}

	/// <summary>
	/// Another player's boats (Boats/{userId}); none when he has no boats document.
	/// </summary>
	public void loadFriendShips(string userId, Callback<List<Ship>> response)
	{
		pioclient.BigDB.Load("Boats", userId, dbo => {
			response(dbo != null ? new UserBoats(dbo).ships : new List<Ship>());
		}, logError);
	}

	// The purchases: the server checks the price against the player's stock and takes it.
	public void sendBuyShopItem(string itemId, int quantity)
	{
		send("buyShopItem", itemId, quantity);
	}

	public void sendBuyMedal()
	{
		send("buyMedal");
	}

	/// <summary>
	/// expectedTotal is the stock the player should hold once the amount is added.
	/// </summary>
	public void sendBuyResource(string resourceId, int amount, int diamonds, int expectedTotal)
	{
		send("buyResource", resourceId, amount, diamonds, expectedTotal);
	}

	public void sendBuyShield()
	{
		send("buyShield");
	}

	public void sendBuyPeasant()
	{
		send("buyPeasant");
	}

	public void sendRecruitLifeguard()
	{
		send("recruitLifeguard");
	}

	/// <summary>
	/// Starts the research, paying the gold and mana the player lacks with these diamonds.
	/// </summary>
	public void sendStartResearchWithDiamond(string researchId, string buildingId, int diamonds)
	{
		send("startResearchWithDiamond", researchId, buildingId, diamonds);
	}

	/// <summary>
	/// A store purchase the store reported paid; the server credits it.
	/// </summary>
	public void sendPurchaseCompleted(string productId, bool allianceBonus)
	{
		send("purchaseCompleted", productId, allianceBonus);
	}

	// The sunk boats: rescued for gold, a buoy or a watched video, or given up.
	public void sendRescueShipGold(string shipId, int gold)
	{
		send("rescueShipGold", shipId, gold);
	}

	public void sendRescueWithBuoy(string shipId)
	{
		send("rescueWithBuoy", shipId);
	}

	public void sendRescueWithVideo(string shipId)
	{
		send("rescueWithVideo", shipId);
	}

	public void sendAbandonShip(string shipId)
	{
		send("abandonShip", shipId);
	}

	public void sendChangeShipName(string shipId, string name)
	{
		send("changeShipName", shipId, name);
	}

	/// <summary>
	/// The hero's spells and their levels, comma-separated, in the same order.
	/// </summary>
	public void sendChangeHeroTemplate(string spellIds, string spellLevels)
	{
		send("changeHeroTemplate", spellIds, spellLevels);
	}

	public void sendClaimEventReward()
	{
		send("claimEventReward");
	}

	public void sendGiveBoatToFriend(string shipId, string friendId)
	{
		send("giveBoatToFriend", shipId, friendId);
	}

	/// <summary>
	/// A buoy given to the visited friend.
	/// </summary>
	public void sendGiveBuoy()
	{
		send("giveBuoy", SocialManager.instance.playerId);
	}

	/// <summary>
	/// The buoy this lifeguard made is taken.
	/// </summary>
	public void sendAddBuoy(int lifeguardId)
	{
		send("addBuoy", lifeguardId);
	}
	#endregion

	#region battle and campaign
	/// <summary>
	/// The fight is over: the server rates it (from the share of health the player's fleet kept),
	/// gives its loot, XP and league points, and answers combatOutcome. A PvP fight names its rival,
	/// the combat it avenges and whether it is a duel or an alliance's revenge.
	/// </summary>
	public void sendEndCombat(bool win, float seconds, float healthLeft, string lostShipIds, int campaignLevel,
		string rivalId, string avengedCombatId, bool duel, bool allianceRevenge)
	{
		send("endCombat", win, seconds, healthLeft, lostShipIds, campaignLevel, rivalId, avengedCombatId, duel, allianceRevenge);
	}

	/// <summary>
	/// The roulette of the end of battle: the server gives its rewards and answers rouletteClaimed.
	/// </summary>
	public void sendClaimRoulette(int rouletteId)
	{
		send("claimRoulette", rouletteId);
	}

	public void sendAskRewardMission(string missionId)
	{
		send("askRewardMission", missionId);
	}

	/// <summary>
	/// The season's rewards; the server moves the player to his next league (leagueChanged).
	/// </summary>
	public void sendClaimLeagueReward()
	{
		send("claimLeagueReward");
	}

	/// <summary>
	/// The server computes the player's power force again (powerForceChanged).
	/// </summary>
	public void sendRefreshPowerForce()
	{
		send("refreshPowerForce");
	}

	/// <summary>
	/// Leaves fromAllianceId for toAllianceId; with an empty fromAllianceId, creates the alliance named
	/// toAllianceId. The server answers allianceChanged.
	/// </summary>
	public void sendChangePlayerAlliance(string fromAllianceId, string toAllianceId)
	{
		send("changePlayerAlliance", fromAllianceId, toAllianceId);
	}

	/// <summary>
	/// The alliances one may join whose name starts with name, all for none (index Alliances/byName),
	/// the first ones by name.
	/// </summary>
	public void loadAlliances(Action<List<Alliance>> response, string name = "")
	{
		pioclient.BigDB.LoadRange("Alliances", "byName", null, name, name + char.MaxValue, 50, rows => {
			response(new List<DatabaseObject>(rows).ConvertAll(row => new Alliance(row)));
		}, logError);
	}

	/// <summary>
	/// One fight, by id, handed on by CombatLoaded; as the player's attack when he was the attacker.
	/// </summary>
	public void loadSpecificCombat(string combatId)
	{
		pioclient.BigDB.Load("Combats", combatId, dbo => {
			if (dbo == null) {
				Debug.LogWarning("Combat does not exist : " + combatId);
				return;
			}
			Events.instance.FireCombatLoadedEvent(new Combat(dbo, dbo.GetString("attacker", string.Empty) == Player.instance.userData.userId));
		}, logError);
	}

	// The boats of the last rival handed on by SingleOpponentLoaded.
	public UserBoats opponentBoats;
	// His research levels (none while loading, or when he has no island).
	public List<Research> opponentResearches = new List<Research>();

	/// <summary>
	/// The rival of a PvP battle: his user record, his researches (into opponentResearches), his
	/// boats (Boats/{userId}, into opponentBoats) and his league (PlayerRankings/{userId}; 0 unranked), handed on by SingleOpponentLoaded with
	/// the combat it avenges (empty for none) and the random battle it is (null for none). An unknown
	/// user, or one without boats, is not handed on.
	/// </summary>
	public void loadOpponent(string userId, string combatId, RandomCampainLevel randomLevel)
	{
		opponentResearches = new List<Research>();
		loadUserResearches(userId, researches => opponentResearches = researches);
		loadUser(userId, user => {
			pioclient.BigDB.Load("Boats", userId, boats => {
				if (boats == null) {
					Debug.LogWarning("Boats do not exist : " + userId);
					return;
				}
				opponentBoats = new UserBoats(boats);
				pioclient.BigDB.Load("PlayerRankings", userId, ranking => {
					Events.instance.FireSingleOpponentLoadedEvent(user, ranking != null ? new PlayerRanking(ranking).leagueID : 0, combatId, randomLevel);
				}, logError);
			}, logError);
		});
	}

	/// <summary>
	/// The server picks a rival: for a world battle (difficulty -1), or for a random battle of the
	/// campaign map of that difficulty. It answers opponentFound.
	/// </summary>
	public void sendFindOpponent(int difficulty)
	{
		send("findOpponent", difficulty);
	}

	// The server's rival (opponentFound); for a random battle, with the RandomCampainLevels document
	// the server made for it.
	void loadFoundOpponent(string userId, string randomLevelId)
	{
		if (string.IsNullOrEmpty(randomLevelId)) {
			loadOpponent(userId, string.Empty, null);
			return;
		}
		pioclient.BigDB.Load("RandomCampainLevels", randomLevelId, dbo => {
			if (dbo == null) {
				Debug.LogWarning("Random level does not exist : " + randomLevelId);
				return;
			}
			loadOpponent(userId, string.Empty, new RandomCampainLevel(dbo));
		}, logError);
	}

	/// <summary>
	/// The user records of these players (friends placed on the campaign map); unknown ids are left out.
	/// </summary>
	public void getFriendshipUsers(List<string> userIds, Action<List<User>> response)
	{
		pioclient.BigDB.LoadKeys("Users", userIds.ToArray(), rows => {
			List<User> users = new List<User>();
			foreach (DatabaseObject row in rows) {
				if (row != null) {
					users.Add(new User(row));
				}
			}
			response(users);
		}, logError);
	}

	/// <summary>
	/// The players ranked in that league group, best first.
	/// </summary>
	public void loadLeagueRankings(string leagueKey, Callback<List<PlayerRanking>> response)
	{
		pioclient.BigDB.LoadRange("PlayerRankings", "byLeagueKey", new object[] { leagueKey }, null, null, 1000, rows => {
			response(new List<DatabaseObject>(rows).ConvertAll(row => new PlayerRanking(row)));
		}, logError);
	}

	/// <summary>
	/// The last season's result waiting to be claimed (none without a document), and the leagues'
	/// rules.
	/// </summary>
	void loadLeagueReward(string userId)
	{
		pioclient.BigDB.Load("LeagueRewards", userId, dbo => {
			Player.instance.currentLeagueReward = dbo != null ? new LeagueReward(dbo) : null;
		}, logError);
		pioclient.BigDB.Load("References", "LeagueProperties", dbo => {
			Player.instance.leagueProperties = dbo != null ? new LeagueProperties(dbo) : new LeagueProperties();
		}, logError);
	}

	/// <summary>
	/// The server's outcome of the fight just fought: the player's boats take the level, XP and state
	/// it gives them, then the battle knows it has its outcome.
	/// </summary>
	void loadCombatOutcome(string combatId, string boatPromoted)
	{
		pioclient.BigDB.Load("Combats", combatId, dbo => {
			if (dbo == null) {
				Debug.LogWarning("Combat does not exist : " + combatId);
				return;
			}
			Combat combat = new Combat(dbo, true);
			Player.instance.currentCombat = combat;
			if (combat.outcome != null) {
				foreach (Ship used in combat.outcome.shipsUsed) {
					Ship ship = Player.instance.ships.Find(s => s.id == used.id);
					if (ship != null) {
						ship.level = used.level;
						ship.xp = used.xp;
						ship.alive = used.alive;
					}
				}
			}
			if (BattleBoatsManager.instance != null) {
				BattleBoatsManager.instance.boatPromoted = boatPromoted;
				BattleBoatsManager.instance.combatOutcomeReceive = true;
			}
			Events.instance.FireOutcomeReceiveEvent();
			if (!string.IsNullOrEmpty(boatPromoted)) {
				Events.instance.FireCombatBoatPromotedEvent(boatPromoted);
			}
		}, logError);
	}
	#endregion

	#region replies
	/// <summary>
	/// serverTime(DateTime now); ressourceChanged(gold, mana, diamond);
	/// resourceGathered(resourceId, amount); researchLaunched(researchId);
	/// researchCompleted(researchId, level); researchCanceled(researchId);
	/// researchBoosted(researchId, toProd); shipCreated(shipId, type, position); shipRescued(shipId);
	/// boatNameChanged(shipId, name); peasantUnaffected(peasantId); peasantAffected(peasantId,
	/// buildingId) and peasantAffectationRefused(peasantId, buildingId); peasantEnergySet(peasantId,
	/// energy); peasantCreated(peasantId, name, energy), the worker bought;
	/// shieldChanged(DateTime dateShieldDown); consumableChanged(type, value, DateTime dateEnd); ServerMessage(id, text); ServerError(text); userDisplayNameChanged(name);
	/// allianceChat(name, message, date); allianceAction(action, data, date); userConnected(userId,
	/// name, date); userDisconnected(userId, name, date); generalChat(name, message, date, ...) with
	/// each name as "name|flagId|colorHex|allianceName"; friendAdded(name); boatGiftCreated(giftId,
	/// friendId); boatGiftRewardClaimed(giftId, goldBonus, manaBonus); factionChanged(factionId).
	/// bonusMedalsChanged(medals); itemQuantityChanged(itemId, quantity).
	/// combatOutcome(combatId, promotedShipId); rouletteClaimed(rouletteId, content) with content the
	/// ship ids the roulette's rewards apply to, one a slot ("s1,,s2"); leagueChanged(leagueID,
	/// leagueKey); powerForceChanged(powerForce); allianceChanged(allianceId).
	/// opponentFound(userId, randomLevelId) with randomLevelId empty but for a random battle.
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
		case "peasantAffected": {
				KoaluUnit koalu = KoaluManager.instance.koalus.Find(k => k.id == m.GetString(0));
				Events.instance.FireAffectationGrantedEvent(koalu, BuildingsManager.instance.getBuildingById(m.GetString(1)));
				break;
			}
		case "peasantAffectationRefused": {
				KoaluUnit koalu = KoaluManager.instance.koalus.Find(k => k.id == m.GetString(0));
				Events.instance.FireAffectationRefusedEvent(koalu, BuildingsManager.instance.getBuildingById(m.GetString(1)));
				break;
			}
		case "peasantCreated": {
				Peasant peasant = new Peasant(new DatabaseObject().Set("id", m.GetString(0)).Set("name", m.GetString(1)).Set("energy", m.GetFloat(2)));
				player.peasants.Add(peasant);
				Events.instance.FireCreatePeasantEvent(peasant);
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
		case "bonusMedalsChanged":
			player.userData.bonusMedals = m.GetInt(0);
			Events.instance.FireBonusMedalsChangedEvent(m.GetInt(0));
			break;
		case "itemQuantityChanged":
			player.getItem(m.GetString(0)).quantity = m.GetInt(1);
			Events.instance.FireShopItemQuantityModifiedEvent(m.GetString(0), m.GetInt(1));
			break;
		case "ServerError":
			Debug.LogError("Server Error : " + m.GetString(0));
			break;
		case "allianceChat":
			Events.instance.FireChatReceived(m.GetString(0), m.GetString(1), m.GetDateTime(2).ToBinary().ToString());
			break;
		case "allianceAction": {
				// The action as ChatReceiver.ChatActions names it, whatever the case it comes in.
				ChatReceiver.ChatActions action;
				if (Enum.TryParse(m.GetString(0), true, out action)) {
					Events.instance.FireActionChatReceived(action.ToString(), m.GetString(1), m.GetDateTime(2).ToBinary().ToString());
				} else {
					Debug.LogWarning("Unknown chat action : " + m.GetString(0));
				}
				break;
			}
		case "userConnected":
			AllianceManager.instance.connectedUsers.Add(m.GetString(0));
			Events.instance.FireUserConnected(m.GetString(1), m.GetDateTime(2).ToBinary().ToString());
			break;
		case "userDisconnected":
			AllianceManager.instance.connectedUsers.Remove(m.GetString(0));
			Events.instance.FireUserDisconnected(m.GetString(1), m.GetDateTime(2).ToBinary().ToString());
			break;
		case "generalChat": {
				List<string[]> messages = new List<string[]>();
				for (int i = 0; i + 2 < m.Count; i += 3) {
					messages.Add(new[] { "chat", m.GetString(i), m.GetString(i + 1), m.GetDateTime(i + 2).ToBinary().ToString() });
				}
				ChatReceiver.instance.setGeneralChat(messages);
				break;
			}
		case "friendAdded": {
				string name = m.GetString(0);
				loadFriendships(player.userData.userId, () => Events.instance.FireFriendAddedEvent(name));
				break;
			}
		case "boatGiftCreated":
			Events.instance.FireBoatGiftCreatedEvent(m.GetString(0), m.GetString(1));
			break;
		case "boatGiftRewardClaimed":
			Events.instance.FireBoatGiftRewardClaimedEvent(m.GetString(0), m.GetInt(1), m.GetInt(2));
			break;
		case "factionChanged":
			player.userData.factionId = m.GetInt(0);
			Events.instance.FireUserFactionChangedEvent();
			break;
		case "combatOutcome":
			loadCombatOutcome(m.GetString(0), m.Count > 1 ? m.GetString(1) : string.Empty);
			break;
		case "opponentFound":
			loadFoundOpponent(m.GetString(0), m.Count > 1 ? m.GetString(1) : string.Empty);
			break;
		case "rouletteClaimed":
			Events.instance.FireRouletteReceiveEvent(m.GetString(1), m.GetInt(0));
			break;
		case "leagueChanged":
			player.currentLeague.leagueID = m.GetInt(0);
			player.currentLeague.leagueKey = m.GetString(1);
			player.currentLeagueReward = null;
			break;
		case "powerForceChanged":
			player.userData.powerForce = m.GetFloat(0);
			break;
		case "allianceChanged":
			player.userData.allianceId = m.GetString(0);
			loadAlliance(m.GetString(0));
			break;
		}
	}
	#endregion
}
