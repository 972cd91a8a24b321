using System;
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// A player's account record from the Users table (the table is keyed by the user id). Also the
/// type of the local player's own record.
/// </summary>
public class User
{
	public string userId;
	public string userDisplayName;
	public string allianceId;
	public int factionId;
	public int playerRank;
	public int maxCampainLevel;
	public string currentBundle;
	public string userSponsor;
	public int tutoStep;
	public DateTime lastConnection;
	public DateTime lastDisconnect;
	public string userFacebookId;
	// Medals bought with diamonds, on top of those the hero's level gives.
	public int bonusMedals;
	// When the current bundle was offered; the bundle itself is set by ShopManager from the catalogue.
	public DateTime currentBundleStarted;
	public ShopBundle currentShopBundle;
	// Ids of the packs on sale for the player (without "sale").
	public List<string> itemsOnSale = new List<string>();
	// Last rewarded video watched (server time).
	public DateTime lastVideoUsed;
	// Seconds played in all.
	public float connectionTime;
	public DateTime accountCreationDate;
	public int pvpCombatCount;
	public int winPvpCombatCount;
	// Stars won on each campaign level, comma-separated ("0" before any).
	public string campainLevelStars;
	public int winWithGift;
	public int boatGivenCount;
	public int connectionsCount;
	public int dailyLoginStreak;
	// "Android", "iOs" or "Editor".
	public string userOS;
	public string androidDeviceId;
	// City level (the king level is playerRank).
	public int playerLevel;
	public int userXP;
	public float lootValueGold;
	public float lootValueMana;
	public float lootValueXP;
	public int bonusDiamondsToday;
	public int bonusGoldToday;
	public int friendCount;
	public bool dailyRewardClaimed;
	public string langageId;
	public bool showFlag;
	public float powerForce;
	// Items bought, one id per item (an entry of the "usedItems" array counts its quantity).
	public List<string> usedItems = new List<string>();

	/// <summary>
	/// Missing strings become empty (callers test them with IsNullOrEmpty or lower-case them) and
	/// missing numbers become 0 (factionId 0 is "no faction").
	/// </summary>
	public User(DatabaseObject dbo)
	{
		this.userId = dbo.Key;
		this.userDisplayName = dbo.GetString("userDisplayName", string.Empty);
		this.allianceId = dbo.GetString("allianceId", string.Empty);
		this.factionId = dbo.GetInt("factionId", 0);
		this.playerRank = dbo.GetInt("playerRank", 0);
		this.maxCampainLevel = dbo.GetInt("maxCampainLevel", 0);
		this.currentBundle = dbo.GetString("currentBundle", string.Empty);
		this.userSponsor = dbo.GetString("userSponsor", string.Empty);
		this.tutoStep = dbo.GetInt("tutoStep", 0);
		this.lastConnection = dbo.GetDateTime("lastConnection", DateTime.MinValue);
		this.lastDisconnect = dbo.GetDateTime("lastDisconnect", DateTime.MinValue);
		this.userFacebookId = dbo.GetString("userFacebookId", string.Empty);
		this.bonusMedals = dbo.GetInt("bonusMedals", 0);
		this.currentBundleStarted = dbo.GetDateTime("currentBundleStarted", DateTime.MinValue);
		DatabaseArray sales = dbo.GetArray("itemsOnSale");
		for (int i = 0; sales != null && i < sales.Count; i++) {
			this.itemsOnSale.Add(sales.GetString(i));
		}
		this.lastVideoUsed = dbo.GetDateTime("lastVideoUsed", DateTime.MinValue);
		this.connectionTime = dbo.GetFloat("connectionTime", 0f);
		this.accountCreationDate = dbo.GetDateTime("accountCreationDate", DateTime.MinValue);
		this.pvpCombatCount = dbo.GetInt("pvpCombatCount", 0);
		this.winPvpCombatCount = dbo.GetInt("winPvpCombatCount", 0);
		this.campainLevelStars = dbo.GetString("campainLevelStars", "0");
		this.winWithGift = dbo.GetInt("winWithGift", 0);
		this.boatGivenCount = dbo.GetInt("boatGivenCount", 0);
		this.connectionsCount = dbo.GetInt("connectionsCount", 0);
		this.dailyLoginStreak = dbo.GetInt("dailyLoginStreak", 0);
		this.userOS = dbo.GetString("userOS", string.Empty);
		this.androidDeviceId = dbo.GetString("androidDeviceId", string.Empty);
		this.playerLevel = dbo.GetInt("playerLevel", 0);
		this.userXP = dbo.GetInt("userXP", 0);
		this.lootValueGold = dbo.GetFloat("lootValueGold", 0f);
		this.lootValueMana = dbo.GetFloat("lootValueMana", 0f);
		this.lootValueXP = dbo.GetFloat("lootValueXP", 0f);
		this.bonusDiamondsToday = dbo.GetInt("bonusDiamondsToday", 0);
		this.bonusGoldToday = dbo.GetInt("bonusGoldToday", 0);
		this.friendCount = dbo.GetInt("friendCount", 0);
		this.dailyRewardClaimed = dbo.GetBool("dailyRewardClaimed", false);
		this.langageId = dbo.GetString("langageId", string.Empty);
		this.showFlag = dbo.GetBool("showFlag", false);
		this.powerForce = dbo.GetFloat("powerForce", 0f);
		DatabaseArray bought = dbo.GetArray("usedItems");
		for (int i = 0; bought != null && i < bought.Count; i++) {
			DatabaseObject item = bought.GetObject(i);
			for (int q = 0; item != null && q < item.GetInt("quantity", 0); q++) {
				this.usedItems.Add(item.GetString("id", string.Empty));
			}
		}
	}
}
