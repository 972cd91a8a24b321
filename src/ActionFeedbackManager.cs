using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Floating texts over the boats ("Critical", "Miss", "Dodged", "Block"...): shown in the boat's
/// HUD layer, following the boat's HUD anchor, and gone after feedbackDuration seconds.
/// </summary>
public class ActionFeedbackManager : MonoBehaviour
{
	public static ActionFeedbackManager instance;

	// The floating text: a Text in its children, and a FollowObject46 to follow the boat.
	public GameObject feedbackPrefab;
	public float feedbackDuration = 1.5f;

	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	// Gold shown when an enemy boat sinks, by Ship.ShipType number (the sunk boat's loot).
	public int[] goldByShipType = new int[0];

	/// <summary>
	/// "+gold" over a sunk enemy boat (where: its agent), in its HUD layer.
	/// </summary>
	public void callGoldFeedback(Ship.ShipType type, Transform where)
	{
		int gold = (int)type < goldByShipType.Length ? goldByShipType[(int)type] : 0;
		BoatUnit boat = where.parent != null ? where.parent.GetComponent<BoatUnit>() : null;
		HUDMaster46 hud = boat != null ? boat.hudMaster : null;
		if (gold <= 0 || hud == null || hud.manager == null)
			return;

		GameObject feedback = Instantiate(feedbackPrefab);
		feedback.transform.SetParent(hud.manager.HUDRoot);
		feedback.transform.localScale = Vector3.one;
		feedback.GetComponentInChildren<Text>().text = "+" + gold;
		FollowObject46 follow = feedback.GetComponent<FollowObject46>();
		if (follow != null) {
			follow.gameCamera = hud.manager.gameCamera;
			follow.canvas = hud.manager.rootFollowing;
			follow.followed = where;
		}
		Destroy(feedback, feedbackDuration);
	}

	/// <summary>
	/// A boat without a HUD shows no text.
	/// </summary>
	public void callFeedback(string text, CombatComponent boat)
	{
		HUDMaster46 hud = boat.boatUnit.hudMaster;
		if (hud == null || hud.manager == null)
			return;

		GameObject feedback = Instantiate(feedbackPrefab);
		feedback.transform.SetParent(hud.manager.HUDRoot);
		feedback.transform.localScale = Vector3.one;
		feedback.GetComponentInChildren<Text>().text = text;

		FollowObject46 follow = feedback.GetComponent<FollowObject46>();
		if (follow != null) {
			follow.gameCamera = hud.manager.gameCamera;
			follow.canvas = hud.manager.rootFollowing;
			follow.followed = hud.hudAnchor != null ? hud.hudAnchor : boat.transform;
		}

		Destroy(feedback, feedbackDuration);
	}
}
