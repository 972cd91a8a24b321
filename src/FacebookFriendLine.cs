using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A Facebook friend of the player who plays the game, in the add-friend screen: his name, and
/// whether he is already a friend in the game.
/// </summary>
public class FacebookFriendLine : MonoBehaviour
{
	public string facebookId;
	public Text friendName;
	public GameObject alreadyFriendObject;
	public GameObject addButton;

	public void init(string fbId, string name, bool alreadyFriend)
	{
		facebookId = fbId;
		friendName.text = name;
		alreadyFriendObject.SetActive(alreadyFriend);
		addButton.SetActive(!alreadyFriend);
	}
}
