/*
 * Shows statistics for the random campaign battles in
 * AnalyticsEngine.instance.randomCampainLevels: total and per-difficulty battle counts with win
 * percentages, and one graph of win ratio by power force for each difficulty. reload, overriding
 * AnalyticsBoardResult, rebuilds the user dropdown and then runs reloadBattle; the dropdown
 * callback OnUserNameChange and Filter also rerun reloadBattle. reloadBattle destroys the graphs
 * from the previous run, applies the user, date and power force filters, tallies totals and wins
 * per power force for each difficulty, and builds the graphs through constructGraph. The selected
 * user and date bounds persist in fields between runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class AnalyticDisplayRandomBattle : AnalyticsBoardResult
{
    public Toggle FilterBattleDate;
    public InputField BattlesMinDateDay;
    public InputField BattlesMinDateMonth;
    public InputField BattlesMinDateYear;
    public InputField BattlesMaxDateDay;
    public InputField BattlesMaxDateMonth;
    public InputField BattlesMaxDateYear;
    /// <summary>
    /// Inclusive bounds for the date filter, set by ResetDates and Filter and used only while
    /// FilterBattleDate is on.
    /// </summary>
    private DateTime minDateFilter;
    private DateTime maxDateFilter;

    public Toggle FilterBattlePF;
    public InputField BattleMinPF;
    public InputField BattleMaxPF;
    public Text CombatCount;
    public Text EasyCombatCount;
    public Text MediumCombatCount;
    public Text HardCombatCount;
    public Transform graphTable;
    /// <summary>
    /// Graph objects made by the last reloadBattle run, destroyed at the start of the next one so
    /// graphs do not pile up.
    /// </summary>
    private List<GameObject> trash;
    public Dropdown userDropdown;
    /// <summary>
    /// The dropdown's first option text doubles as the marker for no user filter; reloadBattle
    /// compares against this exact string.
    /// </summary>
    private string username = "General Average";
    public AnalyticDisplayRandomBattle()
    {
    }
    /// <summary>
    /// trash must exist before any reloadBattle runs; ResetDates also fills the date inputs, so
    /// Filter has values to parse.
    /// </summary>
    public void Awake()
    {
        trash = new List<GameObject>();
        ResetDates();
    }

    public void OnUserNameChange(int index)
    {
        // The option's visible text becomes the name matched against attackerName; choosing the
        // first option restores the unfiltered view.
        username = userDropdown.options[index].text;
        StartCoroutine(reloadBattle());
    }
    public void Filter()
    {
        // int.Parse throws FormatException on non-numeric input and the DateTime constructor
        // throws ArgumentOutOfRangeException on an impossible date, so reloadBattle is not
        // started; if only the max fields are bad, the min bound has already changed.
        minDateFilter = new DateTime(int.Parse(BattlesMinDateYear.text), int.Parse(BattlesMinDateMonth.text), int.Parse(BattlesMinDateDay.text));
        maxDateFilter = new DateTime(int.Parse(BattlesMaxDateYear.text), int.Parse(BattlesMaxDateMonth.text), int.Parse(BattlesMaxDateDay.text));
        StartCoroutine(reloadBattle());
    }
    public void ResetDates()
    {
        // The default lower bound is fixed in code and the upper bound is the current UTC time;
        // both are written back into the inputs so they show the active range.
        minDateFilter = new DateTime(2010, 1, 1);
        BattlesMinDateDay.text = minDateFilter.Day.ToString();
        BattlesMinDateMonth.text = minDateFilter.Month.ToString();
        BattlesMinDateYear.text = minDateFilter.Year.ToString();

        maxDateFilter = DateTime.UtcNow;
        BattlesMaxDateDay.text = maxDateFilter.Day.ToString();
        BattlesMaxDateMonth.text = maxDateFilter.Month.ToString();
        BattlesMaxDateYear.text = maxDateFilter.Year.ToString();
    }
    public override IEnumerator reload()
    {
        // The base class finishes its own reload before the dropdown is rebuilt.
        yield return StartCoroutine(base.reload());
        // Selection resets to the unfiltered view because the option list is rebuilt from scratch.
        username = "General Average";
        userDropdown.options.Clear();
        userDropdown.options.Add(new Dropdown.OptionData("General Average"));
        // Users are listed alphabetically by display name; those with a null or empty name are
        // left out and appear only in the general average.
        var sortedUser = AnalyticsEngine.instance.users.OrderBy(c => c.userDisplayName);
        foreach (User user in sortedUser)
        {
            if (!string.IsNullOrEmpty(user.userDisplayName))
                userDropdown.options.Add(new Dropdown.OptionData(user.userDisplayName));
        }
        yield return StartCoroutine(reloadBattle());
    }

    public IEnumerator reloadBattle()
    {
        // Destroy is deferred to the end of the frame, so the yields below let the old graphs go
        // before new ones are added to graphTable.
        foreach (var go in trash)
        {
            Destroy(go);
        }
        trash.Clear();
        yield return 0;
        yield return 0;
        // Filters apply in the order user, date, power force, each Where producing a new list, so
        // the engine's list itself is not modified.
        List<RandomCampainLevel> allRandomCampainLevel = AnalyticsEngine.instance.randomCampainLevels;
        if (username != "General Average")
        {
            allRandomCampainLevel = allRandomCampainLevel.Where(c => username == c.attackerName).ToList();
        }
        if (FilterBattleDate.isOn)
        {
            allRandomCampainLevel = allRandomCampainLevel.Where(c => c.combatDate >= minDateFilter && c.combatDate <= maxDateFilter).ToList();
        }
        if (FilterBattlePF.isOn)
        {
            // Both power force bounds are inclusive and parsed for every battle tested; a
            // non-numeric entry throws FormatException as soon as any battle reaches this check.
            allRandomCampainLevel = allRandomCampainLevel.Where(c => c.entryPowerForce >= int.Parse(BattleMinPF.text) && c.entryPowerForce <= int.Parse(BattleMaxPF.text)).ToList();
        }
        // When no battle passes the filters, the count texts keep their previous values and no
        // graphs are drawn, but loaded is still set.
        if (allRandomCampainLevel.Count > 0)
        {
            Dictionary<int, int> totalBattleEasy = new Dictionary<int, int>();
            Dictionary<int, int> wonBattleEasy = new Dictionary<int, int>();
            Dictionary<int, int> totalBattleMedium = new Dictionary<int, int>();
            Dictionary<int, int> wonBattleMedium = new Dictionary<int, int>();
            Dictionary<int, int> totalBattleHard = new Dictionary<int, int>();
            Dictionary<int, int> wonBattleHard = new Dictionary<int, int>();
            List<Vector2> winLoseRatioPerPowerForceEasy = new List<Vector2>();
            List<Vector2> winLoseRatioPerPowerForceMedium = new List<Vector2>();
            List<Vector2> winLoseRatioPerPowerForceHard = new List<Vector2>();
            foreach (RandomCampainLevel battle in allRandomCampainLevel)
            {
                // The cast truncates any fractional part, so 120.7 and 120.2 fall in the same
                // bucket, 120.
                int powerForce = (int)battle.entryPowerForce;
                // Difficulty 0, 1 and 2 map to easy, medium and hard; other values are skipped. A
                // won tally is created with every total key, so later lookups by key always find
                // it, and a battle with a null outcome counts as played but not won.
                switch (battle.difficulty)
                {
                    case 0:
                        if (!totalBattleEasy.ContainsKey(powerForce))
                        {
                            totalBattleEasy.Add(powerForce, 0);
                            wonBattleEasy.Add(powerForce, 0);
                        }
                        totalBattleEasy[powerForce]++;
                        if (battle.outcome != null && battle.outcome.win)
                        {
                            wonBattleEasy[powerForce]++;
                        }
                        break;
                    case 1:
                        if (!totalBattleMedium.ContainsKey(powerForce))
                        {
                            totalBattleMedium.Add(powerForce, 0);
                            wonBattleMedium.Add(powerForce, 0);
                        }
                        totalBattleMedium[powerForce]++;
                        if (battle.outcome != null && battle.outcome.win)
                        {
                            wonBattleMedium[powerForce]++;
                        }
                        break;
                    case 2:
                        if (!totalBattleHard.ContainsKey(powerForce))
                        {
                            totalBattleHard.Add(powerForce, 0);
                            wonBattleHard.Add(powerForce, 0);
                        }
                        totalBattleHard[powerForce]++;
                        if (battle.outcome != null && battle.outcome.win)
                        {
                            wonBattleHard[powerForce]++;
                        }
                        break;
                }
            }
            // Win percentage is wins over total times 100 in float; 12 easy battles with 9 wins
            // show as 12 with (75.00%) in green.
            int easyCombatCount = totalBattleEasy.Sum(c => c.Value);
            int easyWonCombatCount = wonBattleEasy.Sum(c => c.Value);
            EasyCombatCount.text = easyCombatCount + " <color=green>(" + ((float)easyWonCombatCount / (float)easyCombatCount * 100).ToString("0.00") + "%)</color>";

            int mediumCombatCount = totalBattleMedium.Sum(c => c.Value);
            int mediumWonCombatCount = wonBattleMedium.Sum(c => c.Value);
            MediumCombatCount.text = mediumCombatCount + " <color=green>(" + ((float)mediumWonCombatCount / (float)mediumCombatCount * 100).ToString("0.00") + "%)</color>";

            int hardCombatCount = totalBattleHard.Sum(c => c.Value);
            int hardWonCombatCount = wonBattleHard.Sum(c => c.Value);
            HardCombatCount.text = hardCombatCount + " <color=green>(" + ((float)hardWonCombatCount / (float)hardCombatCount * 100).ToString("0.00") + "%)</color>";

            // The overall figure is summed from the three difficulties rather than taken from the
            // list count, so battles with any other difficulty are excluded.
            int combatCount = easyCombatCount + mediumCombatCount + hardCombatCount;
            int wonCombatCount = easyWonCombatCount + mediumWonCombatCount + hardWonCombatCount;
            CombatCount.text = combatCount + " <color=green>(" + ((float)wonCombatCount / (float)combatCount * 100).ToString("0.00") + "%)</color>";


            // Points come out in ascending power force order, each y a win ratio between 0 and 1;
            // 3 wins out of 4 battles at power force 50 give (50, 0.75).
            var totalEasyBattleOrdered = totalBattleEasy.OrderBy(c => c.Key);
            Dictionary<int, int> wonEasyBattleOrdered = wonBattleEasy.OrderBy(c => c.Key).ToDictionary(c => c.Key, d => d.Value);
            foreach (var result in totalEasyBattleOrdered)
            {
                winLoseRatioPerPowerForceEasy.Add(new Vector2(result.Key, (float)wonEasyBattleOrdered[result.Key] / (float)result.Value));
            }
            var totalMediumBattleOrdered = totalBattleMedium.OrderBy(c => c.Key);
            Dictionary<int, int> wonMediumBattleOrdered = wonBattleMedium.OrderBy(c => c.Key).ToDictionary(c => c.Key, d => d.Value);
            foreach (var result in totalMediumBattleOrdered)
            {
                winLoseRatioPerPowerForceMedium.Add(new Vector2(result.Key, (float)wonMediumBattleOrdered[result.Key] / (float)result.Value));
            }
            var totalHardBattleOrdered = totalBattleHard.OrderBy(c => c.Key);
            Dictionary<int, int> wonHardBattleOrdered = wonBattleHard.OrderBy(c => c.Key).ToDictionary(c => c.Key, d => d.Value);
            foreach (var result in totalHardBattleOrdered)
            {
                winLoseRatioPerPowerForceHard.Add(new Vector2(result.Key, (float)wonHardBattleOrdered[result.Key] / (float)result.Value));
            }
            // The x range ends at the largest power force present, and the y maximum is the
            // ceiling of the highest ratio: 1 if any bucket has a win, 0 if none does. Each
            // returned object goes into trash for the next run to destroy.
            if (winLoseRatioPerPowerForceEasy.Count > 0)
                trash.Add(constructGraph(winLoseRatioPerPowerForceEasy, (int)winLoseRatioPerPowerForceEasy.Max(c => c.x), Mathf.CeilToInt(winLoseRatioPerPowerForceEasy.Max(c => c.y)), "Easy win ratio per power force", string.Empty, "iconmap", "Power force", "win ratio", 0));
            if (winLoseRatioPerPowerForceMedium.Count > 0)
                trash.Add(constructGraph(winLoseRatioPerPowerForceMedium, (int)winLoseRatioPerPowerForceMedium.Max(c => c.x), Mathf.CeilToInt(winLoseRatioPerPowerForceMedium.Max(c => c.y)), "Medium win ratio per power force", string.Empty, "iconmap", "Power force", "win ratio", 0));
            if (winLoseRatioPerPowerForceHard.Count > 0)
                trash.Add(constructGraph(winLoseRatioPerPowerForceHard, (int)winLoseRatioPerPowerForceHard.Max(c => c.x), Mathf.CeilToInt(winLoseRatioPerPowerForceHard.Max(c => c.y)), "Hard win ratio per power force", string.Empty, "iconmap", "Power force", "win ratio", 0));
        }
        loaded = true;
        yield return 0;
    }
    /// <summary>
    /// Asks AnalyticsGraphEngine for a new graph, passing graphTable, then initialises it with x
    /// from 0 to maxX, y from 0 to maxY, the titles and the sprite, and builds it. reduceGraphTo is
    /// applied only when positive; every call here passes 0, leaving the graph's own setting.
    /// </summary>
    public GameObject constructGraph(List<Vector2> coordinate, int maxX, int maxY, string name,string valueCount, string xSpriteName, string xName = "", string yName = "", int reduceGraphTo = 0)
    {
        AnalyticsGraphic graph = AnalyticsGraphEngine.instance.instantiateNewGraph(graphTable);
        graph.init(coordinate,0,maxX, 0, maxY, name,valueCount, xSpriteName, xName, yName, false, 5);
        if (reduceGraphTo > 0)
        {
            graph.reduceGraphTo = reduceGraphTo;
        }
        graph.construct();
        return (graph.gameObject);
    }
}
