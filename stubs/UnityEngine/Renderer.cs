// Stand-in for UnityEngine.Renderer and SkinnedMeshRenderer (the Unity engine is not here): it holds
// its values and draws nothing.
namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material = new Material();
	}

	public class SkinnedMeshRenderer : Renderer
	{
	}
}
