// Stand-in for UnityEngine.Sprite (the Unity engine is not here): a blank placeholder with a name.
namespace UnityEngine
{
	public class Sprite : Object
	{
	}
}
