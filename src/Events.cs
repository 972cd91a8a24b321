/*
 * Serves as a single message hub. Game code raises a named event through its matching Fire method,
 * and every listener added with += receives the arguments synchronously, so senders and receivers
 * never reference each other. The only shared state is the static mInst, which the first Events
 * component to run Awake sets and the instance property reads; it is null until then. Many events
 * come in Request and Granted or Refused groups, but this class never chains them: a request
 * reaches its listeners, and any answer is a separate Fire call made by other code.
 */
using UnityEngine;
using System.Collections.Generic;


public class Events : MonoBehaviour
{

	/// <summary>
	/// Each delegate type fixes the argument list its event hands over. A listener method must
	/// match it exactly in count, order and types; JoinedRoomHandler takes no arguments.
	/// </summary>
	public delegate void JoinedRoomHandler();
	/// <summary>
	/// Declared with the event keyword, so code outside this class can only add or remove handlers.
	/// Invoking the event and testing it for null are possible only here, which is why every event
	/// has a public Fire method.
	/// </summary>
	public event JoinedRoomHandler JoinedRoomEvent;
	
	public delegate void SelectionChangedHandler(KoaluUnit newSelected);
	public event SelectionChangedHandler SelectionChangedEvent;
	
	/// <summary>
	/// The affectation Request, Granted and Refused delegates share the same unit and target
	/// arguments, so a listener can compare an answer with the request it sent. Nothing in this
	/// class links the three.
	/// </summary>
	public delegate void AffectationRequestHandler(KoaluUnit koalu, Affectable affectable);
	public event AffectationRequestHandler AffectationRequestEvent;

	public delegate void UnaffectationRequestHandler(KoaluUnit koalu);
	public event UnaffectationRequestHandler UnaffectationRequestEvent;

	public delegate void AffectationGrantedHandler(KoaluUnit koalu, Affectable affectable);
	public event AffectationGrantedHandler AffectationGrantedEvent;

	public delegate void AffectationRefusedHandler(KoaluUnit koalu, Affectable affectable);
	public event AffectationRefusedHandler AffectationRefusedEvent;

	public delegate void UnaffectationGrantedHandler(KoaluUnit koalu);
	public event UnaffectationGrantedHandler UnaffectationGrantedEvent;

	public delegate void OutcomeReceiveHandler();
	public event OutcomeReceiveHandler OutcomeReceiveEvent;

	/// <summary>
	/// The roulette event carries a content string and an integer id, both passed through without
	/// parsing or validation.
	/// </summary>
	public delegate void RouletteReceiveHandler(string content, int idRoulette);
	public event RouletteReceiveHandler RouletteReceiveEvent;

	public delegate void CombatBoatPromotedHandler(string id);
	public event CombatBoatPromotedHandler CombatBoatPromotedEvent;

	public delegate void BattleStartHandler();
	public event BattleStartHandler BattleStartEvent;

	public delegate void ReloadSniperHandler(TeamLayerManager.Hostility team);
	public event ReloadSniperHandler ReloadSniperEvent;

	public delegate void SelectPlayerShipHandler(Ship ship);
	public event SelectPlayerShipHandler SelectPlayerShipEvent;

	public delegate void ShipRemovedHandler(Ship ship);
	public event ShipRemovedHandler ShipRemovedEvent;

	public delegate void ShipPositionedHandler(Ship ship);
	public event ShipPositionedHandler ShipPositionedEvent;

	public delegate void ShipSunkHandler(Ship ship);
	/// <summary>
	/// This event's name has no Event suffix, and FireShipSunkEvent raises it, so search for both
	/// names when tracing ship sinking.
	/// </summary>
	public event ShipSunkHandler ShipSunk;

	public delegate void EnergyChangedHandler(KoaluUnit koalu, float newValue);
	public event EnergyChangedHandler EnergyChangedEvent;
	
	/// <summary>
	/// The request passes a deltaBonusEnergy and the granted event a newBonusEnergy, each with the
	/// same peon id string. This class does no arithmetic between them and does not check that a
	/// grant follows a request.
	/// </summary>
	public delegate void ChangeKoaluEnergyBonusRequestHandler(string peonId, int deltaBonusEnergy);
	public event ChangeKoaluEnergyBonusRequestHandler ChangeKoaluEnergyBonusRequestEvent;

	public delegate void ChangeKoaluEnergyBonusGrantedHandler(string peonId, int newBonusEnergy);
	public event ChangeKoaluEnergyBonusGrantedHandler ChangeKoaluEnergyBonusGrantedEvent;

	public delegate void CreatePeasantHandler(Peasant p);
	public event CreatePeasantHandler CreatePeasantEvent;

	public delegate void RefreshBuildingsDisplayHandler(int level);
	public event RefreshBuildingsDisplayHandler RefreshBuildingsDisplayEvent;

	public delegate void RefreshBuoyDisplayHandler();
	public event RefreshBuoyDisplayHandler RefreshBuoyDisplayEvent;
	
	public delegate void OngletChangedHandler();
	public event OngletChangedHandler OngletChangedEvent;

	public delegate void StartDragEnvironmentHandler();
	public event StartDragEnvironmentHandler StartDragEnvironmentEvent;

	public delegate void StopDragEnvironmentHandler();
	public event StopDragEnvironmentHandler StopDragEnvironmentEvent;

	public delegate void RefillKoaluEnergyRequestHandler (KoaluUnit koalu);
	public event RefillKoaluEnergyRequestHandler RefillKoaluEnergyRequestEvent;

