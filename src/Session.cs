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
		DatabaseArray actions = dbo.GetArray("actions");
		if (actions != null)
		{
			foreach (DatabaseObject action in actions)
			{
				this.actionsSession.Add(new ActionSession(action));
			}
		}
	}
}
