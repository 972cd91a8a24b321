/*
 * Sizes a foreground image along one axis to a 0..1 value and tints it by blending across a list
 * of colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnalyticsJaugeColored : MonoBehaviour {
	public Image foreground;
	public Color[] colors = new Color[] { Color.red, Color.yellow, Color.green };
	public SnapDirection direction = SnapDirection.Vertical;

	float size;

	/// <summary>
	/// Must run before setValue to record the full length that values scale.
	/// </summary>
	public void init() {
		if (direction == SnapDirection.Vertical) {
			size = foreground.rectTransform.sizeDelta.y;
		} else {
			size = foreground.rectTransform.sizeDelta.x;
		}
	}

	public void setValue(float _value) {
		// Spreads the value over the color list, e.g. with three colors 0.75 gives 1.5, which
		// blends halfway from yellow to green. 1 gives the last color, a negative value keeps the
		// first color, and the image's alpha is preserved.
		float colorValue = (_value * (colors.Length-1));
		int startColorIndex = Mathf.FloorToInt (colorValue);
		Color localColor = colors [0];
		if (startColorIndex >= 0) {
			if (startColorIndex + 1 < colors.Length) {
				float localPercent = colorValue - (float)startColorIndex;
				localColor = Color.Lerp (colors [startColorIndex], colors [startColorIndex + 1], localPercent);
			} else if (startColorIndex < colors.Length) {
				localColor = colors [startColorIndex];
			} else {
				localColor = colors [colors.Length - 1];
			}
		}
		localColor.a = foreground.color.a;
		foreground.color = localColor;
		if (direction == SnapDirection.Vertical) {
			foreground.rectTransform.sizeDelta = new Vector2 (foreground.rectTransform.sizeDelta.x, _value * size);
		} else {
			foreground.rectTransform.sizeDelta = new Vector2 (_value * size, foreground.rectTransform.sizeDelta.y);
		}
	}
}
