using System;
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// An alliance (archipel) from the Alliances table: its name, flag picture and colour.
/// </summary>
public class Alliance
{
	public string id;
	public string name;
	public string colorHexa;
	public int pictoIndex;
	// The members' user ids.
	public List<string> players = new List<string>();
	// The alliance's place in the ranking of alliances by power.
	public int powerRank;

	/// <summary>
	/// "name" is what the byName index sorts on. A missing colour is empty (callers then fall back
	/// to the neutral colour) and a missing flag is -1, which callers read as "no flag".
	/// </summary>
	public Alliance(DatabaseObject dbo)
	{
		this.name = dbo.GetString("name");
		this.colorHexa = dbo.GetString("colorHexa", string.Empty);
		this.pictoIndex = dbo.GetInt("pictoIndex", -1);
		this.id = dbo.Key;
		this.powerRank = dbo.GetInt("powerRank", 0);
		DatabaseArray members = dbo.GetArray("players");
		if (members != null) {
			for (int i = 0; i < members.Count; i++) {
				this.players.Add(members.GetString(i));
			}
		}
	}
}
