/*
 * Scales the object linearly with the camera zoom, from maxScale at maxZoom to minScale at
 * minZoom, clamped outside that range.
 */
using UnityEngine;

public class RescaleWithZoom : MonoBehaviour {

	public CameraZooming zoom;
	public float maxZoom;
	public float minZoom;

	public float minScale;
	public float maxScale;

	float currentZoom;

	// Use this for initialization
	void Start () {
		// Sentinel value so that the first Update sees a change and applies a scale.
		currentZoom = -100000;
		if (minScale == maxScale) {
			enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (currentZoom!= zoom.getCurrentZoom()) {
			currentZoom = zoom.getCurrentZoom();
			transform.localScale = Vector3.one * Mathf.Lerp( maxScale , minScale , Mathf.Clamp( (maxZoom-currentZoom) / (maxZoom - minZoom) , 0 , 1) );
		}
	}
}
