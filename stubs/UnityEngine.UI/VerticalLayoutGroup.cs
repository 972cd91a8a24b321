// Stand-in for UnityEngine.UI.VerticalLayoutGroup (the Unity engine is not here): it holds the
// spacing that a layout would use and places nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class VerticalLayoutGroup : UIBehaviour
	{
		public float spacing;
	}
}
