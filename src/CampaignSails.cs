using System;
using UnityEngine;

/// <summary>
/// The sails a campaign level gives to one side (ally: the player's side): a colour and a sail id
/// (BoatsManager.getSails).
/// </summary>
[Serializable]
public class CampaignSails
{
	public int level;
	public bool ally;
	public Color color = Color.white;
	public int idSails;
}
