using UnityEngine;

/// <summary>
/// Highlights a building (the tutorial's "surbrillance"): its renderers swap to the highlight
/// material and back to their own materials.
/// </summary>
public class ActiveSurbrillanceMaterial : MonoBehaviour
{
	public Material surbrillanceMaterial;
	// The renderers to highlight; when none are set, every renderer under this object.
	public Renderer[] renderers = new Renderer[0];
	public bool isActive;

	private Material[] ownMaterials;

	public void activeSurbmaterial(bool active) {
		// Asking twice for the same state changes nothing, so the own materials are never lost.
		if (active == isActive) {
			return;
		}
		if (renderers == null || renderers.Length == 0) {
			renderers = GetComponentsInChildren<Renderer>(true);
		}
		isActive = active;
		if (active) {
			// The own materials are kept as they are when the highlight starts.
			ownMaterials = new Material[renderers.Length];
			for (int i = 0; i < renderers.Length; i++) {
				ownMaterials[i] = renderers[i].material;
				renderers[i].material = surbrillanceMaterial;
			}
		} else {
			for (int i = 0; i < renderers.Length && i < ownMaterials.Length; i++) {
				renderers[i].material = ownMaterials[i];
			}
		}
	}
}
