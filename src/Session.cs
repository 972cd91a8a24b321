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

	/// <summary>
	/// "date" is the session start (the byDate and byUserIdbyDate indexes sort on it). "actions" is
	/// an array of action objects; a session without it has no actions.
	/// </summary>
	public Session(DatabaseObject dbo)
	{
		this.date = dbo.GetDateTime("date");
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
