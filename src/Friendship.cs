using System;
using UnityEngine;
using PlayerIOClient;

/// <summary>
/// A friend of the player (playerId): a row of the Friendships table. The friend's connection
/// times, alliance and its flag are not stored in the row: ServerManager fills them from the friend's
/// user record and alliance (refreshFriendshipConnection).
/// </summary>
public class Friendship
{
	public string playerId;
	public string friendId;
	public string friendDisplayName;
	// "fb" followed by the friend's Facebook id, empty when he did not link Facebook.
	public string friendFacebookId = string.Empty;
	// The friend has the player among his friends too.
	public bool mutual;

	public DateTime lastConnection;
	public DateTime lastDeconnection;
	// The friend's alliance, empty when he has none. A fully transparent colour (the default) means
	// no alliance colour; pictoIndex < 0 no flag.
	public string allianceId = string.Empty;
	public Color allianceColor;
	public int pictoIndex = -1;

	public Friendship()
	{
	}

	public Friendship(DatabaseObject dbo)
	{
		playerId = dbo.GetString("playerId");
		friendId = dbo.GetString("friendId");
		friendDisplayName = dbo.GetString("friendDisplayName", string.Empty);
		friendFacebookId = dbo.GetString("friendFacebookId", string.Empty);
		mutual = dbo.GetBool("mutual", false);
	}
}
