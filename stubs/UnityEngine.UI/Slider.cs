// Stand-in for UnityEngine.UI.Slider (the Unity engine is not here): its value, kept within its
// range.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Slider : UIBehaviour
	{
		public float minValue = 0f;
		public float maxValue = 1f;
		public RectTransform fillRect;
		public RectTransform handleRect;
		float current;

		public float value {
			get { return current; }
			set { current = Mathf.Clamp(value, minValue, maxValue); }
		}
	}
}
