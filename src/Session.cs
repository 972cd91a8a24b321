using System;
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// One play session from the Sessions table: when it started and the actions recorded during it.
/// </summary>
public class Session
{
	public DateTime date;
	public List<ActionSession> actionsSession = new List<ActionSession>();
	// The document's key.
	public string sessionId;
	public string userId;
	// Model of the device played on.
	public string deviceModel;
	// Version of the game played, as a whole number.
	public int gameVersion;
	// Country of the session's IP, written by the server from the admin tool's "sessionLocalisation"
	// uploads; empty until then.
	public string countryCode;
	// IP address the session was played from, and when the session ended (the byEndDate index).
	public string ipAdress;
	public DateTime endDate;
	// Seconds from the start to the end of the session.
	public float length;
	// The player's stocks when the session started and when it ended (one quantity per resource id).
	public List<Resource> resourcesStart = new List<Resource>();
	public List<Resource> resourcesEnd = new List<Resource>();

	/// <summary>
	/// "date" is the session start (the byDate and byUserIdbyDate indexes sort on it). "actions" is
	/// an array of action objects; a session without it has no actions.
	/// </summary>
	public Session(DatabaseObject dbo)
	{
		this.date = dbo.GetDateTime("date");
		this.sessionId = dbo.Key;
		this.userId = dbo.GetString("userId", string.Empty);
		this.deviceModel = dbo.GetString("deviceModel", string.Empty);
		this.gameVersion = dbo.GetInt("gameVersion", 0);
		this.countryCode = dbo.GetString("countryCode", string.Empty);
		this.ipAdress = dbo.GetString("ipAdress", string.Empty);
		this.endDate = dbo.GetDateTime("endDate", this.date);
		this.length = (float)(this.endDate - this.date).TotalSeconds;
		this.resourcesStart = resources(dbo.GetObject("resourcesStart"));
		this.resourcesEnd = resources(dbo.GetObject("resourcesEnd"));
		DatabaseArray actions = dbo.GetArray("actions");
		if (actions != null)
		{
			foreach (DatabaseObject action in actions)
			{
				this.actionsSession.Add(new ActionSession(action));
			}
		}
	}

	/// <summary>
	/// The time played: the length, or the time of the last action when the session ended without
	/// its end being recorded (endDate is then its start).
	/// </summary>
	public float calcRealLength()
	{
		float lastAction = 0f;
		foreach (ActionSession action in actionsSession) {
			lastAction = Math.Max(lastAction, action.time);
		}
		return Math.Max(length, lastAction);
	}

	static List<Resource> resources(DatabaseObject stocks)
	{
		List<Resource> list = new List<Resource>();
		if (stocks != null) {
			foreach (string id in stocks.Properties) {
				list.Add(new Resource(id, stocks.GetFloat(id)));
			}
		}
		return list;
	}
}
