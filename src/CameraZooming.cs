using UnityEngine;

/// <summary>
/// The zoom of the island camera: a value between minZoom (closest) and maxZoom (farthest), moved by
/// the hub's zoom events. ZoomChanged moves it at once; ZoomSmoothChanged moves its target and the
/// zoom eases there. The HUD reads it (RescaleWithZoom) to size itself.
/// </summary>
public class CameraZooming : MonoBehaviour
{
	public float minZoom = 2f;
	public float maxZoom = 10f;
	public float currentZoom = 10f;
	// Share of the way to the target covered each second in a smooth zoom.
	public float smoothSpeed = 5f;

	private float targetZoom;

	void Awake() {
		currentZoom = Mathf.Clamp(currentZoom, minZoom, maxZoom);
		targetZoom = currentZoom;
	}

	void Start() {
		Events.instance.ZoomChangedEvent += onZoomChanged;
		Events.instance.ZoomSmoothChangedEvent += onZoomSmoothChanged;
	}

	void OnDestroy() {
		Events.instance.ZoomChangedEvent -= onZoomChanged;
		Events.instance.ZoomSmoothChangedEvent -= onZoomSmoothChanged;
	}

	void Update() {
		if (currentZoom != targetZoom) {
			currentZoom = Mathf.Lerp(currentZoom, targetZoom, Mathf.Clamp01(Time.deltaTime * smoothSpeed));
			// Snaps once close enough, so the zoom settles and the HUD stops rescaling.
			if (Mathf.Abs(currentZoom - targetZoom) < 0.001f) {
				currentZoom = targetZoom;
			}
		}
	}

	public float getCurrentZoom() {
		return currentZoom;
	}

	void onZoomChanged(float delta) {
		currentZoom = Mathf.Clamp(currentZoom + delta, minZoom, maxZoom);
		targetZoom = currentZoom;
	}

	void onZoomSmoothChanged(float delta) {
		targetZoom = Mathf.Clamp(targetZoom + delta, minZoom, maxZoom);
	}
}
