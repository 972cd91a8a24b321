/// <summary>
/// The way a gauge (AnalyticsJaugeColored) grows: along its height or its width.
/// </summary>
public enum SnapDirection {
	Vertical,
	Horizontal
}
