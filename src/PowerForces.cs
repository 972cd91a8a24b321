using System.Collections.Generic;
using PlayerIOClient;

/// <summary>
/// The power force (PF): the strength the server gives an army, which campaign levels are measured
/// against (CampainLevel.powerForce). Each level of a combat research ("research" type) is worth
/// researchLevelValue, each level of a boat of the fleet shipLevelValue (from
/// References/IslandProperties, "powerForceResearchLevel" and "powerForceShipLevel").
/// </summary>
public class PowerForces
{
	public float researchLevelValue;
	public float shipLevelValue;

	public PowerForces()
	{
	}

	public PowerForces(DatabaseObject dbo)
	{
		researchLevelValue = dbo.GetFloat("powerForceResearchLevel", 0f);
		shipLevelValue = dbo.GetFloat("powerForceShipLevel", 0f);
	}

	/// <summary>
	/// Sunk boats count only with withDeadShips.
	/// </summary>
	public float calcPowerForce(List<Research> researches, List<Ship> ships, bool withDeadShips)
	{
		float pf = 0f;
		foreach (Research r in researches) {
			if (r.type == Research.researchType.research.ToString()) {
				pf += r.researchLevel * researchLevelValue;
			}
		}
		foreach (Ship s in ships) {
			if (s.alive || withDeadShips) {
				pf += s.level * shipLevelValue;
			}
		}
		return pf;
	}
}
