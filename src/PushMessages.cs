/*
 * Represents one queued push notification. It is built either from values in code or from a
 * PlayerIO DatabaseObject, whose key becomes pushKey. Of the two enums, one names target platforms
 * and the other names notification kinds, and type holds one of the kinds.
 */
using UnityEngine;
using System;
using PlayerIOClient;

public class PushMessages {
	public string pushKey;
	public string userId;
	public string deviceId;
	public string userOs;
	public string userLanguage;
	public DateTime date;
	public DateTime lastConnect;
	public enum pushMessagePlatforms{Android, iOs};
	public pushMessageTypes type;
	public string data;

	public enum pushMessageTypes {playerAttacked, friendGift, mailReceived};

	public PushMessages (string userId, string deviceId, string userOs, DateTime date, DateTime lastCo, pushMessageTypes type, string data, string userLanguage) {
		this.userId = userId;
		this.userOs = userOs;
		this.date = date;
		this.lastConnect = lastCo;
		this.type = type;
		this.data = data;
		// For iOs users the userId takes the place of deviceId and the deviceId argument is
		// ignored. The comparison is exact and case-sensitive.
		if (userOs.Equals ("iOs")) {
			this.deviceId = this.userId;
		} else {
			this.deviceId = deviceId;
		}
		this.userLanguage = userLanguage;
	}

    public PushMessages(DatabaseObject dbo) {
        this.pushKey = dbo.Key;
        this.userId = dbo.GetString("userId", string.Empty);
        this.deviceId = dbo.GetString("deviceId", string.Empty);
        this.userOs = dbo.GetString("userOs", string.Empty);
        this.date = dbo.GetDateTime("date");
        // A missing last-connect date falls back to the current UTC time, and a missing language
        // falls back to "EN" below.
        this.lastConnect = dbo.GetDateTime ("dateLastConnect", DateTime.UtcNow);
        // Enum.Parse throws if the stored text is not exactly a member name such as mailReceived.
        this.type = (pushMessageTypes)Enum.Parse(typeof(pushMessageTypes), dbo.GetString("type"));
		this.data = dbo.GetString("data");
		this.userLanguage = dbo.GetString("userLang","EN");
    }
	
	public override string ToString() {		
		return this.date.ToShortTimeString()+" : "+this.type.ToString()+" : "+this.userId+" - "+this.deviceId+" - "+this.userOs+" - "+this.userLanguage;
	}
}
