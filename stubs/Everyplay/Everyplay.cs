// Stand-in for the Everyplay SDK, gameplay recording (not here): nothing is recorded, so recording
// is not supported on this machine, and no video is played, so none is ever closed.
public static class Everyplay
{
	public static event System.Action WasClosed;

	public static void PlayLastRecording() {
	}

	public static void PlayVideoWithVideoId(int videoId) {
	}

	public static void SetDisableSingleCoreDevices(bool disable) {
	}

	public static bool IsRecordingSupported() {
		return false;
	}
}
