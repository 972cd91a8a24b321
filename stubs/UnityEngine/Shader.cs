// Stand-in for UnityEngine.Shader (the Unity engine is not here): a blank placeholder with a name.
namespace UnityEngine
{
	public class Shader : Object
	{
	}
}
