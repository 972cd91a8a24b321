using UnityEngine;

/// <summary>
/// The info widgets of one building (under the building, so BuildingsManager and the building find
/// it with GetComponentInChildren). executant is the controller that holds the widgets: this one,
/// unless the scene points it to another copy (for example one placed in the HUD canvas).
/// </summary>
public class BuildingInfosController : MonoBehaviour
{
	public BuildingInfosController executant;
	// The building's button for gathered gold or mana and other notices.
	public ValidResearchButton validButton;

	void Awake() {
		if (executant == null) {
			executant = this;
		}
	}
}
