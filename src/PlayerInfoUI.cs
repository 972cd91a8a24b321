using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's info panel of the island; its boat badge tells that something new is in the fleet,
/// its hero badge that the hero has medals to spend on his spells.
/// </summary>
public class PlayerInfoUI : MonoBehaviour
{
	public static PlayerInfoUI instance;

	public GameObject notificationBoat;
	public GameObject notificationLevel;
	// The cup of the player's league.
	public Image leagueCup;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
	}

	public void changeCurrentLeaguePlayer(int leagueId)
	{
		leagueCup.sprite = GUIContentManager.instance.getCupSprites(leagueId);
	}

	public void checkNotificationBoat(bool isActive)
	{
		notificationBoat.SetActive(isActive);
	}

	public void checkNotificationLevel(bool isActive)
	{
		notificationLevel.SetActive(isActive);
	}

	/// <summary>
	/// The hero badge shows while medals are left: one a hero level, one more, and the bonus medals
	/// bought, less those spent (as the spell tree counts them).
	/// </summary>
	public void refreshMedalNotif()
	{
		Hero hero = Player.instance.hero;
		int left = hero.heroShip.level + 1 + Player.instance.userData.bonusMedals - hero.getPointSpent();
		checkNotificationLevel(left > 0);
	}
}
