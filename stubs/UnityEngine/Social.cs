// Stand-in for UnityEngine.Social, the platform's sign-in (no platform here): the local user is
// not signed in until a host or test says so.
namespace UnityEngine
{
	public static class Social
	{
		public static readonly LocalUser localUser = new LocalUser();
	}

	public class LocalUser
	{
		public bool authenticated;
		public string userName = string.Empty;
	}
}
