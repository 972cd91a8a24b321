/*
 * Builds a per-research summary table for the players whose level falls in the range typed into
 * two input fields. After the base reload, each run destroys the rows from the previous run, waits
 * two frames, then runs reloadCategory once per research enum (buildings, command center,
 * laboratory, town hall). Each pass averages every research level over the filtered users and adds
 * one row per enum name under that category's table. listToClear carries the spawned rows from one
 * rebuild to the next.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System;

public class AnalyticDisplayResearches : AnalyticsBoardResult
{
    public InputField levelfrom;
    public InputField levelto;

    public Text peopleFound;

    public GameObject levelObject;

    public GameObject tableBuildings;
    public GameObject tableCC;
    public GameObject tableLabo;
    public GameObject tableTH;

    public Transform graphTable;

    /// <summary>
    /// Rows spawned by reloadCategory; reloadWithClear destroys them and empties the list before
    /// the next rebuild.
    /// </summary>
    List<GameObject> listToClear;

    /// <summary>
    /// The last level range applied, kept so OnSubmitFor can skip a rebuild when neither bound has
    /// changed.
    /// </summary>
    int levelFromValue;
    int levelToValue;

    List<GameObject> trash;

    void Awake()
    {
        listToClear = new List<GameObject>();
        trash = new List<GameObject>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Order matters: base.reload finishes first, then the fields are read into the cached range
    /// before reloadWithClear uses it, and loaded is set only after the rows exist.
    /// </summary>
    public override IEnumerator reload()
    {
        foreach (GameObject go in trash)
        {
            Destroy(go);
        }
        yield return 0;

        yield return 0;

        yield return StartCoroutine(base.reload());
        // int.Parse throws FormatException on text that is not a whole number, so both fields must
        // hold integers before reload runs.
        levelFromValue = int.Parse(levelfrom.text);
        levelToValue = int.Parse(levelto.text);
        yield return StartCoroutine(reloadWithClear());
        loaded = true;
        yield return 0;
    }

    /// <summary>
    /// Rebuilds only if at least one bound differs from the cached value, e.g. submitting 5–10
    /// again after 5–10 was shown does nothing.
    /// </summary>
    public void OnSubmitFor()
    {
        bool shouldReload = false;
        if (int.Parse(levelfrom.text) != levelFromValue)
        {
            levelFromValue = int.Parse(levelfrom.text);
            shouldReload = true;
        }
        if (int.Parse(levelto.text) != levelToValue)
        {
            levelToValue = int.Parse(levelto.text);
            shouldReload = true;
        }
        if (shouldReload)
            StartCoroutine(reloadWithClear());
    }

    /// <summary>
    /// Old rows are queued for destruction and the list is emptied at once, so rows spawned by
    /// reloadLevel are tracked separately from the dying ones.
    /// </summary>
    IEnumerator reloadWithClear()
    {
        foreach (GameObject gameObject in listToClear)
        {
            // The short delay lets the old rows stay visible until the new ones are built.
            Destroy(gameObject, 0.02f);
        }
        listToClear.Clear();

        peopleFound.text = "Processing...";
        // Waiting frames gives Unity a chance to draw the "Processing..." label before the
        // synchronous rebuild in reloadLevel.
        yield return 0;

        yield return 0;
        reloadLevel();
        yield return 0;
    }

    /// <summary>
    /// Each call fills one table; the four categories are independent and each re-filters the user
    /// list.
    /// </summary>
    public void reloadLevel()
    {
        reloadCategory(typeof(AnalyticsEngine.buildingId));
        reloadCategory(typeof(AnalyticsEngine.commandCenterResearchId));
        reloadCategory(typeof(AnalyticsEngine.laboratoryResearchId));
        reloadCategory(typeof(AnalyticsEngine.townHallResearchId));
    }

    /// <summary>
    /// First throws InvalidOperationException when the island has no research with that id, so
    /// callers need a name known to be present.
    /// </summary>
    public float buildingLevel(UserIsland island, string name)
    {
        return island.researches.First(c => c.id == name).researchLevel;
    }

    /// <summary>
    /// type must be an enum whose names match research ids. Users without an island still count in
    /// the divisor but add nothing to the totals.
    /// </summary>
    public void reloadCategory(Type type)
    {
        string[] categoryNames = Enum.GetNames(type);
        int[] categoryCount = new int[categoryNames.Length];
        int usersCount = 0;

        // Both bounds are inclusive: a range of 5 to 5 keeps only level-5 players.
        List<User> usersLevelToview = AnalyticsEngine.instance.users.Where(c => c.playerLevel >= levelFromValue && c.playerLevel <= levelToValue).ToList();

        if (usersLevelToview.Count > 0)
        {
            usersCount = usersLevelToview.Count;
            //on recupere la liste des users de ce level et on boucle
            foreach (var user in usersLevelToview)
            {
                //on recupere le island correspondant
                var island = AnalyticsEngine.instance.userIslands.FirstOrDefault(c => c.userId == user.userId);
                if (island != null)
                {
                    for (int i = 0; i < categoryNames.Length; i++)
                    {
                        // A research the island lacks adds 0, so it lowers the average instead of
                        // being skipped.
                        var researchToCount = island.researches.FirstOrDefault(c => c.id == categoryNames[i]);
                        categoryCount[i] += researchToCount != null ? researchToCount.researchLevel : 0;
                    }
                }
            }

            peopleFound.text = usersCount.ToString();
            for (int i = 0; i < categoryNames.Length; i++)
            {
                GameObject levelFound = Instantiate(levelObject) as GameObject;
                // Zero-padded index, e.g. 7 becomes "007".
                levelFound.name = i.ToString("000");
                AnalyticsResearch research = levelFound.GetComponent<AnalyticsResearch>();
                if (type == typeof(AnalyticsEngine.buildingId))
                {
                    levelFound.transform.SetParent(tableBuildings.transform, false);
                }
                if (type == typeof(AnalyticsEngine.commandCenterResearchId))
                {
                    levelFound.transform.SetParent(tableCC.transform, false);
                }
                if (type == typeof(AnalyticsEngine.laboratoryResearchId))
                {
                    levelFound.transform.SetParent(tableLabo.transform, false);
                }
                if (type == typeof(AnalyticsEngine.townHallResearchId))
                {
                    levelFound.transform.SetParent(tableTH.transform, false);
                }

                research.icon.sprite = GUIContentManager.instance.getAllResearchSprite(categoryNames[i].ToLower());

                // This is the mean research level per user: three users at levels 2, 0 and 4 give
                // 6 / 3 = 2.000.
                float _percent = (float)categoryCount[i] / (float)usersCount;
                research.percent.text = _percent.ToString("0.000");

                // Rows averaging 0.001 or below get a faded icon and text, and their gauge object
                // is hidden.
                if (_percent <= 0.001f)
                {
                    research.percent.color = new Color(1f, 1f, 1f, 0.4f);
                    research.icon.color = new Color(1f, 1f, 1f, 0.4f);
                    research.jauge.gameObject.SetActive(false);
                }

                research.jauge.init();
                // The gauge receives a tenth of the mean, so a mean of 2.0 sets 0.2.
                research.jauge.setValue(_percent / 10f);

                listToClear.Add(levelFound);
                levelFound.SetActive(true);
            }
        }
        else
        {
            peopleFound.text = "No player found";
        }
    }


}
