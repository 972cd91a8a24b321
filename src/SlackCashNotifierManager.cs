/*
 * Drives the cash notifier panel. One button toggles the notifier task component on and off,
 * rewrites its own label and updates the connection label. The first instance is shared through
 * instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlackCashNotifierManager : MonoBehaviour {

    private static SlackCashNotifierManager mInst;


    public TaskSlackCashNotifier task;

    public Text connectionStatus;
    public Text nextNashNotification;
    public Text cashNotifierStatus;
    public Text cashNotifierMessageButtonLabel;
    private bool cashNotifierButton = false;
    /// <summary>
    /// Kept apart from the button flag so that repeated status calls do not rewrite the connection
    /// label.
    /// </summary>
    private bool cashNotifierConnection = false;

	#region Interface

	public static SlackCashNotifierManager instance {
		get {
			return mInst;
		}
	}

    void Awake()
    {
		if(mInst==null) mInst=this;
		DontDestroyOnLoad(this);
    }


    /// <summary>
    /// The flag flips on every press, so the label text and color always show the action the next
    /// press will take.
    /// </summary>
    public void startStopCashNotifierMessage() {
        if (cashNotifierButton == false) {
            changeConnectionStatus(true);
            task.enabled=true;

            cashNotifierButton = true;
            cashNotifierMessageButtonLabel.text="Stop cash notifier";
            cashNotifierMessageButtonLabel.color=Color.red;
        } else {
            changeConnectionStatus(false);
            task.enabled=false;
            task.taskEnded();

            cashNotifierButton = false;
            cashNotifierMessageButtonLabel.text="Start cash notifier";
            cashNotifierMessageButtonLabel.color=Color.green;
        }
    }

    /// <summary>
    /// The label changes only when the connection state flips; repeating the current state is
    /// ignored.
    /// </summary>
    public void changeConnectionStatus(bool connected) {
        if (connected == true && cashNotifierConnection == false) {
            cashNotifierConnection = true;
            connectionStatus.text="Connected";
            connectionStatus.color=Color.green;
        } else if (connected == false && cashNotifierConnection == true) {
            cashNotifierConnection = false;
            connectionStatus.text="Disconnected";
            connectionStatus.color=Color.red;
        }
    }

	#endregion

}
