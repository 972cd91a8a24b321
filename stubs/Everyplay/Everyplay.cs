// Stand-in for the Everyplay SDK, gameplay recording (not here): nothing is recorded, so recording
// is not supported on this machine.
public static class Everyplay
{
	public static void SetDisableSingleCoreDevices(bool disable) {
	}

	public static bool IsRecordingSupported() {
		return false;
	}
}