	public delegate void KoaluConsumeEnergyBonusRequestHandler(string id);
	public event KoaluConsumeEnergyBonusRequestHandler KoaluConsumeEnergyBonusRequestEvent;

	/// <summary>
	/// The energy here is an int, while EnergyChangedEvent above carries a float newValue. The two
	/// events are neither converted into each other nor raised together by this class.
	/// </summary>
	public delegate void SetKoaluEnergyGrantedHandler(KoaluUnit koalu, int energy);
	public event SetKoaluEnergyGrantedHandler SetKoaluEnergyGrantedEvent;

	public delegate void ActiveKoaluFeverHandler(Affectable affectable, bool active);
	public event ActiveKoaluFeverHandler ActiveKoaluFeverEvent;

	public delegate void CloseOnDragHandler();
	public event CloseOnDragHandler CloseOnDragEvent;

	public delegate void BirdDropedDiamondHandler(string id, int diamondCount);
	public event BirdDropedDiamondHandler BirdDropedDiamondEvent;

	public delegate void FishermanGotSomethingHandler(string id, string resource, int count);
	public event FishermanGotSomethingHandler FishermanGotSomethingEvent;

	/// <summary>
	/// A single bool event covers both switching on and switching off, so listeners must branch on
	/// onOff rather than assume one direction.
	/// </summary>
	public delegate void SetMovingCollidersHandler(bool onOff);
	public event SetMovingCollidersHandler SetMovingCollidersEvent;

	public delegate void RefreshBoatSailsHandler();
	public event RefreshBoatSailsHandler RefreshBoatSailsEvent;

	public delegate void AlliancePropertiesChangedHandler();
	public event AlliancePropertiesChangedHandler AlliancePropertiesChangedEvent;

	public delegate void UserFactionChangedHandler();
	public event UserFactionChangedHandler UserFactionChangedEvent;

	public delegate void PowerGridChangedHandler();
	public event PowerGridChangedHandler PowerGridChangedEvent;

	public delegate void DisableGatherButtonHandler();
	public event DisableGatherButtonHandler DisableGatherButtonEvent;

	/// <summary>
	/// Island readiness, boat readiness and island-properties readiness are three separate events,
	/// and no flag records that any of them has fired. A listener that subscribes after the firing
	/// misses it and is not told again.
	/// </summary>
	public delegate void IslandReadyHandler ();
	public event IslandReadyHandler IslandReadyEvent;
	
	public delegate void BoatsReadyHandler ();
	public event BoatsReadyHandler BoatsReadyEvent;

	public delegate void ShipCreatedHandler(string boatType);
	public event ShipCreatedHandler ShipCreatedEvent;

	public delegate void IslandPropertiesReadyHandler();
	public event IslandPropertiesReadyHandler IslandPropertiesReadyEvent;

	public delegate void RefreshBuildingUIHandler(Affectable affectable);
	public event RefreshBuildingUIHandler RefreshBuildingUIEvent;
	
	public delegate void RefreshResourceDisplayHandler();
	public event RefreshResourceDisplayHandler RefreshResourceDisplayEvent;
	
	public delegate void ShowLifeBarsHandler(bool onOff);
	public event ShowLifeBarsHandler ShowLifeBarsEvent;
	
	public delegate void ShieldTimeChangedHandler();
	public event ShieldTimeChangedHandler ShieldTimeChangedEvent;
	
	public delegate void BonusMedalsChangedHandler(int medals);
	public event BonusMedalsChangedHandler BonusMedalsChangedEvent;

	public delegate void PlayEnergyRoutineHandler();
	public event PlayEnergyRoutineHandler PlayEnergyRoutineEvent; 

	public delegate void PlayEnergyOnPauseHandler();
	public event PlayEnergyOnPauseHandler PlayEnergyOnPauseEvent;

	public delegate void CurrentTaskChangedHandler(Affectable affectable);
	public event CurrentTaskChangedHandler CurrentTaskChangedEvent;
	
	public delegate void CancelResearchRequestHandler(Affectable affectable);
	public event CancelResearchRequestHandler CancelResearchRequestEvent;
	
	public delegate void CancelResearchGrantedHandler(Research res);
	public event CancelResearchGrantedHandler CancelResearchGrantedEvent;
	
	/// <summary>
	/// diamondCost and toProd reach listeners exactly as passed; this class checks neither against
	/// any balance or range.
	/// </summary>
	public delegate void BoostProdRequestHandler(Affectable affectable, float toProd, int diamondCost);
	public event BoostProdRequestHandler BoostProdRequestEvent;
	
	public delegate void BoostProdGrantedHandler(Research res, float toProd);
	public event BoostProdGrantedHandler BoostProdGrantedEvent;
	
	public delegate void LaunchResearchRequestHandler(Affectable aff, Research research);
	public event LaunchResearchRequestHandler LaunchResearchRequestEvent;
	
	/// <summary>
	/// Queued and immediate research launches are separate events with identical arguments, so a
	/// listener on one never receives the other.
	/// </summary>
	public delegate void LaunchResearchQueueRequestHandler(Affectable aff, Research research);
	public event LaunchResearchQueueRequestHandler LaunchResearchQueueRequestEvent;
	
	public delegate void LaunchResearchGrantedHandler(Research research);
	public event LaunchResearchGrantedHandler LaunchResearchGrantedEvent;
	
