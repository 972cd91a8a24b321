// Stand-in for UnityEngine.GUI, the immediate-mode GUI (nothing is drawn or typed here): a text
// field gives back its text, cut to its maximum length.
namespace UnityEngine
{
	public static class GUI
	{
		public static string TextField(Rect position, string text, int maxLength)
		{
			return text.Length > maxLength ? text.Substring(0, maxLength) : text;
		}
	}
}
