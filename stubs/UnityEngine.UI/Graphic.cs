// Stand-in for Unity's UI graphics, UnityEngine.UI.Graphic, Text and Image (the Unity engine is not
// here): they hold their values and draw nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;

		public RectTransform rectTransform {
			get { return (RectTransform)transform; }
		}
	}

	public class Text : Graphic
	{
		public string text = string.Empty;
		public int fontSize = 14;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}

	public class RawImage : Graphic
	{
		public Texture texture;
	}
}
