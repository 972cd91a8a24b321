using System;
using System.Collections.Generic;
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
	// The action's details, as text (an ItemBought holds the item id then the quantity).
	public List<string> actionValues = new List<string>();
	// Seconds from the session's start.
	public float time;

	// An action made by the tool itself (the boards rebuild one from its name to show it).
	public ActionSession()
	{
	}

	/// <summary>
	/// An entry of a session's "actions" array; its "action" property holds the action's name.
	/// </summary>
	public ActionSession(DatabaseObject dbo)
	{
		this.action = (Actions)Enum.Parse(typeof(Actions), dbo.GetString("action"));
		this.time = dbo.GetFloat("time", 0f);
		DatabaseArray values = dbo.GetArray("actionValues");
		for (int i = 0; values != null && i < values.Count; i++) {
			this.actionValues.Add(values.GetString(i));
		}
	}
}
