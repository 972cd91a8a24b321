using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Component of the popup displaying the mission's progress after a combat.
/// </summary>
public class MissionResultPopup : MonoBehaviour {

	/// <summary>
	/// Time left before challenge finish.
	/// </summary>
	public Text timeLeft;

	/// <summary>
	/// Image to fill according to the times left.
	/// </summary>
	public	Image			filledImage;
	/// <summary>
	/// Text of the percentage of each challenge done.
	/// </summary>
	public Text[]			missionAlliancePercent;
	/// <summary>
	/// Cup image of each challenge.
	/// </summary>
	public Image[]			missionAllianceCup;
	/// <summary>
	/// Image which is the fill background of each challenge.
	/// </summary>
	public Image[]			missionAllianceFill;
	/// <summary>
	/// Slider of each challenge.
	/// </summary>
	public Slider[]			missionAllianceSlider;
	/// <summary>
	/// Item to display if you are first in a challenge.
	/// </summary>
	public GameObject[]		WRRay;
	/// <summary>
	/// Tile of the item displaying first place.
	/// </summary>
	public Text[]			WRAnotations;
	/// <summary>
	/// list of color depending of the Cup displayed.
	/// </summary>
	public	Color[]			colorFill;
	/// <summary>
	/// Sprites Of the differents cup.
	/// </summary>
	public	Sprite[]		cupSprites;
	/// <summary>
	/// Waiting animation in second.
	/// </summary>
	public float waitingAnim; 
	/// <summary>
	/// Waiting close in second.
	/// </summary>
	public float waitingClose; 
	/// <summary>
	/// Duration Of the animation in second.
	/// </summary>
	public float durationAnim;


	/// <summary>
	/// The animation that closes the pop-up.
	/// </summary>
	public Animation animClose;


	/// <summary>
	/// Gameobject sound that is spawned when a mission is done.
	/// </summary>
	public GameObject ringSound;

	/// <summary>
	/// Bool for the animation closing, to be sure that it start only once.
	/// </summary>
	bool isClosing = false;

