using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Nudges a scroll list and lets it settle back, to show the player that its content changed.
/// </summary>
public class JiggleScrollBar : MonoBehaviour
{
	public ScrollRect scrollRect;
	// How far the list moves (in normalised position) and for how long, there and back.
	public float amplitude = 0.05f;
	public float duration = 0.3f;

	/// <summary>
	/// up moves the list up first, otherwise down.
	/// </summary>
	public void jiggle(bool up)
	{
		StopAllCoroutines();
		StartCoroutine(jiggleRoutine(up ? amplitude : -amplitude));
	}

	IEnumerator jiggleRoutine(float offset)
	{
		float start = scrollRect.verticalNormalizedPosition;
		float time = 0f;
		while (time < duration) {
			// Out and back: the offset peaks halfway.
			scrollRect.verticalNormalizedPosition = Mathf.Clamp01(start + offset * (float)System.Math.Sin(System.Math.PI * time / duration));
			time += Time.deltaTime;
			yield return null;
		}
		scrollRect.verticalNormalizedPosition = start;
	}
}
