// Stand-in for Unity's UI controls, UnityEngine.UI.Selectable, Button and InputField (the Unity
// engine is not here): they hold their values; a host or test calls them instead of a pointer.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Selectable : UIBehaviour
	{
		public bool interactable = true;

		// The graphic the control tints: the Image on its own object.
		public Image image {
			get { return GetComponent<Image>(); }
		}
	}

	public class Button : Selectable
	{
	}

	public class InputField : Selectable
	{
		public string text = string.Empty;
	}
}
