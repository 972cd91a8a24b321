// Stand-in for UnityEngine.UI.LayoutElement (the Unity engine is not here): it holds the sizes that
// a layout would read.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		public float preferredHeight = -1f;
		public float preferredWidth = -1f;
	}
}
