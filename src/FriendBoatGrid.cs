using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The slot of the battle grid that holds the boat a friend lent for this fight (a
/// MoveableGridElement child), with the gift it comes from.
/// </summary>
public class FriendBoatGrid : MonoBehaviour
{
	public static FriendBoatGrid instance;

	// The friend's gift the boat comes from; null when no boat is lent.
	public BoatGift actualBoatGift;

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	public MoveableGridElement getMGE()
	{
		return GetComponentInChildren<MoveableGridElement>();
	}

	// The player steps through the lent ships he may use; friendBoatController shows who lent the
	// one shown.
	public FriendBoatController friendBoatController;
	private int index;

	void Start()
	{
		showGift(0);
	}

	public void nextFriend()
	{
		showGift(index + 1);
	}

	public void previousFriend()
	{
		showGift(index - 1);
	}

	// The ships usable now: a friend's ship that is afloat and has not fought yet, or any ship of
	// an alliance member (as FriendBoatController counts them). Steps wrap around; with no usable
	// ship none is lent.
	void showGift(int newIndex)
	{
		List<BoatGift> gifts = Player.instance.giftsFromMyFriends.FindAll(c => (c.ship.alive && !c.combatDone && SocialManager.instance.friendships.Exists(d => d.friendId.Equals(c.giverUserId)))
			|| (AllianceManager.instance.playerHasAnAlliance() && AllianceManager.instance.alliance.players.Exists(d => d.Equals(c.giverUserId))));
		if (gifts.Count == 0) {
			actualBoatGift = null;
			return;
		}
		index = ((newIndex % gifts.Count) + gifts.Count) % gifts.Count;
		actualBoatGift = gifts[index];
		friendBoatController.changeFriendInfo(actualBoatGift);
	}
}
