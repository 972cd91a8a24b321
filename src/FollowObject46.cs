using UnityEngine;

/// <summary>
/// Keeps a HUD element (uGUI) over a transform of the 3D world: each frame the followed point is
/// projected by the game camera and the element is placed there on the canvas.
/// </summary>
public class FollowObject46 : MonoBehaviour
{
	public Camera gameCamera;
	public RectTransform canvas;
	public Transform followed;

	void LateUpdate()
	{
		// Set by the HUD master only when it has an anchor; the followed object may be destroyed
		// before its HUD.
		if (followed == null || gameCamera == null || canvas == null) {
			return;
		}

		Vector3 screenPoint = gameCamera.WorldToScreenPoint(followed.position);
		// The canvas is a screen-space overlay: its world units are screen pixels, so the screen
		// point brought onto the canvas plane is where the element goes.
		Vector3 local = canvas.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
		local.z = 0f;
		transform.position = canvas.TransformPoint(local);
	}
}
