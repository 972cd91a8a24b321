/*
 * Holds the push panel labels and the start/stop button. Other code writes the service status,
 * time and console text through instance. The button starts or stops the push routine on the
 * poster singleton and flips its own label.
 */
using UnityEngine;
using UnityEngine.UI;

public class PushUIManager : MonoBehaviour {

    private static PushUIManager mInst;

	public Text pushMessageServiceStatut;
	public Text pushMessageServiceTime;
	public Text pushMessageConsoleStatut;
	public Text pushMessageButtonLabel;
	private bool pushMessageButton = false;

	#region Interface

	public static PushUIManager instance {
		get {
			return mInst;
		}
	}

    void Awake()
    {
		if(mInst==null) mInst=this;
		DontDestroyOnLoad(this);
    }

	public void setPushMessageServiceStatut(string message, Color color) {
        pushMessageServiceStatut.text = message;
        pushMessageServiceStatut.color = color;
    }

    public void setPushMessageConsoleStatut(string message) {
        pushMessageConsoleStatut.text = message;
    }

    public void setPushMessageServiceTime(string message, Color color) {
        pushMessageServiceTime.text = message;
        pushMessageServiceTime.color = color;
    }

    /// <summary>
    /// Formats seconds as mm:ss, so 125 gives "02:05". Minutes do not wrap, so 3725 gives "62:05".
    /// </summary>
    public void setPushMessageServiceTime(float time, Color color) {
        setPushMessageServiceTime( ((int)(time/60)).ToString("00")+":"+(time%60).ToString("00"), color);
    }

	/// <summary>
	/// The local flag only counts button presses; it is never read back from the poster.
	/// </summary>
	public void startStopPushMessage() {
		if (pushMessageButton == false) {
			PlayhavenPushAPIPoster.instance.startPushRoutine();

			pushMessageButton = true;
			pushMessageButtonLabel.text="Stop push";
			pushMessageButtonLabel.color=Color.red;
		} else {
			PlayhavenPushAPIPoster.instance.stopPushRoutine();

			pushMessageButton = false;
			pushMessageButtonLabel.text="Start push";
			pushMessageButtonLabel.color=Color.green;
		}
	}

	#endregion
}
