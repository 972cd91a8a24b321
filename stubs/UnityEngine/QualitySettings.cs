// Stand-in for UnityEngine.QualitySettings (the Unity engine is not here): it holds the level set.
namespace UnityEngine
{
	public static class QualitySettings
	{
		public static int level;
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };

		public static int GetQualityLevel() {
			return level;
		}

		public static void SetQualityLevel(int index, bool applyExpensiveChanges) {
			level = index;
		}
	}
}
