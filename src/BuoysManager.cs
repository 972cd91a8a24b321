using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// The player's buoys, from his Buoy document (keyed by his user id): buoyGiven lists the friends
/// (user ids) who were given one; count is the buoys he holds and lifeguards ("lifeguards" entries,
/// read by Lifeguard) make more.
/// </summary>
public class BuoysManager
{
	public List<string> buoyGiven = new List<string>();
	public int count;
	public List<Lifeguard> lifeguards = new List<Lifeguard>();

	public BuoysManager()
	{
	}

	public BuoysManager(DatabaseObject dbo)
	{
		DatabaseArray given = dbo.GetArray("buoyGiven");
		if (given != null) {
			for (int i = 0; i < given.Count; i++) {
				buoyGiven.Add(given.GetString(i));
			}
		}
		count = dbo.GetInt("count", 0);
		DatabaseArray guards = dbo.GetArray("lifeguards");
		for (int i = 0; guards != null && i < guards.Count; i++) {
			lifeguards.Add(new Lifeguard(guards.GetObject(i)));
		}
	}
}
