// Stand-in for UnityEngine.Texture2D (the Unity engine is not here): a blank placeholder with a name.
namespace UnityEngine
{
	public class Texture2D : Texture
	{
	}
}
