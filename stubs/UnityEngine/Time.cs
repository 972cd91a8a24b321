// Stand-in for UnityEngine.Time (the Unity engine is not here): game time advances by EngineLoop's
// fixed step a frame, scaled by timeScale, not by the wall clock, so runs repeat.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad {
			get { return time - levelLoadTime; }
		}
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime = EngineLoop.frameStep;
		public static float timeScale = 1f;

		internal static float levelLoadTime;

		internal static void Advance(float step) {
			frameCount++;
			unscaledDeltaTime = step;
			realtimeSinceStartup += step;
			deltaTime = step * timeScale;
			time += deltaTime;
		}

		internal static void Reset() {
			time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = levelLoadTime = 0f;
			frameCount = 0;
			timeScale = 1f;
		}
	}
}