	public delegate void CompleteResearchRequestHandler(Research research);
	public event CompleteResearchRequestHandler CompleteResearchRequestEvent;
	
	public delegate void CompleteResearchGrantedHandler(Research research);
	public event CompleteResearchGrantedHandler CompleteResearchGrantedEvent;
	
	public delegate void ShopItemQuantityModifiedHandler(string id, int newQuantity);
	public event ShopItemQuantityModifiedHandler ShopItemQuantityModifiedEvent;

	public delegate void AddBoatToHarbourHandler(string id);
	public event AddBoatToHarbourHandler AddBoatToHarbourEvent;

	public delegate void BoatGridRefreshedHandler();
	public event BoatGridRefreshedHandler BoatGridRefreshedEvent;

	/// <summary>
	/// Raising RefreshBoatGridEvent never raises BoatGridRefreshedEvent here. The fireRefreshed
	/// flag only travels to listeners, which decide what to do with it.
	/// </summary>
	public delegate void RefreshBoatGridHandler(bool fireRefreshed);
	public event RefreshBoatGridHandler RefreshBoatGridEvent;

	public delegate void BoatNameChangedHandler(string id);
	public event BoatNameChangedHandler BoatNameChangedEvent;

	public delegate void BoatRemovedHandler(GameObject boat);
	public event BoatRemovedHandler BoatRemovedEvent;

	public delegate void BoatRepairedHandler(string id);
	public event BoatRepairedHandler BoatRepairedEvent;

	public delegate void ShipAbandonedHandler(string id);
	public event ShipAbandonedHandler ShipAbandonedEvent;

	/// <summary>
	/// Listeners receive the caller's own List object, not a copy, so one listener adding or
	/// removing entries changes what later listeners and the caller see.
	/// </summary>
	public delegate void OpponentsLoadedHandler(List<User> opps);
	public event OpponentsLoadedHandler OpponentsLoadedEvent;
	
	public delegate void CombatLoadedHandler(Combat combat);
	public event CombatLoadedHandler CombatLoadedEvent;

	public delegate void UserBoatsLoadedHandler(UserBoats boats);
	public event UserBoatsLoadedHandler UserBoatsLoadedEvent;
	
	public delegate void FriendAddedHandler(string name);
	public event FriendAddedHandler FriendAddedEvent;

	public delegate void FacebookFriendsDataReceivedHandler();
	/// <summary>
	/// Like several chat and player events further down, this name lacks the Event suffix, and its
	/// Fire method is FireFacebookFriendsDataReceived.
	/// </summary>
	public event FacebookFriendsDataReceivedHandler FacebookFriendsDataReceived;

	public delegate void FriendshipConnectionRefreshedHandler();
	public event FriendshipConnectionRefreshedHandler FriendshipConnectionRefreshedEvent;

	public delegate void FriendshipAllianceRefreshedHandler();
	public event FriendshipAllianceRefreshedHandler FriendshipAllianceRefreshedEvent;

	public delegate void FriendshipRefreshedHandler();
	public event FriendshipRefreshedHandler FriendshipRefreshedEvent;

	/// <summary>
	/// The texture object is shared by reference with every listener, so changes one listener makes
	/// to it are visible to the others.
	/// </summary>
	public delegate void FriendFacebookPictureReceivedHandler(string name, Texture2D texture);
	public event FriendFacebookPictureReceivedHandler FriendFacebookPictureReceived;

	public delegate void RefreshFriendListHandler();
	public event RefreshFriendListHandler RefreshFriendListEvent;

	public delegate void FactionDataLoadedHandler();
	public event FactionDataLoadedHandler FactionDataLoadedEvent;

	public delegate void BoatGiftRewardClaimedHandler(string giftId, int goldBonus, int manaBonus);
	public event BoatGiftRewardClaimedHandler BoatGiftRewardClaimedEvent;

	public delegate void BoatGiftCreatedHandler(string giftId, string friendId);
	public event BoatGiftCreatedHandler BoatGiftCreatedEvent;

	public delegate void RefreshKoaluBoardHandler();
	public event RefreshKoaluBoardHandler RefreshKoaluBoardEvent;

	/// <summary>
	/// The opponent, league number, combat id string and campaign level object travel together in
	/// one call, so listeners get a consistent set without reading them from elsewhere.
	/// </summary>
	public delegate void SingleOpponentLoadedHandler(User opp, int league, string combatId, RandomCampainLevel rcl);
	public event SingleOpponentLoadedHandler SingleOpponentLoadedEvent;

	public delegate void ChangeBoatPositionRequestHandler(string id, int cellindex);
	public event ChangeBoatPositionRequestHandler ChangeBoatPositionRequestEvent;

	public delegate void ChangeBoatPositionGrantedHandler(string id, int cellindex);
	public event ChangeBoatPositionGrantedHandler ChangeBoatPositionGrantedEvent;

	public delegate void ZoomChangedHandler(float delta);
	public event ZoomChangedHandler ZoomChangedEvent;

	public delegate void ZoomSmoothChangedHandler(float delta);
	public event ZoomSmoothChangedHandler ZoomSmoothChangedEvent;

	/// <summary>
	/// These defaults apply only when the delegate is invoked directly. A listener method must
	/// still declare all four parameters, and FireFocusCameraOnPointEvent passes every value
	/// explicitly.
	/// </summary>
	public delegate void FocusCameraOnPointHandler(Vector3 point, bool center = false, bool halfZoom = false, bool noZoom = false);
	public event FocusCameraOnPointHandler FocusCameraOnPointEvent;

