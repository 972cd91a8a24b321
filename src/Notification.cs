using System;
using UnityEngine;
using PlayerIOClient;

/// <summary>
/// A notice shown to the player, identified by its type ("GOLDReceived", "MANAReceived", ...),
/// with the data that goes with it. It counts as new until the player opens it.
/// </summary>
public class Notification
{
	public string typeId;
	public string data;
	public bool opened;

	public Notification(string typeId, string data)
	{
		this.typeId = typeId;
		this.data = data;
	}

	/// <summary>
	/// A row of the Notifications table: typeId is one of NotificationManager.NotificationType.
	/// </summary>
	public Notification(DatabaseObject dbo) : this(dbo.GetString("typeId"), dbo.GetString("data", string.Empty))
	{
		opened = dbo.GetBool("opened", false);
	}
}
