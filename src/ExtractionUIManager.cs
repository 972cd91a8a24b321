/*
 * Drives the extraction panel. A single persistent instance turns the TaskPompage component on and
 * off, shows that in the button label and the connection text, and turns the refresh fields into
 * an interval. startStopExtraction flips one flag on each press. startExtraction and
 * stopExtraction set the task and the label color directly and leave that flag and the label text
 * as they are. Other code reaches the panel through instance.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ExtractionUIManager : MonoBehaviour {
	private static ExtractionUIManager mInst;
	public TaskPompage task;
	public Text connectionStatus;
	public Text nextExtract;
	public Text extractStatus;
	public Button extractButton;
	public Text extractMessageButtonLabel;
	public DatePickerUI startDate;
	private bool extractMessageButton = false;
	private bool extractConnection = false;

	public InputField refreshDays;
	public InputField refreshHours;
	public InputField refreshMinutes;

	public Text extractionResult;

	public Toggle RepeatExtraction;

	#region interface

	public static ExtractionUIManager instance {
		get {
			return mInst;
		}
	}


    void Awake()
    {
		// The first instance becomes the singleton. Later copies are destroyed.
		if(mInst==null) mInst=this;
		else if(mInst!=this) { Destroy(gameObject); return; }
		DontDestroyOnLoad(this);
    }


    /// <summary>
    /// Fills the date picker with today's UTC date, then calls valueChanged so the picker takes up
    /// the new field values.
    /// </summary>
    void Start() {
		DateTime dt = DateTime.UtcNow;
        startDate.year.text = dt.Year.ToString();
        startDate.month.text = dt.Month.ToString();
        startDate.day.text = dt.Day.ToString();

		startDate.valueChanged();
    }

    /// <summary>
    /// An empty or non-numeric field counts as zero because TryParse writes 0 on failure; for
    /// example days "1", hours "2" and minutes "abc" give one day and two hours.
    /// </summary>
    public TimeSpan GetUpdateTime() {
		int days=0, hours=0, minutes=0;

		int.TryParse(refreshDays.text, out days);
		int.TryParse(refreshHours.text, out hours);
		int.TryParse(refreshMinutes.text, out minutes);

        return new TimeSpan(days, hours, minutes, 0);
    }

    public void startStopExtraction() {
        if (extractMessageButton == false) {
            changeConnectionStatus(true);
            task.enabled=true;

            extractMessageButton = true;
            extractMessageButtonLabel.text="Stop extract";
            extractMessageButtonLabel.color=Color.red;
        } else {
            changeConnectionStatus(false);
            task.enabled=false;
            task.taskEnded();

            extractMessageButton = false;
            extractMessageButtonLabel.text="Start extract";
            extractMessageButtonLabel.color=Color.green;
        }
    }

	public void startExtraction() {
		changeConnectionStatus(true);
		task.enabled=true;
		extractMessageButtonLabel.color=Color.red;
    }
	public void stopExtraction() {
		changeConnectionStatus(false);
		task.enabled=false;
		extractMessageButtonLabel.color=Color.green;
    }

    /// <summary>
    /// The label changes only when the state actually flips, so calling again with the current
    /// state does nothing.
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

	public void SetExtractionResultText(string text){
		extractionResult.text = text;
	}

	#endregion
}
