/*
 * Builds one alliance mission row from its score against the bronze, silver and gold goals. It
 * sets the goal text and target, which medal sliders and first-place cups show, the reward amount
 * per cup, the progress bars and a top-ten member ranking. The day data for the same mission id,
 * found in Player.instance.allianceTodayMissions, says which alliance reached each medal first and
 * holds the world record. It may be absent, and every use checks for null. init first hides the
 * medal sliders and first-place marks, then branches on the tier, calls setReward and rebuilds the
 * ranking rows in place.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class AllianceMissionLine : MonoBehaviour
{
	public AlliancePopup master;

	public AllianceMission mission;

	public Text title;
	public Text objective;
	public Text currentMaxObjective;
	public Text currentObjective;
	public Image rewardImage;

	public Slider progressionSlider;
	public Slider completedSlider;
	public Slider bronzeSlider;	
	public Slider silverSlider;	
	public Slider goldSlider;

	public CupController firstBronze;
	public CupController firstSilver;
	public CupController firstGold;
	public CupController goalMedal;

	public GameObject goalWR;

	public Text rewardText;

	public Text[] rewardAmountCup;
	public CanvasGroup[] rewardInProgress;
	public GameObject[] rewardValidPins;
	public GameObject[] rewardFirstPins;
	public Color colorIfFirst;
	public Color colorIfNotActivated;

	/// <summary>
	/// Hex colors for bronze, silver and gold, used by index 0 to 2 in the goal text.
	/// </summary>
	public string[] medalHexaColors;


	public GameObject classementRoot;
	public GameObject modelPlayerClassement;

	/// <summary>
	/// Ranking rows kept across calls and matched by their displayed name so that they can be
	/// reused.
	/// </summary>
	public List<MissionClassementObj> userClassementItems;

	public void init(AllianceMission mission)
	{
		this.mission = mission;
		AllianceTodayMission atm = Player.instance.allianceTodayMissions.Find(c => c.idMission == mission.idMission);

		this.title.text = GameLocalization.instance.Get("Challenge_" + mission.idMission + "_Title");
		this.objective.text = GameLocalization.instance.Get("Challenge_" + mission.idMission + "_Goal");
		this.currentObjective.text = mission.score.ToString();

		this.bronzeSlider.gameObject.SetActive(false);
		this.silverSlider.gameObject.SetActive(false);
		this.goldSlider.gameObject.SetActive(false);
		this.bronzeSlider.handleRect.gameObject.SetActive(false);
		this.silverSlider.handleRect.gameObject.SetActive(false);
		this.goldSlider.handleRect.gameObject.SetActive(false);

		this.firstBronze.activeFirst(false);
		this.firstSilver.activeFirst(false);
		this.firstGold.activeFirst(false);

		this.goalMedal.gameObject.SetActive(true);
		this.goalMedal.activeFirst(false);
		this.goalWR.SetActive(false);

		// Every in-progress group starts at half alpha and the first at full; later branches raise
		// the others as medals are reached.
		for (int i = 0; i < this.rewardInProgress.Length; i++)
		{
			this.rewardInProgress[i].alpha = 0.5f;
		}
		this.rewardInProgress[0].alpha = 1;

		for (int i = 0; i < this.rewardAmountCup.Length; i++)
		{
			// Each cup starts at resultForMedals[i]. The first-place cases below add entry 3, 4 or
			// 5, so the array needs at least six entries.
			this.rewardAmountCup[i].text = "x" + Player.instance.resultForMedals[i];
		}


		// The tier is the first goal the score has not reached. With goals 100, 200 and 300, a
		// score of 50 targets bronze, 150 targets silver, and 250 or 400 take the gold branch.
		if (mission.score < mission.bronzeGoal)
		{
			this.objective.text = this.objective.text.Replace("_VALUE", "<color=#" + medalHexaColors[0] + ">" + mission.bronzeGoal + "</color>");
			this.currentMaxObjective.text = mission.bronzeGoal.ToString();

			for (int i = 0; i < this.rewardAmountCup.Length; i++)
			{
				this.rewardAmountCup[i].color = this.colorIfNotActivated;
			}
		}
		else if (mission.score < mission.silverGoal)
		{
			this.objective.text = this.objective.text.Replace("_VALUE", "<color=#" + medalHexaColors[1] + ">" + mission.silverGoal + "</color>");
			this.currentMaxObjective.text = mission.silverGoal.ToString();

			this.bronzeSlider.gameObject.SetActive(true);
			this.bronzeSlider.handleRect.gameObject.SetActive(true);
			// Being first to bronze adds bonus entry 3 to every cup amount. The loop after this if
			// then sets cups 1 and up back to the inactive color, so only cup 0 keeps the
			// first-place color.
			if (atm != null && atm.firstBronze.Equals(Player.instance.userData.allianceId))
			{
				this.firstBronze.activeFirst(true);
				this.rewardFirstPins[0].SetActive(true);
				for (int i = 0; i < this.rewardAmountCup.Length; i++)
				{
					this.rewardAmountCup[i].color = this.colorIfFirst;
					this.rewardAmountCup[i].text = "x" + (Player.instance.resultForMedals[i] + Player.instance.resultForMedals[3]);

				}
			}
			else
			{
				this.rewardValidPins[0].SetActive(true);
			}
			this.rewardInProgress[0].alpha = 1;
			for (int i = 1; i < this.rewardAmountCup.Length; i++)
			{
				this.rewardAmountCup[i].color = this.colorIfNotActivated;
			}
		}
		else
		{
			// Here the score has reached silver. When this alliance was first at both bronze and
			// silver, the silver loop runs later, and its bonus, entry 4, replaces the entry-3
			// amounts.
			this.currentMaxObjective.text = mission.goldGoal.ToString();

			this.bronzeSlider.gameObject.SetActive(true);
			this.bronzeSlider.handleRect.gameObject.SetActive(true);
			if (atm != null && atm.firstBronze.Equals(Player.instance.userData.allianceId))
			{
				this.firstBronze.activeFirst(true);
				this.rewardFirstPins[0].SetActive(true);
				this.rewardAmountCup[0].color = this.colorIfFirst;

				for (int i = 0; i < this.rewardAmountCup.Length; i++)
				{
					this.rewardAmountCup[i].color = this.colorIfFirst;
					this.rewardAmountCup[i].text = "x" + (Player.instance.resultForMedals[i] + Player.instance.resultForMedals[3]);

				}
			}
			else
			{
				this.rewardValidPins[0].SetActive(true);
			}


			this.silverSlider.gameObject.SetActive(true);
			this.silverSlider.handleRect.gameObject.SetActive(true);
			if (atm != null && atm.firstSilver.Equals(Player.instance.userData.allianceId))
			{
				this.firstSilver.activeFirst(true);
				this.rewardValidPins[0].SetActive(true);
				this.rewardFirstPins[0].SetActive(false);

				this.rewardFirstPins[1].SetActive(true);
				this.rewardAmountCup[1].color = this.colorIfFirst;

				for (int i = 0; i < this.rewardAmountCup.Length; i++)
				{
					this.rewardAmountCup[i].color = this.colorIfFirst;
					this.rewardAmountCup[i].text = "x" + (Player.instance.resultForMedals[i] + Player.instance.resultForMedals[4]);

				}
			}
			else
			{
				this.rewardValidPins[1].SetActive(true);
			}

			// From here on the goal text targets gold, even when the score is already past it.
			this.objective.text = this.objective.text.Replace("_VALUE", "<color=#" + medalHexaColors[2] + ">" + mission.goldGoal + "</color>");
			if (mission.score >= mission.goldGoal)
			{
				this.goldSlider.gameObject.SetActive(true);
				this.goldSlider.handleRect.gameObject.SetActive(true);

                // Past gold, the target shows the world record only when one exists and beats the
                // score; otherwise it shows the score itself.
                if (atm != null && atm.allianceWorldRecord != null && atm.worldRecord > mission.score)
                {
                    this.currentMaxObjective.text = atm.worldRecord.ToString();
                }
                else
                {
                    this.currentMaxObjective.text = mission.score.ToString();
                }

				// Being first to gold makes entry 5 the bonus for every cup and turns the bronze
				// and silver first pins back into valid pins, leaving only the gold first pin.
				if (atm != null && atm.firstGold.Equals(Player.instance.userData.allianceId))
				{
					this.firstGold.activeFirst(true);
					this.rewardValidPins[0].SetActive(true);
					this.rewardFirstPins[0].SetActive(false);
					this.rewardValidPins[1].SetActive(true);
					this.rewardFirstPins[1].SetActive(false);

					this.rewardFirstPins[2].SetActive(true);
					this.rewardAmountCup[2].color = this.colorIfFirst;
					for (int i = 0; i < this.rewardAmountCup.Length; i++)
					{
						this.rewardAmountCup[i].color = this.colorIfFirst;
						this.rewardAmountCup[i].text = "x" + (Player.instance.resultForMedals[i] + Player.instance.resultForMedals[5]);

					}
				}
				else
				{
					this.rewardValidPins[2].SetActive(true);
				}

				// Once gold is reached, the bronze and silver cup amounts are cleared and the gold
				// group is shown at full alpha.
				this.rewardAmountCup[0].text = string.Empty;
				this.rewardAmountCup[1].text = string.Empty;
				this.rewardInProgress[2].alpha = 1;
			}
			else
			{
				// Between silver and gold, the cup 0 text is cleared and cups 2 and up are dimmed
				// to the inactive color.
				this.rewardAmountCup[0].text = string.Empty;
				for (int i = 2; i < this.rewardAmountCup.Length; i++)
				{
					this.rewardAmountCup[i].color = this.colorIfNotActivated;
				}
			}
			this.rewardInProgress[0].alpha = 1;
			this.rewardInProgress[1].alpha = 1;
		}
		this.setReward();

		// Bars are ratios against the current target, clamped to 0.01..1 so they are never fully
		// empty. With goals 100 and 200 and a score of 150, the completed and bronze bars are 0.5
		// and progression is 0.75.
		if (mission.score < mission.bronzeGoal)
		{
			this.completedSlider.value = 0;
			this.progressionSlider.value = Mathf.Clamp((float)mission.score / (float)mission.bronzeGoal, 0.01f, 1f);

			this.goalMedal.activeMedal("bronze");
		}
		else if (mission.score < mission.silverGoal)
		{
			this.completedSlider.value = Mathf.Clamp((float)mission.bronzeGoal / (float)mission.silverGoal, 0.01f, 1f);
			this.bronzeSlider.value = Mathf.Clamp((float)mission.bronzeGoal / (float)mission.silverGoal, 0.01f, 1f);
			this.progressionSlider.value = Mathf.Clamp((float)mission.score / (float)mission.silverGoal, 0.01f, 1f);

			this.goalMedal.activeMedal("silver");
		}
		else if (mission.score < mission.goldGoal)
		{
			this.completedSlider.value = Mathf.Clamp((float)mission.silverGoal / (float)mission.goldGoal, 0.01f, 1f);
			this.bronzeSlider.value = Mathf.Clamp((float)mission.bronzeGoal / (float)mission.goldGoal, 0.01f, 1f);
			this.silverSlider.value = Mathf.Clamp((float)mission.silverGoal / (float)mission.goldGoal, 0.01f, 1f);
			this.progressionSlider.value = Mathf.Clamp((float)mission.score / (float)mission.goldGoal, 0.01f, 1f);

			this.goalMedal.activeMedal("gold");
		}
		else
		{

			this.goalMedal.gameObject.SetActive(false);
			this.goalWR.SetActive(true);

            // Past gold, the scale is the world record when there is one, else the score. With
            // gold 300, a record of 600 and a score of 450, the completed and gold bars are 0.5
            // and progression is 0.75.
            int maxScore = atm != null && atm.allianceWorldRecord != null ? atm.worldRecord : mission.score;
			

			this.completedSlider.value = Mathf.Clamp((float)mission.goldGoal / (float)maxScore, 0.01f, 1f);
			this.bronzeSlider.value = Mathf.Clamp((float)mission.bronzeGoal / (float)maxScore, 0.01f, 1f);
			this.silverSlider.value = Mathf.Clamp((float)mission.silverGoal / (float)maxScore, 0.01f, 1f);
			this.goldSlider.value = Mathf.Clamp((float)mission.goldGoal / (float)maxScore, 0.01f, 1f);
			this.progressionSlider.value = Mathf.Clamp((float)mission.score / (float)maxScore, 0.01f, 1f);


		}


		if (mission.statsUsers.Count > 0)
		{
			List<string> alreadyDone = new List<string>();

			// Picks up to ten users by repeated maximum search. Each pass takes the highest score
			// not yet picked, ties go to the earliest in enumeration, and ranks start at 1.
			for (int i = 1; alreadyDone.Count < mission.statsUsers.Count && i <= 10; i++)
			{
				string userSelected = string.Empty;
				int maxScoreUser = -1;
				foreach (KeyValuePair<string, int> kp in mission.statsUsers)
				{
					if (!alreadyDone.Contains(kp.Key) && kp.Value > maxScoreUser)
					{
						userSelected = kp.Key;
						maxScoreUser = kp.Value;
					}

				}
				alreadyDone.Add(userSelected);

				// An existing row that shows the same name is reused; otherwise a new row is added
				// at the end of classementRoot.
				MissionClassementObj concerned = this.userClassementItems.Find(c => c.name.text == userSelected);
				if (concerned == null)
				{
					GameObject newclassementObj = GameObject.Instantiate(this.modelPlayerClassement);
					newclassementObj.transform.SetParent(this.classementRoot.transform);
					newclassementObj.transform.localPosition = Vector3.zero;
					newclassementObj.transform.localScale = Vector3.one;
					newclassementObj.transform.SetAsLastSibling();
					concerned = newclassementObj.GetComponent<MissionClassementObj>();
					userClassementItems.Add(concerned);
				}
				concerned.rank.text = i + ".";
				concerned.name.text = userSelected;
				concerned.score.text = maxScoreUser.ToString();
			}

			// Rows for users not picked this time are destroyed and removed from the list. When
			// statsUsers is empty, this whole block is skipped and the old rows stay.
			List<MissionClassementObj> listToDelete = this.userClassementItems.FindAll(c => !alreadyDone.Contains(c.name.text));
			if (listToDelete.Count > 0)
			{
				foreach (MissionClassementObj mco in listToDelete)
				{
					GameObject.Destroy(mco.gameObject);
				}
				this.userClassementItems.RemoveAll(c => !alreadyDone.Contains(c.name.text));
			}
		}

	}



	/// <summary>
	/// The sprite and the text both come from keys built from rewardType, so type X gives
	/// "iconmissions_X" and "Challenge_reward_X".
	/// </summary>
	public void setReward()
	{
		this.rewardImage.sprite = GUIContentManager.instance.getRewardSprite("iconmissions_" + this.mission.rewardType);
		this.rewardText.text = GameLocalization.instance.Get("Challenge_reward_" + this.mission.rewardType);
	}
}