	public delegate void BuildingSelectedHandler(Affectable aff);
	public event BuildingSelectedHandler BuildingSelectedEvent;

	public delegate void TransformationChangedHandler();
	public event TransformationChangedHandler TransformationChangedEvent;

	public delegate void ActiveMissionReceivedHandler();
	public event ActiveMissionReceivedHandler ActiveMissionReceivedEvent;

	/// <summary>
	/// The date arrives as a string and is not parsed here. When a sender leaves it out, the Fire
	/// methods below substitute an empty string, not null.
	/// </summary>
	public delegate void ActionChatReceivedHandler(string action, string data, string date);
	public event ActionChatReceivedHandler ActionChatReceived;

	public delegate void ChatReceivedHandler(string name, string message, string date);
	public event ChatReceivedHandler ChatReceived;

	public delegate void UserConnectedHandler(string name, string date);
	public event UserConnectedHandler UserConnected;

	public delegate void UserDisconnectedHandler(string name, string date);
	public event UserDisconnectedHandler UserDisconnected;

	public delegate void AllianceChangedHandler();
	public event AllianceChangedHandler AllianceChangedEvent;

	public delegate void PlayerXPChangedHandler(int xp);
	public event PlayerXPChangedHandler PlayerXPChanged;

	public delegate void PlayerPRChangedHandler(int pr);
	public event PlayerPRChangedHandler PlayerPRChanged;

	public delegate void PlayerLevelChangedHandler(int level);
	public event PlayerLevelChangedHandler PlayerLevelChanged;
	
	public delegate void PlayerRankChangedHandler(int rank);
	public event PlayerRankChangedHandler PlayerRankChanged;

	public delegate void DisplayXPWonHandler(int xp);
	public event DisplayXPWonHandler DisplayXPWon;

	/// <summary>
	/// Server errors and server messages share the same int and string shape but are separate
	/// events, so a listener registered on one never sees the other. The int is named errorId in
	/// both.
	/// </summary>
	public delegate void ServerErrorReceivedHandler(int errorId, string message);
	public event ServerErrorReceivedHandler ServerErrorReceivedEvent;

	public delegate void ServerMessageReceivedHandler(int errorId, string message);
	public event ServerMessageReceivedHandler ServerMessageReceivedEvent;

	public delegate void UserDisplayNameChangedHandler(string name);
	public event UserDisplayNameChangedHandler UserDisplayNameChangedEvent;

	public delegate void IslandRefreshedHandler();
	public event IslandRefreshedHandler IslandRefreshedEvent;
	
	/// <summary>
	/// Backing field for instance. Only Awake writes it, and only while it is still null, so the
	/// first Events component to wake keeps the slot.
	/// </summary>
	private static Events mInst;
	
	/// <summary>
	/// Returns null until some Events component has run Awake. Code that runs earlier, such as
	/// another component's Awake, would fail when it tries to subscribe or fire through it.
	/// </summary>
	public static Events instance
	{
		get{
			return mInst;
		}
	}
	
	
	