	/// <summary>
	/// Init the popup according to the given allianceMissions.
	/// </summary>
	/// <param name="allianceMissions">The liste of Alliance missions</param>
	public void init(List<AllianceMission> allianceMissions){
		// Each index below is used in missionScore and in every UI array, so at least three
		// missions are required. With fewer, the close animation is stopped and hidden, no scores
		// are saved and no auto close is scheduled.
		if (allianceMissions.Count < 3)
		{
			this.animClose.Stop ();
			this.animClose.gameObject.SetActive (false);
			return;
		}
		// Time left is start plus challenge length, minus server time. For example, a 24 h
		// challenge started 20 h ago leaves 4 h.
		TimeSpan challengeTimeLeft = Player.instance.dateStartAllianceMission.AddHours (Player.instance.lenghtChallengeInHour) - Player.instance.getServerTime ();

		// The cast truncates toward zero, so 0.5 h gives 0 and is displayed as "<1". Negative
		// values take the same branch.
		int hoursLeft = (int) challengeTimeLeft.TotalHours;
		this.timeLeft.text = hoursLeft.ToString () + GameLocalization.instance.Get ("hourShort");
		if (hoursLeft <= 0) {
			this.timeLeft.text = "<1" + GameLocalization.instance.Get ("hourShort");
		}
		// With the example above, the fill is 1 - 4/24 ≈ 0.83. Elapsed time fills the image.
		this.filledImage.fillAmount = (1 - ((float)hoursLeft / (float)Player.instance.lenghtChallengeInHour));

		// Sorting by idMission fixes the slot order. Index i must match the order in which
		// missionScore was saved by setMissionScore.
		allianceMissions.Sort(delegate(AllianceMission x, AllianceMission y) 
		{
			return x.idMission.CompareTo(y.idMission);
		});
		for (int i = 0; i < allianceMissions.Count; i++) {
			// Expects a today-mission with the same id. If there is none, atm is null and the next
			// check throws.
			AllianceTodayMission atm = Player.instance.allianceTodayMissions.Find (c => c.idMission == allianceMissions[i].idMission);
			// goldGoal + 1 keeps the last segment's divisor at least 1. A world record above it
			// replaces it, raised to the player's own score if that is higher.
			int topScore = allianceMissions [i].goldGoal + 1;

			if (atm.worldRecord > allianceMissions [i].goldGoal + 1) {
				topScore = atm.worldRecord;
				if (topScore < allianceMissions[i].score) {
					topScore = allianceMissions[i].score;
				}
			}
			// Progress runs from 0 to 400, as four 0–100 segments: 0→bronze, bronze→silver,
			// silver→gold, gold→top. For example, with bronze 10, silver 20, gold 40, top 41 and
			// score 30, the result is 100 + 100 + 50 + 0 = 250.
			float oldPercent = Mathf.Lerp (0f, 100f, Mathf.Clamp ((float)Player.instance.properties.missionScore [i] / (float)allianceMissions [i].bronzeGoal, 0, 1))
				+ Mathf.Lerp (0f, 100f, Mathf.Clamp (((float)Player.instance.properties.missionScore [i] - (float)allianceMissions [i].bronzeGoal) / ((float)allianceMissions [i].silverGoal - (float)allianceMissions [i].bronzeGoal), 0, 1))
				+ Mathf.Lerp (0f, 100f, Mathf.Clamp (((float)Player.instance.properties.missionScore [i] - (float)allianceMissions [i].silverGoal) / ((float)allianceMissions [i].goldGoal - (float)allianceMissions [i].silverGoal), 0, 1))
				+ Mathf.Lerp (0f, 100f, Mathf.Clamp (((float)Player.instance.properties.missionScore [i] - (float)allianceMissions [i].goldGoal) / ((float)topScore - (float)allianceMissions [i].goldGoal), 0, 1));

			// Same scale, using the score after the fight.
			float newPercent = Mathf.Lerp (0f, 100f, Mathf.Clamp ((float)allianceMissions [i].score / (float)allianceMissions [i].bronzeGoal, 0, 1))
				+ Mathf.Lerp (0f, 100f, Mathf.Clamp (((float)allianceMissions [i].score - (float)allianceMissions [i].bronzeGoal) / ((float)allianceMissions [i].silverGoal - (float)allianceMissions [i].bronzeGoal), 0, 1))
				+ Mathf.Lerp (0f, 100f, Mathf.Clamp (((float)allianceMissions [i].score - (float)allianceMissions [i].silverGoal) / ((float)allianceMissions [i].goldGoal - (float)allianceMissions [i].silverGoal), 0, 1))
				+ Mathf.Lerp (0f, 100f, Mathf.Clamp (((float)allianceMissions [i].score - (float)allianceMissions [i].goldGoal) / ((float)topScore - (float)allianceMissions [i].goldGoal), 0, 1));

			// 300 or more means gold is reached. A score that did not go down shows the
			// distance-from-record label. Holding 400 before and after marks the player as leader.
			if (oldPercent >= 300f && oldPercent <= newPercent) {
				this.WRAnotations [i].gameObject.SetActive (true);
				this.WRAnotations [i].text = GameLocalization.instance.Get ("fromWorldRecord");
				if ((int)oldPercent == 400 && (int)newPercent == 400) {
					WRAnotations [i].text = GameLocalization.instance.Get ("youAreTheLeader");
					WRRay [i].gameObject.SetActive (true);
				}
			}
			// Percentages are truncated to int for the animation, so 399.9 shows as 399 and not as
			// leader.
			StartCoroutine (this.jaugeAnim (i, (int)oldPercent, (int)newPercent));
		}
		// The new scores are saved only after the old ones were read above. The next popup then
		// animates from these.
		Player.instance.properties.setMissionScore (allianceMissions);
		// Closes on its own after waitingClose seconds. close ignores repeated calls.
		Invoke ("close", waitingClose);
	}

