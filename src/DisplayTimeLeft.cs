using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A countdown on a Text: from timeStart seconds, counting down while running. When it reaches
/// zero it sends callbackMessage to callbackObject, once.
/// </summary>
public class DisplayTimeLeft : MonoBehaviour
{
	public float timeStart;
	public GameObject callbackObject;
	public string callbackMessage = "timerFinished";

	public bool showDays;
	public bool running;
	public float timeLeft;
	private bool finished;

	/// <summary>
	/// Starts from timeStart. A timer that is not running (no worker on the research) shows its
	/// time without counting.
	/// </summary>
	public void init(bool showDays, bool running)
	{
		this.showDays = showDays;
		this.running = running;
		timeLeft = timeStart;
		finished = false;
		display();
	}

	void Update()
	{
		if (!running || finished) {
			return;
		}

		timeLeft -= Time.deltaTime;
		if (timeLeft <= 0f) {
			timeLeft = 0f;
			finished = true;
			display();
			callbackObject.SendMessage(callbackMessage, SendMessageOptions.DontRequireReceiver);
			return;
		}
		display();
	}

	private void display()
	{
		// Whole seconds, rounded up, so the last second shows until the end.
		GetComponent<Text>().text = TimeFormatter.formatTimeTruncatedResearch(Mathf.CeilToInt(timeLeft), showDays, true, true, true);
	}
}
