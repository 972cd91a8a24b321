// Stand-in for UnityEngine.SystemInfo (the Unity engine is not here): the device is this machine.
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceName = System.Environment.MachineName;
	}
}
