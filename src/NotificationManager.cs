using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's notifications; those not opened yet make the count on the bottom bar.
/// </summary>
public class NotificationManager : MonoBehaviour
{
	// Kinds of notification the player can switch off one by one in the options, in the order of
	// the options' buttons. They are the kinds of push message the backend sends
	// (PushMessages.pushMessageTypes).
	public enum NotificationType { playerAttacked, friendGift, mailReceived }

	public static NotificationManager instance;

	public List<Notification> notifications = new List<Notification>();

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}
}