	/// <summary>
	/// A later Events component leaves mInst unchanged. It is then not reachable through instance,
	/// though its own events can still be used by code holding a direct reference to it.
	/// </summary>
	void Awake ()
	{
		if(mInst == null) {
			mInst = this;
		}
		
		// This runs for every Events component, not only the one stored in mInst, and keeps its
		// GameObject alive across scene loads. Subscriptions therefore outlive the scene that made
		// them unless listeners remove themselves with -=.
		DontDestroyOnLoad(this);
	}

	
	/// <summary>
	/// Every Fire method has this shape. If the event has at least one handler, all of them run in
	/// the order they were added, on the calling thread, before the method returns. With no
	/// handlers the field is null and the call does nothing.
	/// </summary>
	public void FireJoinedRoomEvent()
	{
		if (JoinedRoomEvent != null) {
			JoinedRoomEvent();
		}
	}
	/// <summary>
	/// Because handlers run one after another, an exception thrown by one stops the rest and
	/// propagates out of this Fire call to its sender.
	/// </summary>
	public void FireSelectionChangedEvent(KoaluUnit newSelected)
	{
		if (SelectionChangedEvent != null) {
			SelectionChangedEvent(newSelected);
		}
	}
	/// <summary>
	/// Firing a request neither waits for nor returns an answer. A granted or refused event follows
	/// only when other code calls the matching Fire method.
	/// </summary>
	public void FireAffectationRequestEvent(KoaluUnit koalu, Affectable affectable)
	{
		
		if (AffectationRequestEvent != null) {
			AffectationRequestEvent(koalu, affectable);
		}
		
	}
	public void FireUnaffectationRequestEvent(KoaluUnit koalu)
	{
		
		if (UnaffectationRequestEvent != null) {
			UnaffectationRequestEvent(koalu);
		}
		
	}
	/// <summary>
	/// Granted and refused answers arrive through separate methods with the same arguments, so a
	/// listener that needs both outcomes must subscribe to both events.
	/// </summary>
	public void FireAffectationGrantedEvent(KoaluUnit koalu, Affectable affectable)
	{
		if (AffectationGrantedEvent != null) {
			AffectationGrantedEvent(koalu, affectable);
		}
	}
	public void FireAffectationRefusedEvent(KoaluUnit koalu, Affectable affectable)
	{
		if (AffectationRefusedEvent != null) {
			AffectationRefusedEvent(koalu, affectable);
		}
	}
	public void FireUnaffectationGrantedEvent(KoaluUnit koalu)
	{
		if (UnaffectationGrantedEvent != null) {
			UnaffectationGrantedEvent(koalu);
		}
	}
	/// <summary>
	/// No data travels with this event, so anything listeners need must already be stored elsewhere
	/// before it is called.
	/// </summary>
	public void FireOutcomeReceiveEvent()
	{
		if (OutcomeReceiveEvent != null) {
			OutcomeReceiveEvent();
		}
	}
	public void FireRouletteReceiveEvent(string content, int idRoulette)
	{
		if (RouletteReceiveEvent != null) {
			RouletteReceiveEvent(content, idRoulette);
		}
	}
	public void FireCombatBoatPromotedEvent(string id)
	{
		if(CombatBoatPromotedEvent != null) {
			CombatBoatPromotedEvent(id);
		}
	}
	public void FireBattleStartEvent()
	{
		if (BattleStartEvent != null) {
			BattleStartEvent();
		}
	}
	public void FireReloadSniperEvent(TeamLayerManager.Hostility team)
	{
		if (ReloadSniperEvent != null) {
			ReloadSniperEvent(team);
		}
	}
	public void FireSelectPlayerShipEvent(Ship ship)
	{
		if (SelectPlayerShipEvent != null) {
			SelectPlayerShipEvent(ship);
		}
	}
	public void FireShipRemovedEvent (Ship ship)
	{
		if (ShipRemovedEvent != null) {
			ShipRemovedEvent (ship);
		}
	}
	public void FireShipPositionedEvent(Ship ship)
	{
		if (ShipPositionedEvent != null) {
			ShipPositionedEvent(ship);
		}
	}
	/// <summary>
	/// Raises ShipSunk, whose name differs from this method's by the missing Event suffix.
	/// </summary>
	public void FireShipSunkEvent(Ship ship)
	{
		if (ShipSunk != null) {
			ShipSunk(ship);
		}
	}
	public void FireEnergyChangedEvent(KoaluUnit koalu, float newValue)
	{
		if (EnergyChangedEvent != null) {
			EnergyChangedEvent(koalu, newValue);
		}
	}
	public void FireChangeKoaluEnergyBonusRequestEvent(string peonId, int deltaBonusEnergy)
	{
		if (ChangeKoaluEnergyBonusRequestEvent != null) {
			ChangeKoaluEnergyBonusRequestEvent(peonId, deltaBonusEnergy);
		}
	}
	/// <summary>
	/// Listeners receive the resulting value for the peon id rather than a change. Applying it
	/// twice gives the same result, whereas applying the request's delta twice would not.
	/// </summary>
	public void FireChangeKoaluEnergyBonusGrantedEvent(string peonId, int newBonusEnergy)
	{
		if (ChangeKoaluEnergyBonusGrantedEvent != null) {
			ChangeKoaluEnergyBonusGrantedEvent(peonId, newBonusEnergy);
		}
	}
	public void FireCreatePeasantEvent(Peasant p)
	{
		if (CreatePeasantEvent != null) {
			CreatePeasantEvent(p);
		}
	}
	/// <summary>
	/// The level is forwarded untouched and is not range-checked here.
	/// </summary>
	public void FireRefreshBuildingsDisplayEvent(int level)
	{
		if (RefreshBuildingsDisplayEvent != null) {
			RefreshBuildingsDisplayEvent(level);
		}
	}
	public void FireRefreshBuoyDisplayEvent()
	{
		if (RefreshBuoyDisplayEvent != null) {
			RefreshBuoyDisplayEvent();
		}
	}
	public void FireOngletChangedEvent()
	{
		if (OngletChangedEvent != null) {
			OngletChangedEvent();
		}
	}
	/// <summary>
	/// Start and stop dragging are separate events with no pairing check. A stop without a start,
	/// or two starts in a row, each simply reach their listeners.
	/// </summary>
	public void FireStartDragEnvironmentEvent()
	{
		if (StartDragEnvironmentEvent != null) {
			StartDragEnvironmentEvent();
		}
	}
	public void FireStopDragEnvironmentEvent()
	{
		if (StopDragEnvironmentEvent != null) {
			StopDragEnvironmentEvent();
		}
	}
	public void FireRefillKoaluEnergyRequestEvent(KoaluUnit koalu)
	{
		if (RefillKoaluEnergyRequestEvent != null) {
			RefillKoaluEnergyRequestEvent(koalu);
		}
	}
	public void FireKoaluConsumeEnergyBonusRequestEvent(string id)
	{
		if (KoaluConsumeEnergyBonusRequestEvent != null) {
			KoaluConsumeEnergyBonusRequestEvent(id);
		}
	}
	public void FireSetKoaluEnergyGrantedEvent(KoaluUnit koalu, int energy)
	{
		if (SetKoaluEnergyGrantedEvent != null) {
			SetKoaluEnergyGrantedEvent(koalu, energy);
		}
	}
	/// <summary>
	/// One event carries both activation and deactivation for the given affectable, distinguished
	/// only by the active flag.
	/// </summary>
	public void FireActiveKoaluFeverEvent(Affectable affectable, bool active)
	{
		if (ActiveKoaluFeverEvent != null) {
			ActiveKoaluFeverEvent(affectable, active);
		}
	}
	public void FireCloseOnDragEvent()
	{
		if (CloseOnDragEvent != null) {
			CloseOnDragEvent();
		}
	}
	public void FireBirdDropedDiamondEvent(string id, int diamondCount)
	{
		if (BirdDropedDiamondEvent != null) {
			BirdDropedDiamondEvent(id, diamondCount);
		}
	}
	/// <summary>
	/// resource is a free string and count an int, neither validated here, so listeners must handle
	/// unknown resource names and any count, including zero or negative values.
	/// </summary>
	public void FireFishermanGotSomethingEvent(string id, string resource, int count)
	{
		if (FishermanGotSomethingEvent != null) {
			FishermanGotSomethingEvent(id, resource, count);
		}
	}
	public void FireSetMovingCollidersEvent(bool onOff)
	{
		if (SetMovingCollidersEvent != null) {
			SetMovingCollidersEvent(onOff);
		}
	}
	public void FireRefreshBoatSailsEvent()
	{
		if (RefreshBoatSailsEvent != null) {
			RefreshBoatSailsEvent();
		}
	}
	public void FireAlliancePropertiesChangedEvent()
	{
		if (AlliancePropertiesChangedEvent != null) {
			AlliancePropertiesChangedEvent();
		}
	}
	public void FireUserFactionChangedEvent()
	{
		if (UserFactionChangedEvent != null) {
			UserFactionChangedEvent();
		}
	}
	public void FirePowerGridChangedEvent()
	{
		if (PowerGridChangedEvent != null) {
			PowerGridChangedEvent();
		}
	}
	public void FireDisableGatherButtonEvent()
	{
		if (DisableGatherButtonEvent != null) {
			DisableGatherButtonEvent();
		}
	}
	public void FireIslandReadyEvent() 
	{
		if (IslandReadyEvent != null) {
			IslandReadyEvent();
		}
	}
	public void FireBoatsReadyEvent() 
	{
		if (BoatsReadyEvent != null) {
			BoatsReadyEvent();
		}
	}
	/// <summary>
	/// Only the boat type string is passed, not the created object, so listeners needing the
	/// instance must look it up themselves.
	/// </summary>
	public void FireShipCreatedEvent(string boatType)
	{
		if (ShipCreatedEvent != null) {
			ShipCreatedEvent(boatType);
		}
	}
	public void FireIslandPropertiesReadyEvent()
	{
		if (IslandPropertiesReadyEvent != null) {
			IslandPropertiesReadyEvent();
		}
	}
	public void FireRefreshBuildingUIEvent(Affectable affectable)
	{
		if (RefreshBuildingUIEvent != null) {
			RefreshBuildingUIEvent(affectable);
		}
	}
	public void FireRefreshResourceDisplayEvent()
	{
		if (RefreshResourceDisplayEvent != null) {
			RefreshResourceDisplayEvent();
		}
	}
	/// <summary>
	/// As with the moving-colliders event, the same event shows and hides life bars depending on
	/// onOff.
	/// </summary>
	public void FireShowLifeBarsEvent(bool onOff)
	{
		if (ShowLifeBarsEvent != null) {
			ShowLifeBarsEvent(onOff);
		}
	}
	public void FireShieldTimeChangedEvent()
	{
		if (ShieldTimeChangedEvent != null) {
			ShieldTimeChangedEvent();
		}
	}
	public void FireBonusMedalsChangedEvent(int medals)
	{
		if (BonusMedalsChangedEvent != null) {
			BonusMedalsChangedEvent(medals);
		}
	}
	public void FirePlayEnergyRoutineEvent()
	{
		if (PlayEnergyRoutineEvent != null) {
			PlayEnergyRoutineEvent();
		}
	}
	public void FirePlayEnergyOnPauseEvent()
	{
		if (PlayEnergyOnPauseEvent != null) {
			PlayEnergyOnPauseEvent();
		}
	}
	public void FireCurrentTaskChangedEvent(Affectable affectable)
	{
		if (CurrentTaskChangedEvent != null) {
			CurrentTaskChangedEvent(affectable);
		}
	}
	public void FireCancelResearchRequestEvent(Affectable affectable)
	{
		if (CancelResearchRequestEvent != null) {
			CancelResearchRequestEvent(affectable);
		}
	}
	public void FireCancelResearchGrantedEvent(Research res)
	{
		if (CancelResearchGrantedEvent != null) {
			CancelResearchGrantedEvent(res);
		}
	}
	
