// Stand-in for UnityEngine.Social, the platform's sign-in and achievements (no platform here): the
// local user is not signed in until a host or test says so; what is asked is recorded in order.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Social
	{
		public static readonly LocalUser localUser = new LocalUser();
		public static readonly List<string> asked = new List<string>();

		public static void ShowAchievementsUI() {
			asked.Add("ShowAchievementsUI");
		}
	}

	public class LocalUser
	{
		public bool authenticated;
		public string userName = string.Empty;

		// Answers at once whether a host or test has signed the user in.
		public void Authenticate(Action<bool> callback) {
			Social.asked.Add("Authenticate");
			callback(authenticated);
		}
	}
}
