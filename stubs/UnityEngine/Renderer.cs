// Stand-in for UnityEngine.Renderer (the Unity engine is not here): it holds its values and draws
// nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
	}
}