	/// <summary>
	/// The cost is passed along without any check against the player's diamonds, so any such check
	/// belongs to a listener.
	/// </summary>
	public void FireBoostProdRequestEvent(Affectable affectable, float toProd, int diamondCost)
	{
		if (BoostProdRequestEvent != null) {
			BoostProdRequestEvent(affectable, toProd, diamondCost);
		}
	}
	
	public void FireBoostProdGrantedEvent(Research res, float toProd)
	{
		if (BoostProdGrantedEvent != null) {
			BoostProdGrantedEvent(res, toProd);
		}
	}
	
	public void FireLaunchResearchRequestEvent(Affectable aff, Research research)
	{
		if (LaunchResearchRequestEvent != null) {
			LaunchResearchRequestEvent(aff, research);
		}
	}
	
	public void FireLaunchResearchQueueRequestEvent(Affectable aff, Research research)
	{
		if (LaunchResearchQueueRequestEvent != null) {
			LaunchResearchQueueRequestEvent(aff, research);
		}
	}
	
	/// <summary>
	/// Launch, cancel, boost and complete each have their own request and granted events. A
	/// research object passed here is the same reference listeners may already hold from earlier
	/// events.
	/// </summary>
	public void FireLaunchResearchGrantedEvent(Research research)
	{
		if (LaunchResearchGrantedEvent != null) {
			LaunchResearchGrantedEvent(research);
		}
	}
	
