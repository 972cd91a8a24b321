using UnityEngine;

/// <summary>
/// The zoom of a level's camera: a value between minZoom (closest) and maxZoom (farthest), moved by
/// the hub's zoom events. ZoomChanged moves it at once; ZoomSmoothChanged moves its target and the
/// zoom eases there. The player's wheel fires ZoomSmoothChanged, one unit a notch; a pinch fires
/// ZoomChanged and follows the fingers. The HUD reads it (RescaleWithZoom) to size itself.
/// </summary>
public class CameraZooming : MonoBehaviour
{
	public float minZoom = 2f;
	public float maxZoom = 10f;
	public float currentZoom = 10f;
	// Share of the way to the target covered each second in a smooth zoom.
	public float smoothSpeed = 5f;
	// Zoom units for each pixel that a pinch opens or closes.
	public float pinchSpeed = 0.01f;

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
		// Scrolling up or spreading the fingers brings the camera closer.
		if (Input.mouseScrollDelta.y != 0f) {
			Events.instance.FireZoomSmoothChangedEvent(-Input.mouseScrollDelta.y);
		}
		if (Input.touchCount == 2) {
			Touch a = Input.GetTouch(0);
			Touch b = Input.GetTouch(1);
			float before = ((a.position - a.deltaPosition) - (b.position - b.deltaPosition)).magnitude;
			Events.instance.FireZoomChangedEvent(-((a.position - b.position).magnitude - before) * pinchSpeed);
		}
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
