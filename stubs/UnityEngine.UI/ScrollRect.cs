// Stand-in for UnityEngine.UI.ScrollRect (the Unity engine is not here): it holds its position.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
		public float verticalNormalizedPosition;
		public float horizontalNormalizedPosition;
	}
}
