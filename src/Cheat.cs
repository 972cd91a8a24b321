/*
 * Holds one cheat record built from a PlayerIO DatabaseObject: the object key becomes cheatId, a
 * missing type reads as -1 and a missing description reads as empty.
 */
using UnityEngine;
using PlayerIOClient;
using System;

public class Cheat {
	public string userId;
	public int cheatType;
	public string description;
	public DateTime date;
	public string sessionId;

	public string cheatId;

	public Cheat(DatabaseObject dbo){
		this.cheatId = dbo.Key;
		this.userId = dbo.GetString ("userId");
		this.cheatType = dbo.GetInt ("type",-1);
		this.description = dbo.GetString ("description", string.Empty);
		this.date = dbo.GetDateTime ("date");
		this.sessionId = dbo.GetString ("sessionId");
	}
}
