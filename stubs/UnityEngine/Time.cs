// Stand-in for UnityEngine.Time (the Unity engine is not here): game time advances by EngineLoop's
// fixed step a frame, not by the wall clock, so runs repeat.
namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float fixedDeltaTime = EngineLoop.frameStep;

		internal static void Advance(float step) {
			frameCount++;
			realtimeSinceStartup += step;
			deltaTime = step;
			time += deltaTime;
		}

		internal static void Reset() {
			time = deltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
		}
	}
}
