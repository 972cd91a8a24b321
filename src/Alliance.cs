using System;
using PlayerIOClient;

/// <summary>
/// An alliance (archipel) from the Alliances table: its name, flag picture and colour.
/// </summary>
public class Alliance
{
	public string name;
	public string colorHexa;
	public int pictoIndex;

	/// <summary>
	/// "name" is what the byName index sorts on. A missing colour is empty (callers then fall back
	/// to the neutral colour) and a missing flag is -1, which callers read as "no flag".
	/// </summary>
	public Alliance(DatabaseObject dbo)
	{
		this.name = dbo.GetString("name");
		this.colorHexa = dbo.GetString("colorHexa", string.Empty);
		this.pictoIndex = dbo.GetInt("pictoIndex", -1);
	}
}
