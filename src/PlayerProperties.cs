using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's settings kept on the device (PlayerPrefs): the quick-connect account, the linked
/// Facebook id, notification and video choices, graphics quality, language, the changelog flag and
/// the alliance challenge scores last shown. Each save writes at once.
/// </summary>
public class PlayerProperties
{
	public string facebookId = string.Empty;

	// The simple account this device signs in with; empty when the device plays as its own user.
	public string quickConnectAccount = string.Empty;
	public string quickConnectPassword = string.Empty;
	// True on the device that created the account (it cannot unlink it).
	public bool mainQuickConnectDevice;

	public bool allowNotifications = true;
	public bool allowUnknownPeopleNotif = true;
	// One flag per NotificationManager.NotificationType, by its value.
	public bool[] allowSpecificNotifications;
	public bool enableEveryplay;

	public bool hasSeenChangelog;
	public int graphicsQualityIndex;
	// Language code ("EN", "FR"...), as the localisation and the server use it.
	public string language = string.Empty;

	// Alliance challenge whose scores are stored below; -1 when none was recorded yet.
	public int lastChallengeId = -1;
	// Score of each mission of that challenge, in the order setMissionScore got them. Three
	// missions make a challenge.
	public int[] missionScore = new int[3];

	// The player rated the game; otherwise the rate popup comes back after this many battles.
	public bool hasRatedTheApp;
	public int battleBeforeRatePopup;

	public PlayerProperties()
	{
		allowSpecificNotifications = new bool[Enum.GetValues(typeof(NotificationManager.NotificationType)).Length];
		for (int i = 0; i < allowSpecificNotifications.Length; i++) {
			allowSpecificNotifications[i] = true;
		}
	}

	public void load()
	{
		facebookId = PlayerPrefs.GetString("facebookId", facebookId);
		quickConnectAccount = PlayerPrefs.GetString("quickConnectAccount", quickConnectAccount);
		quickConnectPassword = PlayerPrefs.GetString("quickConnectPassword", quickConnectPassword);
		mainQuickConnectDevice = PlayerPrefs.GetInt("mainQuickConnectDevice", mainQuickConnectDevice ? 1 : 0) == 1;
		allowNotifications = PlayerPrefs.GetInt("allowNotifications", allowNotifications ? 1 : 0) == 1;
		allowUnknownPeopleNotif = PlayerPrefs.GetInt("allowUnknownPeopleNotif", allowUnknownPeopleNotif ? 1 : 0) == 1;
		for (int i = 0; i < allowSpecificNotifications.Length; i++) {
			allowSpecificNotifications[i] = PlayerPrefs.GetInt("allowSpecificNotification" + i, allowSpecificNotifications[i] ? 1 : 0) == 1;
		}
		enableEveryplay = PlayerPrefs.GetInt("enableEveryplay", enableEveryplay ? 1 : 0) == 1;
		hasSeenChangelog = PlayerPrefs.GetInt("hasSeenChangelog", hasSeenChangelog ? 1 : 0) == 1;
		graphicsQualityIndex = PlayerPrefs.GetInt("graphicsQualityIndex", QualitySettings.GetQualityLevel());
		language = PlayerPrefs.GetString("language", language);
		lastChallengeId = PlayerPrefs.GetInt("lastChallengeId", lastChallengeId);
		hasRatedTheApp = PlayerPrefs.GetInt("hasRatedTheApp", 0) == 1;
		battleBeforeRatePopup = PlayerPrefs.GetInt("battleBeforeRatePopup", battleBeforeRatePopup);
		string scores = PlayerPrefs.GetString("missionScore", string.Empty);
		if (!string.IsNullOrEmpty(scores)) {
			string[] parts = scores.Split(',');
			missionScore = new int[parts.Length];
			for (int i = 0; i < parts.Length; i++) {
				missionScore[i] = int.Parse(parts[i]);
			}
		}
	}

