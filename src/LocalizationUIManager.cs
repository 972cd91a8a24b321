/*
 * Drives the localization panel with two independent toggles. One enables or disables the
 * TaskLocalisation component and updates the connection label. The other does the same for the
 * TaskRetroLocalisation archive task and leaves the connection label alone. Each toggle keeps its
 * own flag and rewrites its button text and color on every press. The first instance becomes the
 * shared singleton, reachable through instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationUIManager : MonoBehaviour {

    private static LocalizationUIManager mInst;

	public TaskLocalisation task;
	public TaskRetroLocalisation taskArchives;

	public Text connectionStatus;
	public Text nextExtract;
	public Text extractStatus;
	public Text extractMessageButtonLabel;
	private bool extractMessageButton = false;
	private bool extractConnection = false;

	public Text nextArchiveExtract;
	public Text extractArchiveStatus;
	public Text extractArchiveMessageButtonLabel;
	private bool extractArchiveMessageButton = false;

	#region Interface

	public static LocalizationUIManager instance {
		get {
			return mInst;
		}
	}

    void Awake()
    {
		if(mInst==null) mInst=this;
		DontDestroyOnLoad(this);
    }


	public void startStopPushMessage() {
		if (extractMessageButton == false) {
			changeConnectionStatus(true);
			task.enabled=true;

			extractMessageButton = true;
			extractMessageButtonLabel.text="Stop localization";
			extractMessageButtonLabel.color=Color.red;
		} else {
			changeConnectionStatus(false);
			task.enabled=false;
			task.taskEnded();

			extractMessageButton = false;
			extractMessageButtonLabel.text="Start localization";
			extractMessageButtonLabel.color=Color.green;
		}
	}

	/// <summary>
	/// This toggle never calls changeConnectionStatus, so connectionStatus shows only the state of
	/// the main localization task.
	/// </summary>
	public void startStopPushArchiveMessage() {
		if (extractArchiveMessageButton == false) {
			taskArchives.enabled=true;

			extractArchiveMessageButton = true;
			extractArchiveMessageButtonLabel.text="Stop loc archives";
			extractArchiveMessageButtonLabel.color=Color.red;
		} else {
			taskArchives.enabled=false;
			taskArchives.taskEnded();

			extractArchiveMessageButton = false;
			extractArchiveMessageButtonLabel.text="Start loc archives";
			extractArchiveMessageButtonLabel.color=Color.green;
		}
	}

	/// <summary>
	/// The label updates only when the state flips, so repeated calls with the same value are
	/// ignored.
	/// </summary>
	public void changeConnectionStatus(bool connected) {
		if (connected == true && extractConnection == false) {
			extractConnection = true;
			connectionStatus.text="Connected";
			connectionStatus.color=Color.green;
		} else if (connected == false && extractConnection == true) {
			extractConnection = false;
			connectionStatus.text="Disconnected";
			connectionStatus.color=Color.red;
		}
	}

	#endregion

}
