using UnityEngine;

/// <summary>
/// A ship of a campaign level in the level editor (a child of the level's object): the ship, its
/// role, its wave, and the values of the special units (VIP and building health, tornado speed and
/// DPS).
/// </summary>
public class CampaignShipBuilder : MonoBehaviour
{
	public Ship ship = new Ship();
	public CampainLevel.NPCType typeOfNPC;
	public int waveNumber;
	public int specialUnitHP;
	public int speedOfTornado;
	public int DPSOfTornado;
}