	public void saveQuickCOnnect(string account, string password, bool mainDevice)
	{
		quickConnectAccount = account;
		quickConnectPassword = password;
		mainQuickConnectDevice = mainDevice;
		PlayerPrefs.SetString("quickConnectAccount", account);
		PlayerPrefs.SetString("quickConnectPassword", password);
		PlayerPrefs.SetInt("mainQuickConnectDevice", mainDevice ? 1 : 0);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Forgets the account on this device only; the account itself stays for its other devices.
	/// </summary>
	public void unlinkQuickConnect()
	{
		saveQuickCOnnect(string.Empty, string.Empty, false);
	}

	public void saveFacebookId(string id)
	{
		facebookId = id;
		PlayerPrefs.SetString("facebookId", facebookId);
		PlayerPrefs.Save();
	}

	public void rateTheApp()
	{
		hasRatedTheApp = true;
		PlayerPrefs.SetInt("hasRatedTheApp", 1);
		PlayerPrefs.Save();
	}

	public void refillBattleBeforeRatePopup(int battles)
	{
		battleBeforeRatePopup = battles;
		PlayerPrefs.SetInt("battleBeforeRatePopup", battles);
		PlayerPrefs.Save();
	}

	public void unlinkFacebook()
	{
		facebookId = string.Empty;
		PlayerPrefs.SetString("facebookId", facebookId);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Pins mark what the player has already been shown once (a tip, a help page), by id.
	/// </summary>
	public bool playerPrefsHasPinsKey(string id)
	{
		return PlayerPrefs.HasKey("pins_" + id);
	}

	public void setPinsKey(string id)
	{
		PlayerPrefs.SetInt("pins_" + id, 1);
		PlayerPrefs.Save();
	}

	public void saveAllowNotification(bool allow)
	{
		allowNotifications = allow;
		PlayerPrefs.SetInt("allowNotifications", allow ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void saveAllowUnknownPeopleNotif(bool allow)
	{
		allowUnknownPeopleNotif = allow;
		PlayerPrefs.SetInt("allowUnknownPeopleNotif", allow ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void saveAllowSpecificNotification(NotificationManager.NotificationType type, bool allow)
	{
		allowSpecificNotifications[(int)type] = allow;
		PlayerPrefs.SetInt("allowSpecificNotification" + (int)type, allow ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void saveEnableEveryplay(bool enable)
	{
		enableEveryplay = enable;
		PlayerPrefs.SetInt("enableEveryplay", enable ? 1 : 0);
		PlayerPrefs.Save();
	}

	public void setChangelogSeen()
	{
		hasSeenChangelog = true;
		PlayerPrefs.SetInt("hasSeenChangelog", 1);
		PlayerPrefs.Save();
	}

	public void saveGraphicsQualityIndex(int index)
	{
		graphicsQualityIndex = index;
		PlayerPrefs.SetInt("graphicsQualityIndex", index);
		PlayerPrefs.Save();
	}

	public void saveLanguage(string code)
	{
		language = code;
		PlayerPrefs.SetString("language", code);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Records the current challenge (Player.challengeId) as the one the stored scores belong to.
	/// </summary>
	public void setLastChallengeId()
	{
		lastChallengeId = Player.instance.challengeId;
		PlayerPrefs.SetInt("lastChallengeId", lastChallengeId);
		PlayerPrefs.Save();
	}

	/// <summary>
	/// A new challenge starts from zero on every mission.
	/// </summary>
	public void clearMissionScore()
	{
		Array.Clear(missionScore, 0, missionScore.Length);
		saveMissionScore();
	}

	public void setMissionScore(List<AllianceMission> missions)
	{
		missionScore = new int[missions.Count];
		for (int i = 0; i < missions.Count; i++) {
			missionScore[i] = missions[i].score;
		}
		saveMissionScore();
	}

	void saveMissionScore()
	{
		PlayerPrefs.SetString("missionScore", string.Join(",", Array.ConvertAll(missionScore, s => s.ToString())));
		PlayerPrefs.Save();
	}
}
