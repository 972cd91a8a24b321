/*
 * Scrolls a UI element downward each frame. When it passes YToReach it wraps back near the top and
 * reports to the roulette that owns it.
 */
using UnityEngine;

public class CallTurnEnd : MonoBehaviour {
	public EndBattleRoulette endBattleRoulette;
	public bool started;
	public bool stopped;
	public UnityEngine.UI.Image centerImage;
	public UnityEngine.UI.Image upperImage;
	public GameObject oncleSpam;
	public int ID;
	public float YToReach = -150;
	public float currentSpeed;
	public bool lastTurn;

	private RectTransform rectTrans;
	// Use this for initialization
	void Start () {
		this.rectTrans = GetComponent<RectTransform> ();
		this.started = true;
	}
	
	// Update is called once per frame
	void Update () {


		if (this.started)
		{
			// YToReach is negative by default, so a positive currentSpeed moves the element down,
			// and faster for a larger target distance.
			this.rectTrans.anchoredPosition += Vector2.up * this.currentSpeed * YToReach * Time.deltaTime;
			if (this.rectTrans.anchoredPosition.y < YToReach)
			{
				// The overshoot is kept. Example: y of -155 against -150 restarts at -5.
				this.rectTrans.anchoredPosition = Vector2.zero + Vector2.up * (this.rectTrans.anchoredPosition.y - YToReach);
				turnEnd();
			}
		}
	}

	private void turnEnd()
	{
		this.endBattleRoulette.turnFinished (this);
	}

	public void reset()
	{
		this.rectTrans.anchoredPosition = Vector2.zero;
	}
}
