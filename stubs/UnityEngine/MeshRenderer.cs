// Stand-in for UnityEngine.MeshRenderer (the Unity engine is not here): a Renderer that holds its
// material and draws nothing.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
