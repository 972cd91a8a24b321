using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On an element of a scroll list: while the element is out of the scroll view (scrollRect), its
/// renderers (3D models, which the view's mask does not clip) are switched off, and the ones it
/// switched off come back when the element scrolls in again.
/// </summary>
public class ScrollRectOptimizer : MonoBehaviour
{
	public RectTransform scrollRect;

	private bool culled;
	private List<Renderer> culledRenderers = new List<Renderer>();

	void LateUpdate()
	{
		// Set by the list's builder just after the element is made.
		if (scrollRect == null) {
			return;
		}

		bool inside = isInsideScrollRect();
		if (inside && culled) {
			foreach (Renderer r in culledRenderers) {
				if (r != null) {
					r.enabled = true;
				}
			}
			culledRenderers.Clear();
			culled = false;
		} else if (!inside && !culled) {
			foreach (Renderer r in GetComponentsInChildren<Renderer>(true)) {
				if (r.enabled) {
					r.enabled = false;
					culledRenderers.Add(r);
				}
			}
			culled = true;
		}
	}

	/// <summary>
	/// Whether the element's rectangle overlaps the view's, in world space. A view with no size yet
	/// (not laid out) counts everything as inside.
	/// </summary>
	public bool isInsideScrollRect()
	{
		Rect view = worldRect(scrollRect);
		if (view.width <= 0f || view.height <= 0f) {
			return true;
		}
		Rect own = worldRect((RectTransform)transform);
		return own.x <= view.x + view.width && own.x + own.width >= view.x
			&& own.y <= view.y + view.height && own.y + own.height >= view.y;
	}

	private static Rect worldRect(RectTransform rt)
	{
		Vector3 scale = rt.lossyScale;
		float width = rt.sizeDelta.x * scale.x;
		float height = rt.sizeDelta.y * scale.y;
		Vector3 position = rt.position;
		return new Rect(position.x - rt.pivot.x * width, position.y - rt.pivot.y * height, width, height);
	}
}
