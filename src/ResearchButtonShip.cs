using UnityEngine;

/// <summary>
/// A harbour button that builds a boat: a research button that also knows the boat it makes
/// (BuildingInfosPopup sets it from the research's buildingLevel).
/// </summary>
public class ResearchButtonShip : ResearchButton
{
	public Ship.ShipType type;
}
