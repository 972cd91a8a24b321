using UnityEngine;

/// <summary>
/// Sits on a HUD instance made by a HUDMaster46 and points back to that master (the world object
/// the HUD belongs to).
/// </summary>
public class HudSlave : MonoBehaviour
{
	[HideInInspector]
	public HUDMaster46 hudMaster46;
}
