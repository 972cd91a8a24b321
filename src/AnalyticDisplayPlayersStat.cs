/*
 * Builds six scatter graphs relating each user's player level, player rank and a city level
 * derived from their island, using the users and islands held by AnalyticsEngine.instance. Start
 * adds one stat into arrays indexed by another stat and counts users per index, then divides sum
 * by count to get an average per index and hands each series to constructGraph. constructGraph
 * clones the graphObject template, fills its labels and sprites, and places one cloned point per
 * coordinate. getCityLevel and buildingLevel turn an island's research entries into the city
 * level. Start reads the engine's lists once, so the graphs show only what is loaded at that
 * moment.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class AnalyticDisplayPlayersStat : MonoBehaviour
{
    /// <summary>
    /// Repositioned after all graphs are added, so the new clones are laid out in it.
    /// </summary>
    public UITable table;
    /// <summary>
    /// Template cloned once per graph; it must contain children named MaxY, MaxX, Name, XSprite,
    /// YSprite, Top, Bot and PointObject, or a Find in constructGraph returns null and the member
    /// access after it throws.
    /// </summary>
    public GameObject graphObject;

	public AnalyticDisplayPlayersStat ()
	{
	}
    public void Start()
    {
        List<Vector2> coordinateLevelByRank = new List<Vector2>();
        List<Vector2> coordinateRankByLevel = new List<Vector2>();
        List<Vector2> coordinateCityLevelByRank = new List<Vector2>();
        List<Vector2> coordinateRankByCityLevel = new List<Vector2>();
        List<Vector2> coordinateLevelByCityLevel = new List<Vector2>();
        List<Vector2> coordinateCityLevelByLevel = new List<Vector2>();

        // Array sizes are one past the highest value kept: levels 0 to 40, ranks 0 to 30, city
        // levels 0 to 10; a level or rank at or beyond its bound is left out of that tally.
        int maxLevel = 41;
        int maxRank = 31;
        int maxCityLevel = 11;
        // These arrays hold running sums indexed by one stat; for example aveLevelByRank is
        // indexed by player level and accumulates player rank.
        int[] aveLevelByRank = new int[maxLevel];
        int[] aveRankByLevel = new int[maxRank];

        int[] aveCityLevelByRank = new int[maxRank];
        int[] aveRankByCityLevel = new int[maxCityLevel];

        int[] aveLevelByCityLevel = new int[maxCityLevel];
        int[] aveCityLevelByLevel = new int[maxLevel];

        // Per-index user counts used as divisors: aveRankLevelByLevel counts users per level,
        // aveRankLevelByRank per rank, aveRankLevelByCityLevel per city level.
        int[] aveRankLevelByLevel = new int[maxLevel];
        int[] aveRankLevelByRank = new int[maxRank];

        int[] aveRankLevelByCityLevel = new int[maxCityLevel];

        foreach (User user in AnalyticsEngine.instance.users)
        {
            if (user.playerLevel < maxLevel)
            {
                aveLevelByRank[user.playerLevel] += user.playerRank;
            }
            if (user.playerRank < maxRank)
            {
                aveRankByLevel[user.playerRank] += user.playerLevel;
            }

            if (user.playerLevel < maxLevel)
            {
                aveRankLevelByLevel[user.playerLevel]++;
            }
            if (user.playerRank < maxRank)
            {
                aveRankLevelByRank[user.playerRank]++;
            }

            // Linear search per user; a user with no matching island still counts toward the level
            // and rank tallies but adds nothing to the city-level ones.
            UserIsland island = AnalyticsEngine.instance.userIslands.FirstOrDefault(c => c.userId == user.userId);
            if (island != null)
            {
                // The float city level is truncated and then clamped, so 2.86 becomes 2 and
                // anything above 10 becomes 10, keeping it a valid index into the 11-slot city
                // arrays.
                int cityLevel = Mathf.Clamp((int)getCityLevel(island), 0, 10);
                if (user.playerLevel < maxLevel)
                {
                    aveCityLevelByLevel[user.playerLevel] += cityLevel;
                }
                if (cityLevel < maxLevel)
                {
                    aveLevelByCityLevel[cityLevel] += user.playerLevel;
                }

                if (user.playerRank < maxRank)
                {
                    aveCityLevelByRank[user.playerRank] += cityLevel;
                }
                if (cityLevel < maxLevel)
                {
                    aveRankByCityLevel[cityLevel] += user.playerRank;
                }

                if (cityLevel < maxLevel)
                {
                    aveRankLevelByCityLevel[cityLevel]++;
                }
            }
        }
        // Only indices with at least one user produce a point, which keeps the divisor non-zero;
        // three users at level 12 with ranks 4, 5 and 9 give the point (12, 6).
        for (int i = 0; i < maxLevel; i++)
        {
            if (aveRankLevelByLevel[i] != 0)
            {
                coordinateLevelByRank.Add(new Vector2(i, (float)aveLevelByRank[i] / aveRankLevelByLevel[i]));
                coordinateCityLevelByLevel.Add(new Vector2(i, (float)aveCityLevelByLevel[i] / aveRankLevelByLevel[i]));
            }
        }
        for (int i = 0; i < maxRank; i++)
        {
            if (aveRankLevelByRank[i] != 0)
            {
                
                coordinateRankByLevel.Add(new Vector2(i, (float)aveRankByLevel[i] / aveRankLevelByRank[i]));
                coordinateCityLevelByRank.Add(new Vector2(i, (float)aveCityLevelByRank[i] / aveRankLevelByRank[i]));
            }
        }
        for (int i = 0; i < maxCityLevel; i++)
        {
            if (aveRankLevelByCityLevel[i] != 0)
            {
                coordinateLevelByCityLevel.Add(new Vector2(i, (float)aveLevelByCityLevel[i] / aveRankLevelByCityLevel[i]));
                coordinateRankByCityLevel.Add(new Vector2(i, (float)aveRankByCityLevel[i] / aveRankLevelByCityLevel[i]));
            }
        }
        // Each call passes the x-axis size first and the y-axis size second, matching which stat
        // indexes the series and which one is averaged.
        constructGraph(coordinateRankByLevel, maxRank, maxLevel, "Average researches level per Hero level", "iconking", "iconresearchers");
        constructGraph(coordinateLevelByRank, maxLevel, maxRank, "Average Hero level per researches done", "iconresearchers", "iconking");
        constructGraph(coordinateLevelByCityLevel, maxCityLevel, maxLevel, "Average research level per city level", "iconisland", "iconresearchers");
        constructGraph(coordinateCityLevelByLevel, maxLevel, maxCityLevel, "Average city level per research level", "iconresearchers", "iconisland");
        constructGraph(coordinateRankByCityLevel, maxCityLevel, maxRank, "Average hero level per city level", "iconisland", "iconking");
        constructGraph(coordinateCityLevelByRank, maxRank, maxCityLevel, "Average city level per hero level", "iconking","iconisland");
        table.Reposition();
    }
    /// <summary>
    /// maxX and maxY are array sizes, so the axis labels show the highest index, maxX - 1 and maxY
    /// - 1; the clone shares the template's parent, which puts it in the table.
    /// </summary>
    public void constructGraph(List<Vector2> coordinate, int maxX, int maxY,string name,string xSpriteName,string ySpriteName)
    {
        GameObject line = Instantiate(graphObject, graphObject.transform.localPosition, graphObject.transform.rotation) as GameObject;
        line.transform.parent = graphObject.transform.parent;
        line.transform.localScale = Vector3.one;
        line.transform.Find("MaxY").GetComponent<UILabel>().text = (maxY - 1).ToString();
        line.transform.Find("MaxX").GetComponent<UILabel>().text = (maxX - 1).ToString();
        line.transform.Find("Name").GetComponent<UILabel>().text = name.ToString();
        line.transform.Find("XSprite").GetComponent<UISprite>().spriteName = xSpriteName;
        line.transform.Find("YSprite").GetComponent<UISprite>().spriteName = ySpriteName;
        Transform trTop = line.transform.Find("Top");
        Transform trBot = line.transform.Find("Bot");
        GameObject pointObject = line.transform.Find("PointObject").gameObject;

        foreach (Vector2 vec in coordinate)
        {
            GameObject point = Instantiate(pointObject, pointObject.transform.position, pointObject.transform.rotation) as GameObject;
            point.transform.parent = pointObject.transform.parent;
            point.transform.localScale = Vector3.one;
            // The x index is mapped linearly between the Bot and Top children's x positions; with
            // maxX 41, level 20 lands at fraction 0.5, halfway.
            point.transform.localPosition = new Vector3(Mathf.Lerp(trBot.localPosition.x, trTop.localPosition.x, vec.x / (maxX - 1)), point.transform.localPosition.y, point.transform.localPosition.z);
            // Height is shown through the point's slider as y over maxY, so an average rank of
            // 15.5 with maxY 31 sets the slider to 0.5.
            point.transform.Find("Slider").GetComponent<UISlider>().sliderValue = vec.y / maxY;
            point.SetActive(true);
        }
        line.SetActive(true);
    }
    /// <summary>
    /// Averages the research levels of the island's buildings, including more buildings as the
    /// townHall level rises: five at level 1, seven at 2, eight at 3 or above. A townHall of 2 with
    /// the other six at 3, 2, 1, 2, 1 and 3 gives 14 / 7 = 2. A townHall level below 1 gives 0.
    /// </summary>
    public float getCityLevel(UserIsland island)
    {
        // Checked first because buildingLevel uses First, which throws InvalidOperationException
        // when no entry matches.
        if (island.researches.Count == 0)
            return (0);
        if (buildingLevel(island, "townHall") == 1)
            return ((buildingLevel(island, "townHall") + buildingLevel(island, "goldMine") + buildingLevel(island, "harbour") + buildingLevel(island, "shipYard") + buildingLevel(island, "warehouse")) / 5f);
        if (buildingLevel(island, "townHall") == 2)
            return ((buildingLevel(island, "townHall") + buildingLevel(island, "goldMine") + buildingLevel(island, "harbour") + buildingLevel(island, "shipYard") + buildingLevel(island, "warehouse") + buildingLevel(island, "manaMine") + buildingLevel(island, "commandCenter")) / 7f);
        if (buildingLevel(island, "townHall") >= 3)
            return ((buildingLevel(island, "townHall") + buildingLevel(island, "goldMine") + buildingLevel(island, "harbour") + buildingLevel(island, "shipYard") + buildingLevel(island, "warehouse") + buildingLevel(island, "manaMine") + buildingLevel(island, "commandCenter") + buildingLevel(island, "laboratory")) / 8f);
        return (0);
    }
    /// <summary>
    /// Returns the researchLevel of the entry whose id equals name; First throws if no such entry
    /// exists, so once researches is non-empty every building named in getCityLevel must be
    /// present.
    /// </summary>
    public float buildingLevel(UserIsland island, string name)
    {
        return (island.researches.First(c => c.id == name).researchLevel);
    }
}
