// Stand-in for UnityEngine.Texture (the Unity engine is not here): a blank placeholder with a name.
namespace UnityEngine
{
	public class Texture : Object
	{
	}
}
