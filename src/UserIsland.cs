using System;
using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// A player's island as the analytics tool reads it from the Islands table (keyed by the user id):
/// the researches with their levels (a building's level is the research named after it), the
/// workers, and the resource stocks (the "resources" object, one quantity per resource id).
/// </summary>
public class UserIsland
{
	public string userId;
	public List<Research> researches = new List<Research>();
	public List<Peasant> peasants = new List<Peasant>();
	public List<Resource> resources = new List<Resource>();

	public UserIsland(string userId, DatabaseObject dbo)
	{
		this.userId = userId;
		DatabaseArray researchArray = dbo.GetArray("researches");
		if (researchArray != null) {
			for (int i = 0; i < researchArray.Count; i++) {
				researches.Add(new Research(researchArray.GetObject(i)));
			}
		}
		DatabaseArray peasantArray = dbo.GetArray("peasants");
		if (peasantArray != null) {
			for (int i = 0; i < peasantArray.Count; i++) {
				peasants.Add(new Peasant(peasantArray.GetObject(i)));
			}
		}
		DatabaseObject stocks = dbo.GetObject("resources");
		if (stocks != null) {
			foreach (string id in stocks.Properties) {
				resources.Add(new Resource(id, stocks.GetFloat(id)));
			}
		}
	}

	// Level of a building or research; 0 when the island has none.
	public int level(string researchId)
	{
		Research research = researches.Find(r => r.id == researchId);
		return research != null ? research.researchLevel : 0;
	}
}
