/*
 * Builds the campaign analytics screen: for campaign levels 1 to 50 it gathers recorded campaign
 * results dated on or after a date typed by the user, adds one row per level that has results, and
 * draws several graphs of power force and user counts. Calls to refresh run the reload coroutine,
 * which clears the old rows, runs the base reload, computes the per-level data, and then builds
 * the separately refreshable graph of winners below an adjusted ideal power force. The start date
 * and the graph from reloadUserUnderGraph are kept in fields, so that graph can be rebuilt alone
 * through refreshOnlyPFGraph.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using PlayerIOClient;
using Facebook.MiniJSON;

// Son interface permet de préciser une date précise de début de l'étude, au delà de celle-ci.

public class AnalyticDisplayCampaign : AnalyticsBoardResult
{
	/// <summary>
	/// Its child objects named Levels/Level01 to Levels/Level50 supply each level's ideal power
	/// force through CampaignLevelBuilder.
	/// </summary>
	public GameObject combatCreatorManager;
	
	/// <summary>
	/// Template that is cloned for each level row and placed under tableCampaign.
	/// </summary>
	public GameObject objectCampaign;
	public Transform tableCampaign;

	public InputField dayCampaign, monthCampaign, yearCampaign;
	/// <summary>
	/// Set by reload and read again by reloadUserUnderGraph, so that graph uses the same start date
	/// as the rest of the screen.
	/// </summary>
	private DateTime campaignDate;

	/// <summary>
	/// Level rows built by instanceCampaignObject, destroyed at the start of the next reload.
	/// </summary>
	private List<GameObject> trashCampaignObject;

	public InputField percentIdealPF;
	/// <summary>
	/// Kept so that rebuilding this single graph can destroy the previous one first.
	/// </summary>
	private AnalyticsGraphicStandard graphIdealPF;

	private void Awake()
	{
		trashCampaignObject = new List<GameObject>();

		// Prefills the date fields with the cohort's start of creation, which becomes the default
		// lower bound for results.
		dayCampaign.text = AnalyticsEngine.instance.cohortDefinition.startCreation.Day.ToString("0");
		monthCampaign.text = AnalyticsEngine.instance.cohortDefinition.startCreation.Month.ToString("0");
		yearCampaign.text = AnalyticsEngine.instance.cohortDefinition.startCreation.Year.ToString("0000");

	}

	public void refresh()
	{
		StartCoroutine(reload());
	}

	public override IEnumerator reload()
	{
		foreach(GameObject g in trashCampaignObject)
			Destroy(g);
		// Destroy takes effect at the end of the frame, so these yields let the old rows go before
		// new ones are added to the table.
		yield return 0;
		yield return 0;

		yield return StartCoroutine(base.reload());

		try{
			// A non-numeric field or an impossible date such as 31/2 throws, and the study then
			// starts from the fallback date.
			campaignDate = new DateTime(int.Parse(yearCampaign.text), int.Parse(monthCampaign.text), int.Parse(dayCampaign.text));
		}catch(Exception){campaignDate = new DateTime(2010, 1, 1);} // Date minimal.

		Dictionary<int, float> usersPerLevel = new Dictionary<int, float>();
		Dictionary<int, float> averageKingLevel = new Dictionary<int, float>();
		Dictionary<int, float> idealPFPerLevel = new Dictionary<int, float>();
		Dictionary<int, float> averageLoserForce = new Dictionary<int, float>();


		// Keyed by player id; if several users share an id, the last one read wins.
		Dictionary<string, DateTime> lastAccountCreation = new Dictionary<string, DateTime>();
		int totalClosed = 0;
		foreach(User user in AnalyticsEngine.instance.users){
			lastAccountCreation[user.userId] = user.accountCreationDate;
			// A user counts toward every level up to their highest: a max level of 3 adds one to
			// levels 1, 2 and 3.
			if(user.maxCampainLevel>0)
				for(int i=1; i<=user.maxCampainLevel; i++)
					if(usersPerLevel.ContainsKey(i))
						usersPerLevel[i]++;
					else
						usersPerLevel[i] = 1;
		}
		

		Dictionary<int, float> howManyPeopleWinPerLevelMinimal = new Dictionary<int, float>();
		Dictionary<int, float> howManyPeopleWinPerLevelMaximal = new Dictionary<int, float>();
		Dictionary<int, Dictionary<string, float>> idealPFValueWinPerLevel = new Dictionary<int, Dictionary<string, float>>();
		Dictionary<int, Dictionary<string, float>> idealPFValueLosedPerLevel = new Dictionary<int, Dictionary<string, float>>();
		for(int i=1; i<51; i++){
			List<CampainResults> results = AnalyticsEngine.instance.campainResults.FindAll(c=> DateTime.Compare(c.date, campaignDate)>=0 && c.level==i);
			int averageNumber = 0;
			float averageLevel = 0;

			// i.ToString("00") pads the index, so level 7 is looked up as Levels/Level07.
			float idealPF = combatCreatorManager.transform.Find("Levels/Level"+i.ToString("00")).GetComponent<CampaignLevelBuilder>().powerForce;
			
			// Large starting value so the first win always replaces it; reset to 0 below when the
			// level has no wins.
			float winMinPF = 100000000.0f;
			float loseMaxPF = 0;
			float averageBeneathIdealPF = 0;
			float averageBeneathIdealPFCount = 0;
			float averageAboveIdealPF = 0;
			float averageAboveIdealPFCount = 0;

			float winCount = 0;
			float loseCount = 0;

			List<float> ratioLosePerShipCount = new List<float>();
			List<float> accountAge = new List<float>();
			foreach(CampainResults cr in results){
				if(cr.win){
					winCount++;

					Ship boss = cr.shipsUsed.Find(c=> c.type==Ship.ShipType.hero);
					if(boss != null){
						averageLevel += boss.level;
						averageNumber++;
					}
					if(winMinPF > cr.powerForce)
						winMinPF = cr.powerForce;
					if(cr.powerForce < idealPF){
						averageBeneathIdealPF += cr.powerForce;
						averageBeneathIdealPFCount++;
					}

					// Share of ships lost out of ships used in the win; 1 lost of 4 used gives
					// 0.25.
					ratioLosePerShipCount.Add((float)cr.shipsLost.Count/(float)cr.shipsUsed.Count);
					if(lastAccountCreation.ContainsKey(cr.playerId)){
						DateTime quitDate = cr.date;
						accountAge.Add((float)(quitDate-lastAccountCreation[cr.playerId]).TotalSeconds);
					}
					// Records the ideal power force for each level with at least one win; the
					// first graph uses it as its ideal line.
					howManyPeopleWinPerLevelMinimal[i] = idealPF;
				}else{
					loseCount++;
					if(loseMaxPF < cr.powerForce)
						loseMaxPF = cr.powerForce;
					if(cr.powerForce > idealPF){
						averageAboveIdealPF += cr.powerForce;
						averageAboveIdealPFCount++;
					}
					// Same as above for levels with at least one loss, used by the second graph.
					howManyPeopleWinPerLevelMaximal[i] = idealPF;
				}
			}
			if(winCount<=0){
				winMinPF = 0;
			}
			if(averageNumber>0)
				averageKingLevel[i] = averageLevel/averageNumber;
			idealPFValueWinPerLevel[i] = new Dictionary<string, float>();
			if(winCount>0){
				idealPFValueWinPerLevel[i].Add("Minimal", winMinPF);
				idealPFValueWinPerLevel[i].Add("Average below", (averageBeneathIdealPFCount==0)?
				                               0
				                               :
				                               averageBeneathIdealPF/averageBeneathIdealPFCount);
			}
			idealPFValueLosedPerLevel[i] = new Dictionary<string, float>();
			if(loseCount>0){
				idealPFValueLosedPerLevel[i].Add("Maximal", loseMaxPF);
				idealPFValueLosedPerLevel[i].Add("Average above", (averageAboveIdealPFCount==0)?
				                                 0
				                                 :
				                                 averageAboveIdealPF/averageAboveIdealPFCount);
			}
			// Keeps only the middle half of the sorted ages. With 8 ages the cut points are (int)2
			// and (int)6, so indices 0, 1 and 7 are dropped. Removal is by value, so any age equal
			// to a dropped one is also removed.
			if(accountAge.Count>4){
				List<float> toDelete = new List<float>();
				accountAge = accountAge.OrderBy(c=> c).ToList();
				int countCA = accountAge.Count;
				for(int r=0; r<countCA; r++)
					if(r<(int)(countCA*0.25f) || r>(int)(countCA*0.75f))
						toDelete.Add(accountAge[r]);
				accountAge.RemoveAll(c=> toDelete.Contains(c));
			}
			if(winCount>0 || loseCount>0){
				float efficacity = 1.0f;
				float averageAccountAge = 0;
				if(winCount>0){
					if(ratioLosePerShipCount.Count>0)
						efficacity = 1-ratioLosePerShipCount.Average(c=> c);
					if(accountAge.Count>0)
						averageAccountAge = accountAge.Average(c=> c);
				}
				// Gives a level that has results but no user at that level an explicit zero in the
				// users graph.
				if(!usersPerLevel.ContainsKey(i))
					usersPerLevel[i] = 0;
				// Win ratio is wins over all results; 3 wins and 1 loss give 0.75.
				instanceCampaignObject(i, (int)winCount, winCount/(winCount+loseCount), efficacity, averageAccountAge);
			}
		}


		AnalyticsGraphicStandard graph = getNewGraphicStandard();
		graph.init("Minimal and average PF of winner people below ideal PF", "Campaign Level",	string.Empty, "Power force", "PF",	"iconcourage");
		// Plots the Minimal and Average below values for each level against the ideal power force
		// of levels that had a win.
		graph.setMultidimentionalDatas(howManyPeopleWinPerLevelMinimal, idealPFValueWinPerLevel, false);
		graph.setIdealValues(howManyPeopleWinPerLevelMinimal);
		graph.setCompressionMethod(AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.NONE);
		graph.calc(true);
		
		graph = getNewGraphicStandard();
		graph.init("Maximal and average PF of loser people above ideal PF", "Campaign Level", string.Empty, "Power force", "PF", "iconcourage");
		graph.setMultidimentionalDatas(howManyPeopleWinPerLevelMaximal, idealPFValueLosedPerLevel, false);
		graph.setIdealValues(howManyPeopleWinPerLevelMaximal);
		graph.setCompressionMethod(AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.NONE);
		graph.calc(true);
		
		speedGraphConstruct("User per current campaign level",
		                    "Campaign level",
		                    string.Empty,
		                    "Users", "users",
		                    usersPerLevel,
		                    AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.MaxIsBest);

		speedGraphConstruct("Average king level per campaign won",
		                    "Campaign level",
		                    string.Empty,
		                    "King level", string.Empty,
		                    averageKingLevel,
		                    AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.NoRed);

		// Built last so this graph follows the other graphs; loaded is set only after it finishes.
		yield return StartCoroutine(reloadUserUnderGraph());
		


		loaded = true;
		yield return 0;
	}

	public void refreshOnlyPFGraph()
	{
		StartCoroutine(reloadUserUnderGraph());
	}

	public IEnumerator reloadUserUnderGraph()
	{
		yield return 0;

		if(graphIdealPF!=null)
			Destroy(graphIdealPF.gameObject);
		
		// Moves the threshold input's parent to the end of its siblings before the new graph is
		// created.
		percentIdealPF.transform.parent.SetAsLastSibling();
		
		Dictionary<int, float> peopleUnderPF = new Dictionary<int, float>();

		// An empty or invalid threshold falls back to the ideal PF itself.
		int percentThreshold;
		if(!int.TryParse(percentIdealPF.text, out percentThreshold))
			percentThreshold = 100;

		for(int i=1; i<51; i++){
			List<CampainResults> results = AnalyticsEngine.instance.campainResults.FindAll(c=> DateTime.Compare(c.date, campaignDate)>=0 && c.level==i);
			
			float idealPF = combatCreatorManager.transform.Find("Levels/Level"+i.ToString("00")).GetComponent<CampaignLevelBuilder>().powerForce;

			float valueInBelow = 0f;
			float count = 0f;
			foreach(CampainResults cr in results){
				// Only wins can fall below the threshold, but count includes losses, so the result
				// is the share of all results that were wins under the cutoff.
				if(cr.win)
					if(cr.powerForce < idealPF*percentThreshold/100.0f)
						valueInBelow++;
				count++;
			}

			// Levels with no results get no entry; 2 qualifying wins out of 5 results give 40.
			if(count>0)
				peopleUnderPF[i] = valueInBelow/count*100.0f;
		}

		
		graphIdealPF = getNewGraphicStandard();
		graphIdealPF.init("Percent users below ideal power force (adjusted)", "Campaign Level",	string.Empty, "Users", "%", "iconcourage");
		graphIdealPF.setDatas(peopleUnderPF);
		graphIdealPF.setCompressionMethod(AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.NONE);
		graphIdealPF.setColorMethod(AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.MinIsBest);
		graphIdealPF.calc(true);

		yield return 0;
	}


	// Cette methode des objets qui servent de montre pour l'etat du niveau de campaiagn du joueur
	public void instanceCampaignObject(int level, int users, float winRatio, float armyRatio, float realtime)
	{
		// The clone starts inactive like the template presumably is, and is enabled only after
		// being placed in the table.
		GameObject c = Instantiate(objectCampaign, objectCampaign.transform.position, objectCampaign.transform.rotation) as GameObject;
		c.transform.SetParent(tableCampaign);
		// Reset after reparenting so the row takes the table's scale and position instead of
		// keeping the template's.
		c.transform.localScale = Vector3.one;
		c.transform.localPosition = Vector3.zero;
		c.transform.SetAsLastSibling();
		c.SetActive(true);
		c.GetComponent<AnalyticsCampainLevel>().init(level, users, winRatio, armyRatio, realtime);

		// Tracked so the next reload can destroy it.
		trashCampaignObject.Add(c);
	}

	// Methode qui contruit un graphique de barre verticale
	public void speedGraphConstruct(string title,
	                                string xAxis, string xAxisUnit,
	                                string yAxis, string yAxisUnit,
	                                Dictionary<int, float> graphValue,
	                                AnalyticsGraphicStandard.AnalyticsGraphicColorMethod colorMethod = AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.RedIsBest)
	{
		// Builds the graph with no compression and the given colouring; callers that do not pass a
		// colour method get RedIsBest.
		AnalyticsGraphicStandard graph = getNewGraphicStandard();
		graph.init(title, xAxis,	xAxisUnit, yAxis, yAxisUnit, "iconcourage");
		graph.setDatas(graphValue);
		graph.setCompressionMethod(AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.NONE);
		graph.setColorMethod(colorMethod);
		graph.calc(true);
	}













}
