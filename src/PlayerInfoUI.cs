using UnityEngine;

/// <summary>
/// The player's info panel of the island; its boat badge tells that something new is in the fleet.
/// </summary>
public class PlayerInfoUI : MonoBehaviour
{
	public static PlayerInfoUI instance;

	public GameObject notificationBoat;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	public void checkNotificationBoat(bool isActive)
	{
		notificationBoat.SetActive(isActive);
	}
}
