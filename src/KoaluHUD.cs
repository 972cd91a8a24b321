using UnityEngine;

/// <summary>
/// The HUD over a worker's head: its energy panel.
/// </summary>
public class KoaluHUD : MonoBehaviour
{
	public KoaluUnit koalu;
	public KoaluEnergyPanel energyPanel;

	/// <summary>
	/// Selects the worker and takes the camera to it.
	/// </summary>
	public void focusKoalu()
	{
		Events.instance.FireSelectionChangedEvent(koalu);
		Events.instance.FireFocusCameraOnPointEvent(koalu.transform.position, true);
	}
}
