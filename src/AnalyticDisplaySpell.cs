/*
 * Fills three analytics views of hero spells from the loaded boats and users. A level table shows,
 * for each spell, what share of heroes in the typed king-level range have it at level 1, 2 and 3
 * or more. Two graphs show, per player rank, how often the spent spell points reach rank plus
 * bonus medals, and the average ratio between them. A popularity chart gives each spell a bar per
 * king level 1–30, with a tooltip of percentages. reload builds all three, while OnSubmitFor
 * rebuilds only the level table.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class AnalyticDisplaySpell : AnalyticsBoardResult
{

    public InputField levelfrom;
    public InputField levelto;

    public Text peopleFound;

    public GameObject levelObject;
    public GameObject levelPopu;

    public GameObject tableOffensive;
    public GameObject tableDefensive;
    public GameObject tableSpellPopu;

    public GameObject tableGraph;

    List<GameObject> listToClear;

    int levelFromValue;
    int levelToValue;

    /// <summary>
    /// Source of Spell components, looked up by enum name to read category and unlock value.
    /// </summary>
    public SpellManager spellManager;

    void Awake()
    {
        listToClear = new List<GameObject>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// The level range must be parsed before reloadWithClear runs. The graph and popularity rows
    /// are not added to listToClear, so only reload builds them.
    /// </summary>
    public override IEnumerator reload()
    {
        yield return 0;
        yield return 0;
        yield return StartCoroutine(base.reload());
        levelFromValue = int.Parse(levelfrom.text);
        levelToValue = int.Parse(levelto.text);
        reloadWithClear();
        reloadGraph();
        reloadPopularity();
        loaded = true;
        yield return 0;
    }

    /// <summary>
    /// Always rebuilds the level table, even when the range is unchanged.
    /// </summary>
    public void OnSubmitFor()
    {
        levelFromValue = int.Parse(levelfrom.text);
        levelToValue = int.Parse(levelto.text);
        reloadWithClear();
    }

    /// <summary>
    /// Destroys the previous level-table rows with a short delay, then rebuilds at once in the same
    /// frame.
    /// </summary>
    public void reloadWithClear()
    {
        foreach (GameObject gameObject in listToClear)
        {
            Destroy(gameObject, 0.02f);
        }
        listToClear.Clear();

        peopleFound.text = "Processing...";

        reloadLevel();
    }

    public void reloadLevel()
    {
        string[] spellNames = System.Enum.GetNames(typeof(SpellManager.SpellName));
        // Row per spell enum entry, columns for levels 1–3. Cell [i, j] counts heroes that have
        // spell i at level j + 1 or higher.
        int[,] comptSpell = new int[spellNames.Length, 3];
        int compteur = 0;

        // Filters boats by the level of the ship with id "h0", inclusive at both ends, and keeps
        // only each boat's hero template string.
        List<string> herosFiltered = AnalyticsEngine.instance.boats.Where(c => c.ships.First(d => d.id == "h0").level >= levelFromValue && c.ships.First(d => d.id == "h0").level <= levelToValue)
                                                                               .Select(c => c.heroTemplate.ToString()).ToList();

        if (herosFiltered.Count > 0)
        {
            foreach (var heroTemplate in herosFiltered)
            {
                compteur++;

                // A spell at level 2 adds one to columns 0 and 1, which makes each column
                // cumulative.
                int[] spellsLevel = Hero.parseSpellString(heroTemplate);
                for (int i = 0; i < spellsLevel.Length; i++)
                {
                    if (spellsLevel[i] > 0)
                    {
                        for (int j = 0; j < spellsLevel[i]; j++)
                        {
                            comptSpell[i, j]++;
                        }
                    }
                }
            }

            peopleFound.text = compteur.ToString();
            for (int i = 0; i < spellNames.Length; i++)
            {
                GameObject spellLevel = Instantiate(levelObject, Vector3.zero, Quaternion.identity) as GameObject;
                Spell spell = spellManager.allSpells.Find(c => c.name == spellNames[i]).GetComponent<Spell>();
                // Each row is named after the spell's unlock value minus one.
                spellLevel.name = (spell.availableAt - 1).ToString();

                if (spell.category == Spell.SpellCategory.Offensive)
                {
                    spellLevel.transform.SetParent(tableOffensive.transform, false);
                }
                else
                {
                    spellLevel.transform.SetParent(tableDefensive.transform, false);
                }

                spellLevel.transform.Find("icon").GetComponent<Image>().sprite = GUIContentManager.instance.getSpellSprite(spellNames[i]);

                // Children named "1", "2" and "3" show the share of heroes at that level or above.
                for (int j = 1; j < 4; j++)
                {
                    GameObject level = spellLevel.transform.Find(j.ToString()).gameObject;
                    float percent = ((float)comptSpell[i, j - 1] / (float)compteur);
                    // Rounded to the nearest percent: 2 of 3 heroes gives 0.6667 × 100 + 0.5 =
                    // 67.17, shown as "67%".
                    level.transform.Find("percent").GetComponent<Text>().text = (int)(percent * 100 + 0.5f) + "%";
                    // A zero share greys the text and the gauge background while still setting the
                    // gauge to 0.
                    if (percent <= 0f)
                    {
                        level.transform.Find("percent").GetComponent<Text>().color = Color.grey;
                        level.transform.FindChild("Background").GetComponent<Image>().color = Color.grey;
                    }
                    level.GetComponent<AnalyticsJaugeColored>().init();
                    level.GetComponent<AnalyticsJaugeColored>().setValue(percent);
                }

                listToClear.Add(spellLevel);
                spellLevel.SetActive(true);
            }
        }
        else
        {
            peopleFound.text = "No player found";
        }
    }

    /// <summary>
    /// Arrays are indexed directly by playerRank, with 60 slots. Users with a negative rank or
    /// without a boat are skipped.
    /// </summary>
    public void reloadGraph()
    {
        int[] nbWin = new int[60];
        int[] nbPlay = new int[60];
        List<float>[] winLevelAverage = new List<float>[60];
        // Highest rank seen; both graphs plot ranks 0 through this value, including ranks with no
        // players.
        int lastRank = 0;

        foreach (var user in AnalyticsEngine.instance.users)
        {
            AnalyticsBoats boat = AnalyticsEngine.instance.boats.Find(c => c.user == user.userId);
            if (boat != null)
            {
                if (user.playerRank >= 0)
                {
                    if (lastRank < user.playerRank)
                        lastRank = user.playerRank;
                    nbPlay[user.playerRank]++;

                    string[] spellLevels = boat.heroTemplate.Split(',');
                    int compteur = 0;
                    // Each comma-separated entry adds 1, 2 or 3 according to the first of "1",
                    // "2", "3" it contains, in that order, so "12" adds 1.
                    foreach (string s in spellLevels)
                    {
                        if (s.Contains("1"))
                        {
                            compteur += 1;
                        }
                        else if (s.Contains("2"))
                        {
                            compteur += 2;
                        }
                        else if (s.Contains("3"))
                        {
                            compteur += 3;
                        }
                    }

                    // A user counts as complete when points reach rank + bonusMedals, e.g. rank 4
                    // with 1 bonus needs 5.
                    if (compteur >= (user.playerRank + user.bonusMedals))
                        nbWin[user.playerRank]++;
                    // The ratio list is created on first use per rank. A user with rank 0 and no
                    // bonus adds 0, otherwise points divided by rank + bonusMedals, so 3 points at
                    // rank 4 adds 0.75.
                    if (winLevelAverage[user.playerRank] == null)
                        winLevelAverage[user.playerRank] = new List<float>();
                    //calcul du ratio moyen
                    winLevelAverage[user.playerRank].Add(user.playerRank + user.bonusMedals == 0 ? 0 : ((float)compteur / (float)(user.playerRank + user.bonusMedals)));
                }
            }

        }

        List<Vector2> values = new List<Vector2>();
        List<Vector2> values2 = new List<Vector2>();
        for (int i = 0; i <= lastRank; i++)
        {
            // The share of complete users per rank as a percent, e.g. 3 of 4 gives 75. Ranks
            // without players plot as 100.
            values.Add(new Vector2(i, nbPlay[i] > 0 ? ((float)nbWin[i] / (float)nbPlay[i]) * 100 : 100));
        }

        for (int i = 0; i <= lastRank; i++)
        {
            // Mean ratio × 100 per rank, again 100 where no user was recorded.
            values2.Add(new Vector2(i, winLevelAverage[i] != null && winLevelAverage[i].Count > 0 ? (winLevelAverage[i].Average() * 100) : 100));
        }

        AnalyticsGraphic graphRes = AnalyticsGraphEngine.instance.instantiateNewGraph(tableGraph.transform);

        // The x axis spans 0 to the point count and the y axis spans 0 to the largest plotted
        // value.
        graphRes.init(values,
                     0,
                     values.Count,
                     0,
                     values.Max(c => c.y),
                     "Percent of full medal set per king level",
                     string.Empty,
                     "iconboatking",
                     "Level",
                     "Percent Users",
                     false, 0);

        graphRes.construct();

        // A second graph placed under the same parent.
        graphRes = AnalyticsGraphEngine.instance.instantiateNewGraph(tableGraph.transform);

        graphRes.init(values2,
                     0,
                     values2.Count,
                     0,
                     values2.Max(c => c.y),
                     "Average medal set assigned per king level",
                     string.Empty,
                     "iconboatking",
                     "Level",
                     "Percent Medals",
                     false, 0);

        graphRes.construct();
    }

    /// <summary>
    /// Buckets boats by king level, with levels above 30 counted as 30 and non-positive levels
    /// skipped. For each of 20 spell slots the counts are cumulative per level, as in reloadLevel.
    /// </summary>
    public void reloadPopularity()
    {
        int[] nbKingLevel = new int[30];
        int[,,] compteur = new int[30, 20, 3];

        string[] spellNames = System.Enum.GetNames(typeof(SpellManager.SpellName));
        foreach (var boat in AnalyticsEngine.instance.boats)
        {
            // Find returns the first ship whose type is hero.
            int kingLevel = boat.ships.Find(c => c.type == Ship.ShipType.hero).level;
            string heroTemplate = boat.heroTemplate;
            if (kingLevel > 0)
            {
                // King level 1 maps to index 0 and 45 maps to index 29.
                nbKingLevel[Mathf.Min(kingLevel, 30) - 1]++;
                int[] spellsLevel = Hero.parseSpellString(heroTemplate);
                for (int i = 0; i < 20; i++)
                {
                    if (spellsLevel[i] > 0)
                    {
                        for (int j = 0; j < spellsLevel[i]; j++)
                        {
                            compteur[Mathf.Min(kingLevel, 30) - 1, i, j]++;
                        }
                    }
                }
            }
        }

        // One chart per spell; the template "Bar" child is cloned 30 times, once per king level.
        for (int i = 0; i < spellNames.Length; i++)
        {
            GameObject mySpellLevel = Instantiate(levelPopu, Vector3.zero, Quaternion.identity) as GameObject;
            Spell spell = spellManager.allSpells.Find(c => c.name == spellNames[i]).GetComponent<Spell>();
            mySpellLevel.name = (spell.availableAt - 1).ToString();
            mySpellLevel.transform.SetParent(tableSpellPopu.transform, false);

            mySpellLevel.transform.Find("icon").GetComponent<Image>().sprite = GUIContentManager.instance.getSpellSprite(spellNames[i]);

            mySpellLevel.SetActive(true);

            GameObject sliderTable = mySpellLevel.transform.FindChild("SliderTable").gameObject;
            GameObject bar = sliderTable.transform.FindChild("Bar").gameObject;

            // The slider table's height is the full bar height, reached when every king in a
            // bucket has the spell at that level.
            Vector2 sizeBar = sliderTable.GetComponent<RectTransform>().sizeDelta;
            float maxSize = sizeBar.y;
            for (int j = 0; j < 30; j++)
            {
                GameObject level = Instantiate(bar, bar.transform.position, bar.transform.rotation) as GameObject;
                level.transform.SetParent(sliderTable.transform, false);
                level.name = j.ToString("00");
                // Labels only levels 1, 3, 6, 9 … 30, leaving the rest blank.
                level.transform.FindChild("Level").GetComponent<Text>().text = (j == 0 || (j + 1) % 3 == 0) ? (j + 1).ToString() : string.Empty;
                // Segment heights are shares of the bucket times maxSize. With 4 kings of which 1
                // has the spell at level 2 or more, segment "2" gets a quarter of maxSize. Empty
                // buckets get height 0.
                level.transform.FindChild("1").GetComponent<RectTransform>().sizeDelta = new Vector2(0, nbKingLevel[j] > 0 ? ((float)compteur[j, i, 0] / (float)nbKingLevel[j]) * maxSize : 0);
                level.transform.FindChild("2").GetComponent<RectTransform>().sizeDelta = new Vector2(0, nbKingLevel[j] > 0 ? ((float)compteur[j, i, 1] / (float)nbKingLevel[j]) * maxSize : 0);
                level.transform.FindChild("3").GetComponent<RectTransform>().sizeDelta = new Vector2(0, nbKingLevel[j] > 0 ? ((float)compteur[j, i, 2] / (float)nbKingLevel[j]) * maxSize : 0);

                // The tooltip is filled only for non-empty buckets and uses rich-text colours
                // matching the three levels.
                if (nbKingLevel[j] > 0)
                {
                    string note = string.Empty;
                    note += "king level : " + (j + 1) + "\n";
                    note += "<color=green>" + "Level 1 : " + (((float)compteur[j, i, 0] / (float)nbKingLevel[j]) * 100f).ToString(".00") + "%</color>\n";
                    note += "<color=#00AAFFFF>" + "Level 2 : " + (((float)compteur[j, i, 1] / (float)nbKingLevel[j]) * 100f).ToString(".00") + "%</color>\n";
                    note += "<color=red>" + "Level 3 : " + (((float)compteur[j, i, 2] / (float)nbKingLevel[j]) * 100f).ToString(".00") + "%</color>";
                    level.transform.FindChild("Note").GetChild(0).GetComponent<Text>().text = note;
                }

                level.SetActive(true);
            }
        }
    }
}
