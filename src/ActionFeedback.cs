/*
 * Holds Inspector-set references to a UI Text and a FollowObject46, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionFeedback : MonoBehaviour {

	public Text text;
	public FollowObject46 ftn;
}