	public void FireCompleteResearchRequestEvent(Research research)
	{
		if (CompleteResearchRequestEvent != null) {
			CompleteResearchRequestEvent(research);
		}
	}
	
	public void FireCompleteResearchGrantedEvent(Research research)
	{
		if (CompleteResearchGrantedEvent != null) {
			CompleteResearchGrantedEvent(research);
		}
	}
	
	public void FireShopItemQuantityModifiedEvent(string id, int newQuantity)
	{
		if (ShopItemQuantityModifiedEvent != null) {
			ShopItemQuantityModifiedEvent(id, newQuantity);
		}
	}

	public void FireAddBoatToHarbourEvent(string id)
	{
		if (AddBoatToHarbourEvent != null) {
			AddBoatToHarbourEvent (id);
		}
	}
	public void FireBoatGridRefreshedEvent()
	{
		if (BoatGridRefreshedEvent != null) {
			BoatGridRefreshedEvent ();
		}
	}
	public void FireRefreshBoatGridEvent(bool fireRefreshed)
	{
		if (RefreshBoatGridEvent != null) {
			RefreshBoatGridEvent ( fireRefreshed);
		}
	}
	public void FireBoatNameChangedEvent(string id)
	{
		if (BoatNameChangedEvent != null) {
			BoatNameChangedEvent (id);
		}
	}
	/// <summary>
	/// Unlike most boat events, which pass a string id, this one passes the GameObject itself.
	/// </summary>
	public void FireBoatRemovedEvent(GameObject boat)
	{
		if (BoatRemovedEvent != null) {
			BoatRemovedEvent (boat);
		}
	}
	public void FireBoatRepairedEvent(string id)
	{
		if (BoatRepairedEvent != null) {
			BoatRepairedEvent (id);
		}
	}
	public void FireShipAbandonedEvent(string id)
	{
		if (ShipAbandonedEvent != null) {
			ShipAbandonedEvent (id);
		}
	}
	/// <summary>
	/// Forwards the caller's list reference unchanged, so every listener and the caller share the
	/// same instance.
	/// </summary>
	public void FireOpponentsLoadedEvent(List<User> opps)
	{
		if (OpponentsLoadedEvent != null) {
			OpponentsLoadedEvent (opps);
		}
	}
	public void FireCombatLoadedEvent(Combat combat)
	{
		if (CombatLoadedEvent != null) {
			CombatLoadedEvent (combat);
		}
	}
	public void FireUserBoatsLoadedEvent(UserBoats boats)
	{
		if (UserBoatsLoadedEvent != null) {
			UserBoatsLoadedEvent (boats);
		}
	}
	public void FireFriendAddedEvent(string name)
	{
		if (FriendAddedEvent != null) {
			FriendAddedEvent (name);
		}
	}

	public void FireFacebookFriendsDataReceived()
	{
		if (FacebookFriendsDataReceived != null) {
			FacebookFriendsDataReceived ();
		}
	}

