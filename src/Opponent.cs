/*
 * Serializable opponent record; setUser stores the user and sets isBot when that user's id matches
 * the local player's own id.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Opponent
{
	public User user;
	public UserBoats boats;
	public int league;
	public bool ready;

	public string fromCombatId;
	public bool isBot = false;

	public double rank = -1;
	public RandomCampainLevel randomLevel = null;

	public void setUser(User user)
	{
		this.user = user;
		if (user.userId == Player.instance.userData.userId)
		{
			isBot = true;
		}
	}
}
