// Stand-in for UnityEngine.Application (the Unity engine is not here). LoadLevel takes effect at the
// end of the frame: the objects not kept with DontDestroyOnLoad are destroyed, the level's builder
// (a scene's root objects, given by the host) runs, and the survivors get OnLevelWasLoaded.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Application
	{
		// The host's builders of each level's root objects, by level name, in build order.
		public static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
		public static string loadedLevelName = string.Empty;
		public static int loadedLevel;
		public static bool quitting;
		public static string openedURL;

		public static void LoadLevel(string name) {
			EngineLoop.endOfFrame = () => Load(name);
		}

		static void Load(string name) {
			List<GameObject> kept = EngineLoop.Objects.Where(go => go.transform.parent == null && go.keptOnLoad).ToList();
			foreach (GameObject go in EngineLoop.Objects.Where(go => go.transform.parent == null && !go.keptOnLoad && !go.asset).ToList()) {
				EngineLoop.DestroyNow(go);
			}
			loadedLevelName = name;
			loadedLevel = levels.FindIndex(l => l.Key == name);
			if (loadedLevel >= 0) {
				levels[loadedLevel].Value();
			}
			foreach (GameObject go in kept) {
				foreach (MonoBehaviour b in go.GetComponentsInChildren<MonoBehaviour>()) {
					EngineLoop.Message(b, "OnLevelWasLoaded", loadedLevel);
				}
			}
		}

		internal static void Reset() {
			levels.Clear();
			loadedLevelName = string.Empty;
			loadedLevel = 0;
			quitting = false;
			openedURL = null;
		}

		public static void Quit() {
			quitting = true;
		}

		public static void OpenURL(string url) {
			openedURL = url;
		}
	}
}
