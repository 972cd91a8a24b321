using System;
using PlayerIOClient;

/// <summary>
/// One action a player did during a session (a purchase, a fight, a bird killed...).
/// </summary>
public class ActionSession
{
	/// <summary>
	/// The documents store the action by its name, so the names must not change (the analytics
	/// boards also parse them back with Enum.Parse).
	/// </summary>
	public enum Actions
	{
		Connection,
		SceneLoading,
		FinishTutoStep,
		Combat,
		Campain,
		RandomBattle,
		Duel,
		hasBeenAttacked,
		BoatLost,
		BoatAbandon,
		BoatRez,
		BoatNameChanged,
		boatGifted,
		giftRequested,
		BreakRoad,
		BirdKill,
		FishermanClicked,
		VisitorBoatDestroyed,
		IslandLevelUp,
		KingLevelUp,
		WarehouseIsFull,
		ResearchStart,
		ResearchFinished,
		ResearchBought,
		ResearchInstantBought,
		ResearchResourcesBought,
		ResearchBoost,
		WorkerBought,
		WorkerBoost,
		WorkerRename,
		CanBought,
		LifeguardBought,
		ShieldBought,
		MedalsBought,
		ItemBought,
		bundleDisplayed,
		bundleBought,
		HelpPlayAd,
		missionFinished,
		AddFriend,
		VisitFriend,
		facebookConnection,
		facebookShare
	}

	public Actions action;

	/// <summary>
	/// An entry of a session's "actions" array; its "action" property holds the action's name.
	/// </summary>
	public ActionSession(DatabaseObject dbo)
	{
		this.action = (Actions)Enum.Parse(typeof(Actions), dbo.GetString("action"));
	}
}
