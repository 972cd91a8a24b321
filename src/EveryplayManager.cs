using UnityEngine;

/// <summary>
/// Battle video recording through the Everyplay SDK. Recording is used only when the device can
/// record and the player switched it on in the options.
/// </summary>
public class EveryplayManager : MonoBehaviour
{
	public static EveryplayManager instance;

	// The player's option, kept in step by the options menu.
	public bool everyplayEnabled;
	// Whether the SDK reports that this device can record.
	public bool isReadyForRecording;

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start()
	{
		isReadyForRecording = Everyplay.IsRecordingSupported();
		if (Player.instance != null) {
			everyplayEnabled = Player.instance.properties.enableEveryplay;
		}
	}

	/// <summary>
	/// Shows a recorded battle (a combat's video id) in the SDK's player, when recording is on.
	/// </summary>
	public void playVideo(int videoId)
	{
		if (everyplayEnabled) {
			Everyplay.PlayVideoWithVideoId(videoId);
		}
	}
}
