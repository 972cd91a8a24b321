/*
 * Builds a technical-performance board from the scene-loading events recorded in each user's
 * sessions. reload gathers load times and counts per device model and scene, then pools them into
 * overall averages. It shows those averages as info panels, one bar per device for SplashToIsland
 * loads, and one stacked bar per device for the scenes that appear in the sceneColors legend.
 * Finally it reorders every panel by sibling index to fix the layout. speedGraphConstruct and
 * limitByWarehouse are standalone helpers that reload does not use.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Linq;

public class AnalyticDisplayTechStatus : AnalyticsBoardResult
{
	public GameObject titlePanel;
	/// <summary>
	/// Each child's name is a scene name. Its Image color becomes that scene's bar color, and its
	/// child index sets the scene's order within a stacked bar.
	/// </summary>
	public GameObject sceneColors;

	/// <summary>
	/// Template that is cloned under its own parent for every device bar, then activated.
	/// </summary>
	public GameObject lineGraph;

	/// <summary>
	/// Gradient stops, spaced evenly from 0 to 1, used to color SplashToIsland bars.
	/// </summary>
	public List<Color> splashToIslandColor;

	/// <summary>
	/// Splits 0..1 into Count-1 equal segments and lerps inside the first segment whose end is at
	/// or above value. With three colors, 0.75 falls in segment [0.5,1] at t=0.5, halfway between
	/// colors 1 and 2. Values above 1 return the last color. Values below 0 land in segment 0 with
	/// a negative t, which Color.Lerp clamps to the first color. A single color skips the loop and
	/// is returned as is.
	/// </summary>
	public Color getColorFromPercent(float value)
	{
		for(int i=0;i<splashToIslandColor.Count-1;i++)
		{
			float begSplashTo = (float)i/(splashToIslandColor.Count-1);
			float endSplashTo = (float)(i+1)/(splashToIslandColor.Count-1);
			if(value <= endSplashTo)
			{
				return Color.Lerp(splashToIslandColor[i],splashToIslandColor[i+1],(value-begSplashTo)/(endSplashTo-begSplashTo));
			}
		}
		return splashToIslandColor.Last();
	}

	public void Awake()
	{

	}

	/// <summary>
	/// Waits two frames and then the base reload before reading AnalyticsEngine data.
	/// </summary>
	public override IEnumerator reload ()
	{
		yield return 0;
		yield return 0;
		yield return StartCoroutine(base.reload ());

		DateTime dateUserStart = AnalyticsEngine.instance.cohortDefinition.creation ? AnalyticsEngine.instance.cohortDefinition.startCreation : new DateTime(2014,4,9);
		DateTime dateUserEnd = AnalyticsEngine.instance.cohortDefinition.creation ? AnalyticsEngine.instance.cohortDefinition.endCreation : AnalyticsEngine.instance.dataDay;
		
		if(DateTime.Compare(dateUserStart,new DateTime(2014,4,9)) < 0)
		{
			dateUserStart = new DateTime(2014,4,9);
		}
		if(DateTime.Compare(dateUserEnd,AnalyticsEngine.instance.dataDay) >= 0)
		{
			dateUserEnd = new DateTime(AnalyticsEngine.instance.dataDay.Year,AnalyticsEngine.instance.dataDay.Month,AnalyticsEngine.instance.dataDay.Day);
			dateUserEnd = dateUserEnd.AddDays(1);
		}
		List<User> userToCheck = AnalyticsEngine.instance.users;
		Dictionary<string,Dictionary<string,float>> timePerScene = new Dictionary<string,Dictionary<string,float>>();
		Dictionary<string,Dictionary<string,float>> sceneLoadingCount = new Dictionary<string,Dictionary<string,float>>();

		Dictionary<string, Color> colorPerScene = new Dictionary<string, Color> ();
		Dictionary<string,int> orderScene = new Dictionary<string,int>();
		for (int i=0; i<sceneColors.transform.childCount; i++) {
			colorPerScene[sceneColors.transform.GetChild(i).name] = sceneColors.transform.GetChild(i).GetComponent<Image>().color;
			orderScene[sceneColors.transform.GetChild(i).name] = i;
		}

		foreach(User u in AnalyticsEngine.instance.users)
		{
			if (!AnalyticsEngine.instance.sessionsPerUser.ContainsKey(u.userId)) continue;
			List<Session> ses = AnalyticsEngine.instance.sessionsPerUser[u.userId];
			foreach(Session s in ses)
			{
				// Set per session. Once tutoCombat or IntroBattle has loaded, later SplashToIsland
				// loads in that same session are left out of the totals.
				bool wasInIntro = false;
				foreach(ActionSession ases in s.actionsSession)
				{
					if(ases.action == ActionSession.Actions.SceneLoading)
					{
						// The two dictionaries always gain a device key together, so lookups in
						// sceneLoadingCount by a key taken from timePerScene succeed.
						if(!timePerScene.ContainsKey(s.deviceModel))
						{
							timePerScene[s.deviceModel] = new Dictionary<string, float>();
							sceneLoadingCount[s.deviceModel] = new Dictionary<string, float>();
						}
						if(ases.actionValues[0]=="tutoCombat" || ases.actionValues[0]=="IntroBattle")
						{
							wasInIntro = true;
						}
						if(!wasInIntro || ases.actionValues[0] != "SplashToIsland")
						{
							if(!timePerScene[s.deviceModel].ContainsKey(ases.actionValues[0]))
							{
								// actionValues[0] is the scene name and actionValues[1] the load
								// time parsed as seconds. The count dictionary keeps how many
								// loads were summed, so the average is total divided by count.
								timePerScene[s.deviceModel][ases.actionValues[0]] = float.Parse(ases.actionValues[1]);
								sceneLoadingCount[s.deviceModel][ases.actionValues[0]] = 1;
							}
							else
							{
								timePerScene[s.deviceModel][ases.actionValues[0]] += float.Parse(ases.actionValues[1]);
								sceneLoadingCount[s.deviceModel][ases.actionValues[0]] += 1;
							}
						}
					}
				}
			}
		}
		// SplashToIsland and DownloadingTime are pooled across all devices. Every other scene is
		// pooled per scene name across devices.
		float averageSceneToIsland = 0f;
		float countAverage = 0f;

		float averageDownload = 0f;
		float countDownload = 0f;

		Dictionary<string,float> averageElseCount = new Dictionary<string,float>();
		Dictionary<string,float> countElse = new Dictionary<string,float>();
		float averageElseTotalCount = 0f;
		foreach(KeyValuePair<string,Dictionary<string,float>> kvp in timePerScene)
		{
			foreach(KeyValuePair<string,float> kvpScene in kvp.Value)
			{
				if(kvpScene.Key == "SplashToIsland")
				{
					averageSceneToIsland += kvpScene.Value;
					countAverage += sceneLoadingCount[kvp.Key][kvpScene.Key];
				}
				else if(kvpScene.Key == "DownloadingTime")
				{
					averageDownload += kvpScene.Value;
					countDownload += sceneLoadingCount[kvp.Key][kvpScene.Key];
				}
				else
				{
					if(!averageElseCount.ContainsKey(kvpScene.Key))
					{
						averageElseCount[kvpScene.Key] = kvpScene.Value;
						countElse[kvpScene.Key] = sceneLoadingCount[kvp.Key][kvpScene.Key];
					}
					else
					{
						averageElseCount[kvpScene.Key] += kvpScene.Value;
						countElse[kvpScene.Key] += sceneLoadingCount[kvp.Key][kvpScene.Key];
					}
				}
			}
		}

		float averageElseAvCount = 0f;
		float countElseAv = 0f;
		// averageElseTotalCount adds each scene's own mean, giving the time of one load of every
		// scene. For example, means of 2s and 3s give 5s. The other two sums give the mean over
		// all individual loads.
		foreach(KeyValuePair<string,float> kvp in averageElseCount)
		{
			averageElseTotalCount += kvp.Value / countElse[kvp.Key];
			averageElseAvCount += kvp.Value;
			countElseAv += countElse[kvp.Key];
		}

		AnalyticsInfoStandard dlInfo = getNewInfoStandard();
		// When no loads were counted, 0/0 in float gives NaN, and that is the text shown.
		dlInfo.setInfo("Average downloading time",  (averageDownload / countDownload).ToString("0.00")+"s");

		AnalyticsInfoStandard slInfo = getNewInfoStandard();
		slInfo.setInfo("Average Splash to Island time",  (averageSceneToIsland / countAverage).ToString("0.00")+"s");

		List<AnalyticsDeviceGraph> allSplashGraph = new List<AnalyticsDeviceGraph>();

		foreach(KeyValuePair<string,Dictionary<string,float>> kvp in timePerScene)
		{
			if(kvp.Value.ContainsKey("SplashToIsland"))
			{
				GameObject lineInst = (GameObject)Instantiate(lineGraph,lineGraph.transform.position,lineGraph.transform.rotation);
				lineInst.transform.SetParent(lineGraph.transform.parent);
				lineInst.transform.localScale = Vector3.one;
				lineInst.transform.localPosition = Vector3.zero;
				lineInst.SetActive(true);
				AnalyticsDeviceGraph adg = lineInst.GetComponent<AnalyticsDeviceGraph>();
				TechLineInfo tli = new TechLineInfo();
				// The scale is twice the global average, so a device at the average sits at 0.5 on
				// the color gradient. With a 4s average, a 6s device gives 6/8 = 0.75.
				tli.time = kvp.Value["SplashToIsland"] / sceneLoadingCount[kvp.Key]["SplashToIsland"];
				tli.color = getColorFromPercent(tli.time / ((averageSceneToIsland / countAverage) * 2f));
				adg.setTime(kvp.Key,tli.time,(averageSceneToIsland / countAverage) * 2f,new TechLineInfo[]{tli});
				allSplashGraph.Add(adg);
			}
		}

		AnalyticsInfoStandard elInfo = getNewInfoStandard();
		elInfo.setInfo("Average other scene cumulated loading time",  averageElseTotalCount.ToString("0.00")+"s");

		AnalyticsInfoStandard elAvInfo = getNewInfoStandard();
		elAvInfo.setInfo("Average loading scene time",  (averageElseAvCount / countElseAv).ToString("0.00")+"s");

		List<AnalyticsDeviceGraph> allElseGraph = new List<AnalyticsDeviceGraph>();
		
		foreach(KeyValuePair<string,Dictionary<string,float>> kvp in timePerScene)
		{
			List<TechLineInfo> tliList = new List<TechLineInfo>();
			foreach(KeyValuePair<string,float> kvpScene in kvp.Value)
			{
				// Only scenes listed in the sceneColors legend go into the stacked bar. A device
				// with none of them gets no bar.
				if(colorPerScene.ContainsKey(kvpScene.Key))
				{
					TechLineInfo tli = new TechLineInfo();
					tli.nameTech = kvpScene.Key;
					tli.time = kvp.Value[kvpScene.Key] / sceneLoadingCount[kvp.Key][kvpScene.Key];
					tli.color = colorPerScene[kvpScene.Key];
					tliList.Add(tli);
				}
			}
			if(tliList.Count > 0)
			{
				// Rescales each part so that the parts sum to maxValue, the mean per-scene time,
				// while keeping their proportions. For example, times 2 and 6 give a total of 8
				// and a maxValue of 4, and become 1 and 3.
				float totalTime = tliList.Sum(c=>c.time);
				float maxValue = totalTime / tliList.Count;
				foreach(TechLineInfo tli in tliList)
				{
					tli.time = (tli.time / totalTime) * maxValue;
				}
				// Stacks the parts in legend child order. Every name here is in orderScene,
				// because the filter above used colorPerScene, which has the same keys.
				tliList = tliList.OrderBy(c=>orderScene[c.nameTech]).ToList();
				GameObject lineInst = (GameObject)Instantiate(lineGraph,lineGraph.transform.position,lineGraph.transform.rotation);
				lineInst.transform.SetParent(lineGraph.transform.parent);
				lineInst.transform.localScale = Vector3.one;
				lineInst.transform.localPosition = Vector3.zero;
				lineInst.SetActive(true);
				AnalyticsDeviceGraph adg = lineInst.GetComponent<AnalyticsDeviceGraph>();
				adg.setTime(kvp.Key,maxValue,(averageElseAvCount / countElseAv) * 2f,tliList.ToArray());
				allElseGraph.Add(adg);
			}

		}

		// Moving each element to last sibling in turn fixes the top-to-bottom sequence within its
		// parent. Device bars go in ascending totalTimeRecorded.
		titlePanel.transform.SetAsLastSibling();
		dlInfo.transform.SetAsLastSibling();
		slInfo.transform.SetAsLastSibling();
		allSplashGraph = allSplashGraph.OrderBy(c=>c.totalTimeRecorded).ToList();
		allElseGraph = allElseGraph.OrderBy(c=>c.totalTimeRecorded).ToList();
		for(int i=0;i<allSplashGraph.Count;i++)
		{
			allSplashGraph[i].transform.SetAsLastSibling();
		}
		sceneColors.transform.SetAsLastSibling();
		elInfo.transform.SetAsLastSibling();
		elAvInfo.transform.SetAsLastSibling();
		for(int i=0;i<allElseGraph.Count;i++)
		{
			allElseGraph[i].transform.SetAsLastSibling();
		}

		loaded = true;
		yield return 0;
	}

	/// <summary>
	/// Creates a standard graphic and adds the general info line only when generalInfo is
	/// non-empty. It sets data, compression and color method before calc(true).
	/// </summary>
	public void speedGraphConstruct(string title, string generalInfo, float generalValue, string infoUnit, string xAxis, string xAxisUnit, string yAxis, string yAxisUnit, Dictionary<int, float> graphValue,
		AnalyticsGraphicStandard.AnalyticsGraphicColorMethod colorMethod = AnalyticsGraphicStandard.AnalyticsGraphicColorMethod.GREEN_RED_PYRAMIDAL, AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod compressMethod = AnalyticsGraphicStandard.AnalyticsGraphicCompressMethod.NONE)
	{
		AnalyticsGraphicStandard timeGraph = getNewGraphicStandard();
		timeGraph.init(title, xAxis, xAxisUnit, yAxis, yAxisUnit,"iconlastshot");
		if (!string.IsNullOrEmpty(generalInfo))
		{
			timeGraph.setGeneralInfo(generalInfo, generalValue, infoUnit);
		}
		timeGraph.setDatas(graphValue);
		timeGraph.setCompressionMethod(compressMethod);
		timeGraph.setColorMethod(colorMethod);
		timeGraph.calc(true);
	}

	/// <summary>
	/// Maps levels 0 to 10 to fixed limits. Any other value, negative ones included, returns the
	/// level-10 limit.
	/// </summary>
	public float limitByWarehouse(int warehouseLevel) {
		switch(warehouseLevel) {
		case 0:
			return 1500;
		case 1:
			return 5000;
		case 2:
			return 15000;
		case 3:
			return 50000;
		case 4:
			return 200000;
		case 5:
			return 1000000;
		case 6:
			return 2000000;
		case 7:
			return 10000000;
		case 8:
			return 20000000;
		case 9:
			return 50000000;
		case 10:
			return 150000000;
		default:
			return 150000000;
		}
	}
}