	/// <summary>
	/// The coroutine animation of the display of the gained mission.
	/// </summary>
	/// <param name="index">Index of the challenge</param>
	/// <param name="oldPercent">Player value before the challenge.</param>
	/// <param name="newPercent">Value after the combat.</param>
	/// <returns></returns>
	IEnumerator jaugeAnim(int index, int oldPercent, int newPercent){
		// The text and slider show progress within the current segment: 250 gives "50%" on cup 2.
		// 400 is special-cased because 400 % 100 would show 0.
		this.missionAlliancePercent [index].text = (oldPercent == 400 ? "100%" : (oldPercent % 100).ToString () + "%");
		// The index is clamped to 0..3, so cupSprites and colorFill need four entries.
		this.missionAllianceCup [index].sprite = cupSprites [(int)Mathf.Clamp (oldPercent / 100f, 0f, 3f)];
		this.missionAllianceFill [index].color = colorFill [(int)Mathf.Clamp (oldPercent / 100f, 0f, 3f)];
		this.missionAllianceSlider [index].value = (oldPercent == 400 ? 1 : oldPercent % 100 / 100f);
		// Only gains are animated. A drop jumps straight to the final state below without sound.
		if (oldPercent <= newPercent) {
			yield return new WaitForSeconds (waitingAnim);
			float timePast = 0f;

			int currentPercent = oldPercent;
			while(timePast < durationAnim){
				// Interpolates over durationAnim seconds, accumulating frame time.
				currentPercent = (int)Mathf.Lerp (oldPercent, newPercent, timePast/durationAnim);
				missionAlliancePercent [index].text = (currentPercent == 400 ? "100%" : (currentPercent % 100).ToString () + "%");
				missionAllianceSlider [index].value = (currentPercent == 400 ? 1 : currentPercent % 100 / 100f);
				// A segment crossing is detected by comparing sprite names. Each crossing plays
				// the ring sound and the cup animation once.
				if (cupSprites [(int)Mathf.Clamp (currentPercent / 100f, 0f, 3f)].name != missionAllianceCup [index].sprite.name) {
					Instantiate (ringSound);
					missionAllianceCup [index].sprite = cupSprites [(int)Mathf.Clamp (currentPercent / 100f, 0f, 3f)];
					missionAllianceFill [index].color = colorFill [(int)Mathf.Clamp (currentPercent/ 100f, 0f, 3f)];
					missionAllianceCup [index].GetComponent<Animation> ().Play ();
					if (currentPercent >= 300) {
						this.WRAnotations [index].gameObject.SetActive (true);
						this.WRAnotations [index].text = GameLocalization.instance.Get ("fromWorldRecord");
					}
				}
				timePast += Time.deltaTime;
				yield return 0;
			}
		}
		// The loop stops with t just below 1, so the exact final value is applied here.
		this.missionAlliancePercent [index].text = (newPercent == 400 ? "100%" : (newPercent % 100).ToString () + "%");
		missionAllianceSlider [index].value = (newPercent == 400 ? 1 : newPercent % 100 / 100f);
		if (cupSprites [(int)Mathf.Clamp (newPercent /100f, 0f, 3f)].name != missionAllianceCup [index].sprite.name) {
			// Sound and cup animation play only when the score did not go down.
			if (oldPercent <= newPercent) {
				Instantiate (ringSound);
			}
			missionAllianceCup [index].sprite = cupSprites [(int)Mathf.Clamp (newPercent /100f, 0f, 3f)];
			missionAllianceFill [index].color = colorFill [(int)Mathf.Clamp (newPercent /100f , 0f, 3f)];
			if (oldPercent <= newPercent) {
				missionAllianceCup [index].GetComponent<Animation> ().Play ();
			}
			if (newPercent >= 300) {
				this.WRAnotations [index].gameObject.SetActive (true);
				this.WRAnotations [index].text = GameLocalization.instance.Get ("fromWorldRecord");
			}
		}
		// Reaching 400 for the first time switches the label to leader and shows the ray.
		if (oldPercent != 400 && newPercent == 400) {
			if (oldPercent <= newPercent) {
				Instantiate (ringSound);
			}
			this.WRAnotations [index].text = GameLocalization.instance.Get ("youAreTheLeader");
			this.WRRay [index].gameObject.SetActive (true);
		}
	}

	/// <summary>
	/// Displays the AlliancePopup on Challenges tab.
	/// </summary>
	public void openMissions(){
		// Opens the alliance popup on its "Mission" tab, then closes this one.
		GameObject go = GUIManager.instance.displayUIElement ("AlliancePopup");
		go.GetComponent<AlliancePopup> ().ongletsManager.changeOngletById ("Mission", true);
		this.close ();
	}

	/// <summary>
	/// Displays the AlliancePopup on Challenges's ranking tab.
	/// </summary>
	public void openRanking(){
		GameObject go = GUIManager.instance.displayUIElement ("AlliancePopup");
		go.GetComponent<AlliancePopup> ().ongletsManager.changeOngletById ("MissionRanking", true);
		this.close ();
	}

	/// <summary>
	/// Close this popup, starting the coroutine closePopup.
	/// </summary>
	public void close(){
		// Both the scheduled Invoke and the buttons call close. The flag keeps the close animation
		// from starting twice.
		if (isClosing) {
			return;
		}
		isClosing = true;
		StartCoroutine (this.closePopup());
	}

	/// <summary>
	/// Coroutine of the closing animation.
	/// </summary>
	/// <returns></returns>
	IEnumerator closePopup(){
		this.animClose.Play ("ResultPanelClose");
		// The popup is hidden only once the close animation has finished. Resetting the flag then
		// allows a later close.
		while(this.animClose.isPlaying){
			yield return 0;
		}
		this.animClose.gameObject.SetActive (false);
		isClosing = false;
	}
}
