using UnityEngine;

/// <summary>
/// Popup to boost a building's production; the building is given by the caller.
/// </summary>
public class BoostProdPopup : MonoBehaviour
{
	public Affectable affectable;
}
