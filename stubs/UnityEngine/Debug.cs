// Stand-in for UnityEngine.Debug (the Unity engine is not here): messages go to the console, and
// the errors and exceptions are kept in Debug.errors where the host or a test reads them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Debug
	{
		public static readonly List<string> errors = new List<string>();

		public static void Log(object message) {
			Console.WriteLine(message);
		}

		public static void Log(object message, Object context) {
			Log(message);
		}

		public static void LogWarning(object message) {
			Console.WriteLine("Warning: " + message);
		}

		public static void LogWarning(object message, Object context) {
			LogWarning(message);
		}

		public static void LogError(object message) {
			errors.Add(Convert.ToString(message));
			Console.WriteLine("Error: " + message);
		}

		public static void LogError(object message, Object context) {
			LogError(message);
		}

		public static void LogException(Exception exception) {
			LogError(exception);
		}
	}
}
