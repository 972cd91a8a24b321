// Stand-in for UnityEngine.UI.Toggle (the Unity engine is not here): it holds its on/off value; a
// host or test sets it instead of a click.
namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		public bool isOn;
	}
}
