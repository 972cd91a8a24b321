// Stand-in for Unity Ads' Advertisement (the ads SDK and its network are not here): a video shown
// is reported on a later frame as Skipped (nothing watched), unless a test has set the result of
// the next one with SetNextResultForTest.
using System;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static ShowResult? nextResult;

		public static bool isSupported {
			get { return true; }
		}

		public static void Show(string placementId, ShowOptions options) {
			ShowResult result = nextResult ?? ShowResult.Skipped;
			nextResult = null;
			EngineLoop.Later(() => {
				if (options != null && options.resultCallback != null) {
					options.resultCallback(result);
				}
			});
		}

		// For a test only: the result the next Show reports.
		public static void SetNextResultForTest(ShowResult result) {
			nextResult = result;
		}
	}
}
