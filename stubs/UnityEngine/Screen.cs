// Stand-in for UnityEngine.Screen (the Unity engine is not here): a fixed screen size, which a host
// or test may change.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width = 1280;
		public static int height = 720;
	}
}
