/*
 * Builds a leaver report: after the base reload, it picks users whose last connection is older
 * than a chosen number of days before a reference day, and sorts them into tutorial leavers and
 * post-tutorial leavers. Post-tutorial leavers feed histograms of campaign level, rank, player
 * level and tries at their next campaign level. Sessions from each leaver's first day feed a
 * play-time histogram. Every histogram becomes one graph through speedGraphConstruct, and loaded
 * is set last. City level and ranking helpers sit alongside, working from island research levels
 * and positions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;


public class AnalyticDisplayAFK : AnalyticsBoardResult {
	
	#region Variables
	
	/// <summary>
	/// Text field holding the inactivity threshold in days; it is parsed on every reload.
	/// </summary>
	public InputField leaversDays;
	private int leaveDay;
	
	#endregion
	
	#region Logic
	
	// Use this for initialization
	public new void Awake () {
	}

	// reload dataAnalysis
	public new void refresh() {
		// The work runs as a coroutine, so results appear only after reload finishes and sets
		// loaded.
		StartCoroutine(reload());
	}
	
	// recup data and store in dataAnalysis variables
	public override IEnumerator reload() {
		// Waits one frame, then lets the base reload finish completely before the leaver data is
		// read.
		yield return 0;
		yield return StartCoroutine(base.reload());
		
		int [] globalLeavers = new int[19];
		// The reference day is the cohort's end of creation when cohort creation is set, otherwise
		// the data day.
		DateTime campainStart = AnalyticsEngine.instance.cohortDefinition.creation?AnalyticsEngine.instance.cohortDefinition.endCreation:AnalyticsEngine.instance.dataDay;
		
		List<User> users = AnalyticsEngine.instance.users;
		List<int> campainLevelOfLeavers = new List<int>();
		List<int> rankLevelOfLeavers = new List<int>();
		List<int> kingLevelOfLeavers = new List<int>();
		List<int> gameTimeForLeavers = new List<int>();
		Dictionary<int,List<int>> tryOrLoseCampainLevel = new Dictionary<int, List<int>>();
		int meanInterActionLength = 0;
		int nbMean = 0;

		// int.Parse throws a FormatException on text that is not an integer, so the field must
		// hold digits.
		leaveDay = int.Parse(leaversDays.text);
		// With leaveDay 7, a user last seen 8 days before the reference day is kept, while one
		// seen 5 days before is dropped.
		users = users.FindAll(c => DateTime.Compare(c.lastConnection,campainStart.AddDays(-leaveDay)) < 0);
		
		foreach(User user in users) {
			// Stays null when the user has no session entry; the session block below is then
			// skipped.
			List<Session> sessions = null;
			if(AnalyticsEngine.instance.sessionsPerUser.ContainsKey(user.userId))
				sessions = AnalyticsEngine.instance.sessionsPerUser[user.userId];
			// A step below 18 means the user left during the tutorial and is counted at index
			// step+1, up to index 18 of the 19 slots. All other leavers go into the post-tutorial
			// lists.
			if(user.tutoStep < 18) {
				globalLeavers[user.tutoStep+1]++;
			} else {
				campainLevelOfLeavers.Add(user.maxCampainLevel);
				rankLevelOfLeavers.Add(user.playerRank);
				kingLevelOfLeavers.Add(user.playerLevel);
				
				// Counts this player's campaign results at the level just above their highest
				// reached level.
				IEnumerable<CampainResults> campainTryForLevel = AnalyticsEngine.instance.campainResults.Where(c=>(c.playerId == user.userId && c.level == user.maxCampainLevel+1));
				
				// Try counts are grouped by the highest level reached, so several leavers stuck at
				// the same level share one list.
				if(!tryOrLoseCampainLevel.ContainsKey(user.maxCampainLevel)) {
					tryOrLoseCampainLevel.Add(user.maxCampainLevel, new List<int>());
				}
				tryOrLoseCampainLevel[user.maxCampainLevel].Add(campainTryForLevel.Count());
			}
			
			if(sessions != null && sessions.Count > 0) {
				
				DateTime firstSessionStart = sessions.OrderBy(c=>c.date).First().date;
				DateTime dataDay = AnalyticsEngine.instance.dataDay;
				
				// Both windows include the boundary: sessions up to exactly 24 hours or 1 hour
				// after account creation are kept.
				List<Session> firstDaySessions = sessions.Where(c=>DateTime.Compare(c.date,user.accountCreationDate.AddHours(24))<=0).OrderBy(c=>c.date).ToList();
				List<Session> firstHourSessions = sessions.Where(c=>DateTime.Compare(c.date,user.accountCreationDate.AddHours(1))<=0).OrderBy(c=>c.date).ToList();
				
				List<Vector2> durations = null;
				if(firstHourSessions.Count > 0) {
				
					durations = new List<Vector2>();
					DateTime connectionDate = firstHourSessions.First().date;
					for(int i = 0; i < firstHourSessions.Count; ++i) {
						// Each entry spans from seconds since the first early session to that
						// value plus the session length. Only the number of entries is accumulated
						// below.
						durations.Add(new Vector2((float)(firstHourSessions[i].date-connectionDate).TotalSeconds,
						                          (float)(firstHourSessions[i].date-connectionDate).TotalSeconds+firstHourSessions[i].length
						                          ));
					}
					
					meanInterActionLength += durations.Count();
					nbMean++;
					
				}

				if(firstDaySessions.Count > 0) {
					
				    int gameTime = 0;
					foreach(Session session in firstDaySessions) {
						// Each session counts its whole minutes plus one, so a 125-second session
						// adds 3 minutes.
						gameTime += (int)(session.length/60) + 1;
					}
					
					gameTimeForLeavers.Add(gameTime);
				}
			}

		}
		
		
		Dictionary<int, float> campainLevelOfLeaversDictionary = new Dictionary<int, float>();
		if(campainLevelOfLeavers.Count() > 0) {
			int max = campainLevelOfLeavers.Max(c=>c);
			// Builds a zero-filled histogram from 0 to the maximum; levels [2,2,5] give keys 0 to
			// 5, with 2 mapped to 2, 5 mapped to 1 and the rest to 0.
			for(int i = 0; i <= max; ++i) {
				campainLevelOfLeaversDictionary[i] = (float)campainLevelOfLeavers.Count(c=>c==i);
			}
		}


		Dictionary<int, float> numberOfTryForCampainLevel = new Dictionary<int, float>();
		if(tryOrLoseCampainLevel.Count() > 0) {
			// Key i+1 holds the mean tries at level i+1 among leavers stuck at level i. A level
			// with no leavers gets 0, and the float divisor keeps fractions.
			int max = tryOrLoseCampainLevel.Max(c=>c.Key);
			for(int i = 0; i <= max; ++i) {
				if(tryOrLoseCampainLevel.ContainsKey(i))
					numberOfTryForCampainLevel[i+1] = tryOrLoseCampainLevel[i].Sum(c=>c)/(float)tryOrLoseCampainLevel[i].Count();
				else
					numberOfTryForCampainLevel[i+1] = 0;
			}
		}


		Dictionary<int, float> rankLevelOfLeaversDictionary = new Dictionary<int, float>();
		if(rankLevelOfLeavers.Count() > 0) {
			int max = rankLevelOfLeavers.Max(c=>c);
			for(int i = 0; i <= max; ++i) {
				rankLevelOfLeaversDictionary[i] = (float)rankLevelOfLeavers.Count(c=>c==i);
			}
		}


		Dictionary<int, float> kingLevelOfLeaversDictionary = new Dictionary<int, float>();
		if(kingLevelOfLeavers.Count() > 0) {
			int max = kingLevelOfLeavers.Max(c=>c);
			for(int i = 0; i <= max; ++i) {
				kingLevelOfLeaversDictionary[i] = (float)kingLevelOfLeavers.Count(c=>c==i);
			}
		}
		

		Dictionary<int, float> tutorialLeaversDictionnary = new Dictionary<int, float>();

		for(int i = 0; i < globalLeavers.Length; ++i) {
			tutorialLeaversDictionnary[i] = (float)globalLeavers[i];
		}

		// The percentage is taken against all users, not just the filtered leavers; 30 tutorial
		// leavers out of 600 users gives 5.
		float leaversPercentage = globalLeavers.Sum(c=>c)/(float)AnalyticsEngine.instance.users.Count*100;
		speedGraphConstruct("Leavers at tutorial","Total lost users",leaversPercentage,"% users","Tutorial step","","Leavers","%",tutorialLeaversDictionnary);

		if(campainLevelOfLeaversDictionary.Count() > 0 )
			speedGraphConstruct("Campain level of leavers","",0,"","Level","","Leavers","users",campainLevelOfLeaversDictionary, AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.MinIsBest);

		if(numberOfTryForCampainLevel.Count() > 0 )
			speedGraphConstruct("Number of try for campaign level","",0,"","Campaign level","","Lost battles","tries",numberOfTryForCampainLevel, AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.MinIsBest);

		if(rankLevelOfLeaversDictionary.Count() > 0 )
			speedGraphConstruct("King level of leavers","",0,"","King level","","Leavers","users",rankLevelOfLeaversDictionary, AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.MinIsBest);
		
		if(kingLevelOfLeaversDictionary.Count() > 0 )
			speedGraphConstruct("City level of leavers","",0,"","City level","","Leavers","users",kingLevelOfLeaversDictionary, AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.MinIsBest);
			
		if(gameTimeForLeavers.Count > 0) {
			Dictionary<int,float> gameForPlayerLevel = new Dictionary<int, float>();

			int max = gameTimeForLeavers.Max(c=>c);
			// Buckets leavers by total first-day minutes, filling unplayed minute counts with 0.
			for(int i = 0; i <= max; ++i) {
				gameForPlayerLevel[i] = gameTimeForLeavers.Count(c=>c==i);
			}
			
			speedGraphConstruct("User per minute of play during first 24 hours","",0,"","Real play time","mn","Leavers","users",gameForPlayerLevel, AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.MaxIsBest, AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.AVERAGE);
		}

		// Set only after every graph has been built.
		loaded = true;
	}
	
	
	// construct a one data speed graph
	public void speedGraphConstruct(string title, string generalInfo, float generalValue, string infoUnit, string xAxis, string xAxisUnit, string yAxis, string yAxisUnit, Dictionary<int, float> graphValue, AnalyticsGraphicStandard.AnalyticsGraphicColorMethod colorMethod = AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.MinIsBest, AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod compressMethod = AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.NONE) {
		
		// Each call adds a new graph. The general info line is set only when its label is
		// non-empty, and calc runs last, after data, compression and color are set.
		AnalyticsGraphicStandard analyticGraph = base.getNewGraphicStandard();
		analyticGraph.init(title, xAxis, xAxisUnit, yAxis, yAxisUnit, "iconbarbarianact");
		if(!String.IsNullOrEmpty(generalInfo)) {
			analyticGraph.setGeneralInfo(generalInfo, generalValue , infoUnit);
		}
		analyticGraph.setDatas(graphValue);
		analyticGraph.setCompressionMethod(compressMethod);
		analyticGraph.setColorMethod(colorMethod);
		
		analyticGraph.calc(true);
	}
	
	/// <summary>
	/// Position 0 scores 10 and position 3 scores 7; positions above 10 go negative.
	/// </summary>
	public int getRankingScore(int position) {
		return 10-position;
	}

	/// <summary>
	/// Returns true only for the fourteen listed action kinds.
	/// </summary>
	public bool isActionRevelent(ActionSession.Actions act) {
		return act == ActionSession.Actions.BoatLost ||
			act == ActionSession.Actions.BoatRez ||
			act == ActionSession.Actions.Campain ||
			act == ActionSession.Actions.Connection ||
			act == ActionSession.Actions.Duel ||
			act == ActionSession.Actions.ItemBought ||
			act == ActionSession.Actions.MedalsBought ||
			act == ActionSession.Actions.missionFinished ||
			act == ActionSession.Actions.ResearchBought ||
			act == ActionSession.Actions.ResearchFinished ||
			act == ActionSession.Actions.ResearchStart ||
			act == ActionSession.Actions.VisitFriend ||
			act == ActionSession.Actions.WorkerBoost ||
			act == ActionSession.Actions.WorkerBought;
	}

	/// <summary>
	/// Uses substring matching rather than equality, so "Duel" is found inside an entry such as
	/// "DuelWon".
	/// </summary>
	public bool isAlreadyHere(List<string> actionStringList, string actionString) {
		for(int i = 0; i < actionStringList.Count; ++i) {
			if(actionStringList[i].Contains(actionString)) return true;
		}
		return false;
	}

	/// <summary>
	/// Islands with no researches score 0. Otherwise it averages a set of building levels that
	/// grows with the town hall level: 5 buildings at level 1, 7 at level 2 and 8 at level 3 or
	/// above. A town hall at level 2 with levels summing to 14 gives 2. A town hall below 1 also
	/// gives 0.
	/// </summary>
	public float getCityLevel(UserIsland island) {
		if(island.researches.Count == 0) {
			return 0;
		}
		
		if(buildingLevel(island, "townHall") == 1) {
			return (buildingLevel(island, "townHall")+
			        buildingLevel(island, "goldMine")+
			        buildingLevel(island, "harbour")+
			        buildingLevel(island, "shipYard")+
			        buildingLevel(island, "warehouse"))/5;
		} else if(buildingLevel(island, "townHall") == 2) {
			return (buildingLevel(island, "townHall")+
			        buildingLevel(island, "goldMine")+
			        buildingLevel(island, "harbour")+
			        buildingLevel(island, "shipYard")+
			        buildingLevel(island, "warehouse")+
			        buildingLevel(island, "manaMine")+
			        buildingLevel(island, "commandCenter"))/7;
		} else if(buildingLevel(island, "townHall") >= 3) {
			return (buildingLevel(island, "townHall")+
			        buildingLevel(island, "goldMine")+
			        buildingLevel(island, "harbour")+
			        buildingLevel(island, "shipYard")+
			        buildingLevel(island, "warehouse")+
			        buildingLevel(island, "manaMine")+
			        buildingLevel(island, "commandCenter")+
			        buildingLevel(island, "laboratory"))/8;
		} else return 0;
	}

	/// <summary>
	/// First throws InvalidOperationException when the island has no research with that id, so
	/// every building named above must be present.
	/// </summary>
	public float buildingLevel(UserIsland island, string name) {
		return island.researches.First(c=>c.id == name).researchLevel;
	}
	#endregion
}