	public void FireFriendshipConnectionRefreshedEvent()
	{
		if (FriendshipConnectionRefreshedEvent != null) {
			FriendshipConnectionRefreshedEvent ();
		}
	}
	public void FireFriendshipAllianceRefreshedEvent()
	{
		if (FriendshipAllianceRefreshedEvent != null) {
			FriendshipAllianceRefreshedEvent ();
		}
	}
	public void FireFriendshipRefreshedEvent()
	{
		if (FriendshipRefreshedEvent != null) {
			FriendshipRefreshedEvent ();
		}
	}
	/// <summary>
	/// The name and texture are forwarded as given, and the texture is not copied.
	/// </summary>
	public void FireFriendFacebookPictureReceived(string name, Texture2D texture)
	{
		if (FriendFacebookPictureReceived != null) {
			FriendFacebookPictureReceived (name, texture);
		}
	}
	public void FireRefreshFriendListEvent ()
	{
		if (RefreshFriendListEvent != null) {
			RefreshFriendListEvent ();
		}
	}
	public void FireFactionDataLoadedEvent()
	{
		if (FactionDataLoadedEvent != null) {
			FactionDataLoadedEvent ();
		}
	}
	/// <summary>
	/// Gold and mana bonuses are plain ints forwarded as given; they are not added to any balance
	/// here.
	/// </summary>
	public void FireBoatGiftRewardClaimedEvent(string giftId, int goldBonus, int manaBonus)
	{
		if (BoatGiftRewardClaimedEvent != null) {
			BoatGiftRewardClaimedEvent (giftId, goldBonus, manaBonus);
		}
	}
	public void FireBoatGiftCreatedEvent(string giftId, string friendId)
	{
		if (BoatGiftCreatedEvent != null) {
			BoatGiftCreatedEvent (giftId, friendId);
		}
	}
	public void FireRefreshKoaluBoardEvent()
	{
		if (RefreshKoaluBoardEvent != null) {
			RefreshKoaluBoardEvent ();
		}
	}
	public void FireSingleOpponentLoadedEvent(User opp, int league, string combatId, RandomCampainLevel rcl)
	{
		if (SingleOpponentLoadedEvent != null) {
			SingleOpponentLoadedEvent (opp, league, combatId, rcl);
		}
	}
	/// <summary>
	/// A position request and its grant carry the same id and cellindex pair. This class does not
	/// check that a granted cell matches the requested one.
	/// </summary>
	public void FireChangeBoatPositionRequestEvent(string id, int cellindex)
	{
		if (ChangeBoatPositionRequestEvent != null) {
			ChangeBoatPositionRequestEvent (id, cellindex);
		}
	}
	public void FireChangeBoatPositionGrantedEvent(string id, int cellindex)
	{
		if (ChangeBoatPositionGrantedEvent != null) {
			ChangeBoatPositionGrantedEvent (id, cellindex);
		}
	}
	/// <summary>
	/// Immediate and smooth zoom changes are separate events carrying the same float delta, so a
	/// camera listener must subscribe to both to see every zoom change.
	/// </summary>
	public void FireZoomChangedEvent(float delta)
	{
		if (ZoomChangedEvent != null) {
			ZoomChangedEvent( delta );
		}
	}
	public void FireZoomSmoothChangedEvent(float delta)
	{
		if (ZoomSmoothChangedEvent != null) {
			ZoomSmoothChangedEvent( delta );
		}
	}
	/// <summary>
	/// The optional flags default to false here and are passed through explicitly, so listeners
	/// always receive all four values.
	/// </summary>
	public void FireFocusCameraOnPointEvent(Vector3 point, bool center = false, bool halfZoom = false, bool noZoom = false)
	{
		if (FocusCameraOnPointEvent != null) {
			FocusCameraOnPointEvent(point, center, halfZoom, noZoom);
		}
	}
	public void FireBuildingSelectedEvent(Affectable aff)
	{
		if (BuildingSelectedEvent != null) {
			BuildingSelectedEvent( aff );
		}
	}
	public void FireTransformationChangedEvent()
	{
		if (TransformationChangedEvent != null) {
			TransformationChangedEvent ();
		}
	}
	public void FireActiveMissionReceivedEvent()
	{
		if (ActiveMissionReceivedEvent != null) {
			ActiveMissionReceivedEvent ();
		}
	}
	/// <summary>
	/// When the caller omits date, listeners receive an empty string. The same holds for
	/// FireChatReceived, FireUserConnected and FireUserDisconnected below.
	/// </summary>
	public void FireActionChatReceived(string action, string data, string date="")
	{
		if (ActionChatReceived != null) {
			ActionChatReceived(action, data, date);
		}
	}
	public void FireChatReceived(string name, string message, string date="")
	{
		if (ChatReceived != null) {
			ChatReceived(name, message, date);
		}
	}
	public void FireUserConnected(string name, string date="")
	{
		if (UserConnected != null) {
			UserConnected (name, date);
		}
	}
	public void FireUserDisconnected(string name, string date="")
	{
		if (UserDisconnected != null) {
			UserDisconnected (name, date);
		}
	}
	public void FireAllianceChangedEvent()
	{
		if (AllianceChangedEvent != null) {
			AllianceChangedEvent ();
		}
	}
	/// <summary>
	/// XP, PR, level and rank each have their own event carrying the new int. Raising one does not
	/// raise the others, so a sender that changes several must fire each of them.
	/// </summary>
	public void FirePlayerXPChanged(int xp)
	{
		if (PlayerXPChanged != null) {
			PlayerXPChanged (xp);
		}
	}
	public void FirePlayerPRChanged(int pr)
	{
		if (PlayerPRChanged != null) {
			PlayerPRChanged (pr);
		}
	}
	public void FirePlayerLevelChanged(int level)
	{
		if (PlayerLevelChanged != null) {
			PlayerLevelChanged (level);
		}
	}
	public void FirePlayerRankChanged(int rank)
	{
		if (PlayerRankChanged != null) {
			PlayerRankChanged(rank);
		}
	}
	/// <summary>
	/// DisplayXPWon is independent of PlayerXPChanged. Firing one does not fire the other, even
	/// when both describe the same gain.
	/// </summary>
	public void FireDisplayXPWon(int xp)
	{
		if (DisplayXPWon != null) {
			DisplayXPWon(xp);
		}
	}
	/// <summary>
	/// errorId and message are forwarded unchanged, with no lookup or localization done here.
	/// </summary>
	public void FireServerErrorReceivedEvent(int errorId, string message)
	{
		if (ServerErrorReceivedEvent != null) {
			ServerErrorReceivedEvent(errorId, message);
		}
	}
	public void FireServerMessageReceivedEvent(int errorId, string message)
	{
		if (ServerMessageReceivedEvent != null) {
			ServerMessageReceivedEvent(errorId, message);
		}
	}
	/// <summary>
	/// Only the new name is passed; the previous name is not, so listeners that need it must have
	/// kept their own copy.
	/// </summary>
	public void FireUserDisplayNameChangedEvent(string name)
	{
		if (UserDisplayNameChangedEvent != null) {
			UserDisplayNameChangedEvent(name);
		}
	}
	/// <summary>
	/// IslandRefreshedEvent is separate from IslandReadyEvent and IslandPropertiesReadyEvent.
	/// Raising it reaches only handlers added to this event.
	/// </summary>
	public void FireIslandRefreshedEvent()
	{
		if (IslandRefreshedEvent != null) {
			IslandRefreshedEvent();
		}
	}

}
