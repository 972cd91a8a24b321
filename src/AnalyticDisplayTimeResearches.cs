/*
 * Builds, for every name in four enums except market, a graph of the average research level per
 * player level, each in its own table. Graphs from the previous build are kept in listToClear and
 * destroyed before every rebuild. reload, the submit handler and the core-only toggle all rebuild
 * through reloadWithClear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Linq;

public class AnalyticDisplayTimeResearches : AnalyticsBoardResult
{
	public GameObject tableBuildings;
	public GameObject tableCC;
	public GameObject tableLabo;
	public GameObject tableTH;

	private List<GameObject> listToClear;

	private bool coreBuildingsOnly = false;

	void Awake()
	{
		listToClear = new List<GameObject>();
	}

	void Update()
	{
	}

	public override IEnumerator reload ()
	{
        yield return 0;
        yield return 0;
		yield return StartCoroutine(base.reload ());
        reloadWithClear();
		loaded = true;
		yield return 0;
	}
	
	public void OnSubmitFor()
	{
		reloadWithClear();
	}

	public void onlyCoreBuildings(bool value)
	{
		coreBuildingsOnly = value;
		reloadWithClear();
	}

	public void reloadWithClear()
	{
		foreach(GameObject g in listToClear)
		{
			// Destroy is delayed by 0.02s, so old graphs linger briefly beside the new ones.
			Destroy(g,0.02f);
		}
		listToClear.Clear();
		reloadLevel();
	}

	public void reloadLevel()
	{
		reloadCategory(typeof(AnalyticsEngine.buildingId),tableBuildings.transform);
		reloadCategory(typeof(AnalyticsEngine.commandCenterResearchId),tableCC.transform);
		reloadCategory(typeof(AnalyticsEngine.laboratoryResearchId),tableLabo.transform);
		reloadCategory(typeof(AnalyticsEngine.townHallResearchId),tableTH.transform);
	}

	public float buildingLevel(UserIsland island, string name)
	{
		// First throws when the island has no research with that id.
		return island.researches.First(c=>c.id == name).researchLevel;
	}
	
	public void reloadCategory(Type type,Transform table)
	{
		string[] names = Enum.GetNames(type);
		for(int i=0;i<names.Length;i++)
		{
			string researchName = names[i];
			if(researchName == "market")
				continue;
			// Holds 42 buckets for player levels 0 to 41. Mathf.Min folds higher levels into 41.
			float[] countPerLevel = new float[42];
			int[] countNbUsersPerLevel = new int[42];
			List<Vector2> levelValues = new List<Vector2>();
			foreach(User u in AnalyticsEngine.instance.users)
			{
				UserIsland island = AnalyticsEngine.instance.userIslands.FirstOrDefault(c=>c.userId == u.userId);
				if(island != null)
				{
					// Users without an island are skipped. An island lacking this research counts
					// as level 0, so users at levels 3 and 0 in one bucket average 1.5.
					Research resCurr = island.researches.FirstOrDefault(c=>c.id == researchName);
						
					countPerLevel[Mathf.Min(u.playerLevel,41)] += (resCurr != null ? resCurr.researchLevel : 0);
					countNbUsersPerLevel[Mathf.Min(u.playerLevel,41)] ++;
				}
			}
			for(int j=0;j<42;j++)
			{
				// Empty buckets are plotted as 0 rather than skipped.
				levelValues.Add(new Vector2(j,countNbUsersPerLevel[j] > 0 ? countPerLevel[j] / countNbUsersPerLevel[j] : 0f));
			}
			string stringLoca = GameLocalization.instance.Get(researchName);
			AnalyticsGraphic graph = AnalyticsGraphEngine.instance.instantiateNewGraph(table);
			graph.init(levelValues,0f,42f,0f,researchName != "market" ? 10f : 1f,"Average "+stringLoca+" level by city Level",string.Empty,"icon"+researchName.ToLower(),"City Level",stringLoca+" Level");
			graph.construct();
			listToClear.Add(graph.gameObject);
		}
	}
}
