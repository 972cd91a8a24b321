using UnityEngine;

/// <summary>
/// One segment of a device's loading-time bar (AnalyticsDeviceGraph): the scene, its time in
/// seconds and its colour.
/// </summary>
public class TechLineInfo {
	public string nameTech;
	public float time;
	public Color color;
}
