/*
 * Builds a retention cohort table. Users are grouped by the day their account was created, counted
 * from a start date moved back by an hour offset. For each day column, a coloured cell shows the
 * share of the group that had a session that many days later, and a row of weighted averages
 * follows. reloadButton reads the offset and starts reload, which destroys the previous rows,
 * waits for the base reload and rebuilds every cell. normalMode and visualisationMode then switch
 * the layout, using the row sizes and unfinished-cell markers that reload records in shared
 * fields.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using System.Linq;

public class AnalyticDisplayAFKAdv : AnalyticsBoardResult {

    /// <summary>
    /// Each entry is read with int.Parse during reload as the goal percentage of the allDays column
    /// at the same index, so allGoals needs at least as many entries as allDays.
    /// </summary>
    public List<InputField> allGoals;
    /// <summary>
    /// Each entry is the number of days after the cohort start at which a column measures return;
    /// text that is not an integer makes int.Parse throw inside reload.
    /// </summary>
    public List<InputField> allDays;

    public GameObject lineGoal;
    public GameObject lineDays;
    /// <summary>
    /// Filled by reload with the markers of cells whose window has not ended, so the two view modes
    /// can show or hide them.
    /// </summary>
    List<GameObject> registeredCurrentObject;

    public GameObject lineRetention;

    public Transform averagePanel;
    public GameObject averageObject;

    public InputField jetlagText;
    /// <summary>
    /// Hours by which the start date is moved back before cohorts are counted; 0 when the field
    /// does not parse.
    /// </summary>
    int jetlag;
    public List<Color> colorRetention;

    /// <summary>
    /// Every row and average cell created by reload, destroyed at the start of the next reload.
    /// </summary>
    List<GameObject> trashRetention;

    /// <summary>
    /// Maps each cohort row's LayoutElement to its user count, so visualisationMode can size rows
    /// in proportion to cohort size.
    /// </summary>
    Dictionary<LayoutElement, int> layouts = new Dictionary<LayoutElement, int>();

    /// <summary>
    /// The single detail panel open at a time, kept by showPanel and hidePanel.
    /// </summary>
    GameObject currentPanel;

    public void Awake()
    {
       trashRetention = new List<GameObject>(); 
    }

    public void reloadButton()
    {
        // Empty or non-numeric text falls back to an offset of 0 rather than stopping the reload.
        try
        {
            jetlag = int.Parse(jetlagText.text);
        }
        catch (Exception)
        {
            jetlag = 0;
        }
        StartCoroutine(reload());
    }

    public override IEnumerator reload()
    {
        foreach(GameObject go in trashRetention)
        {
            Destroy(go);
        }
        // Both are reset before normalMode runs below, so it finds no rows to resize and only
        // restores the headers, spacers and average panel.
        layouts = new Dictionary<LayoutElement, int>();
        registeredCurrentObject = new List<GameObject>();
        // Unity runs Destroy at the end of the frame, and two frames pass here before new rows are
        // parented to the same container.
        yield return 0;
        yield return 0;
        yield return StartCoroutine(base.reload());
        normalMode();

        // Without a creation filter on the cohort definition, a fixed start date is used.
        DateTime dateUserStart = AnalyticsEngine.instance.cohortDefinition.creation ? AnalyticsEngine.instance.cohortDefinition.startCreation : new DateTime(2014, 4, 9);
        DateTime dateUserEnd = AnalyticsEngine.instance.dataDay;

        // Example: with jetlag 5, a midnight start becomes 19:00 the previous day, so every cohort
        // and return day boundary falls at 19:00.
        dateUserStart = dateUserStart.AddHours(-jetlag);

        Dictionary<int, Dictionary<int, int>> userComeback = new Dictionary<int, Dictionary<int, int>>();
        Dictionary<int, int> userCount = new Dictionary<int, int>();

        int[] daysToCheck = new int[allDays.Count];
        for(int b = 0; b < daysToCheck.Length; b++)
        {
            daysToCheck[b] = int.Parse(allDays[b].text);
        }

        int[] ratioToCheck = new int[allGoals.Count];
        for (int b = 0; b < ratioToCheck.Length; b++)
        {
            ratioToCheck[b] = int.Parse(allGoals[b].text);
        }

        foreach (User user in AnalyticsEngine.instance.users)
        {
            // Users with no entry in sessionsPerUser, or created before the shifted start, are
            // skipped.
            if (AnalyticsEngine.instance.sessionsPerUser.ContainsKey(user.userId) && DateTime.Compare(user.accountCreationDate, dateUserStart) >= 0)
            {
                // TotalDays is truncated toward zero, so an account created 2.7 days after the
                // start lands in cohort 2.
                int cohortIndex = (int)(user.accountCreationDate - dateUserStart).TotalDays;

                if (userCount.ContainsKey(cohortIndex))
                {
                    userCount[cohortIndex] += 1;
                }
                else
                {
                    userCount[cohortIndex] = 1;
                    // The comeback map is created along with the first user of a cohort, so every
                    // counted cohort has one.
                    userComeback[cohortIndex] = new Dictionary<int, int>();
                }

                List<Session> allSessions = AnalyticsEngine.instance.sessionsPerUser[user.userId].OrderBy(c => c.date).ToList();
                int countSessions = allSessions.Count;

                // Return days already counted for this user, so several sessions on one day add
                // one returning user, not one per session.
                List<int> dayBackUsed = new List<int>();
                for (int i = 0; i < countSessions; i++)
                {
                    Session currentSes = allSessions[i];

                    // Measured from the cohort's own start (start plus cohortIndex days), not from
                    // the user's creation time; a session 3.9 days after that point counts as
                    // return day 3.
                    int dayBack = (int)(currentSes.date - dateUserStart.AddDays(cohortIndex)).TotalDays;

                    if (!dayBackUsed.Contains(dayBack))
                    {
                        dayBackUsed.Add(dayBack);

                        if (userComeback[cohortIndex].ContainsKey(dayBack))
                        {
                            userComeback[cohortIndex][dayBack] += 1;
                        }
                        else
                        {
                            userComeback[cohortIndex][dayBack] = 1;
                        }
                    }
                }
            }
        }

        // maxUserCount is the highest cohort index, not a number of users; -1 when no user is
        // counted, so that no row is drawn.
        int maxUserCount = userCount.Keys.DefaultIfEmpty(-1).Max();

        // Cohort indexes with no users are skipped, so rows appear only for days on which someone
        // created an account, in day order.
        for(int i = 0; i <= maxUserCount; i++)
        {
            if (userCount.ContainsKey(i))
            {

                // lineRetention is a template; each row is a copy under the same parent, moved to
                // the end so rows follow cohort order.
                GameObject lineObj = Instantiate(lineRetention, lineRetention.transform.position, lineRetention.transform.rotation) as GameObject;
                lineObj.transform.SetParent(lineRetention.transform.parent);
                lineObj.transform.localScale = Vector3.one;
                lineObj.transform.localPosition = Vector3.zero;
                lineObj.SetActive(true);
                lineObj.transform.SetAsLastSibling();

                trashRetention.Add(lineObj);
                layouts.Add(lineObj.GetComponent<LayoutElement>(), userCount[i]);

                Text textInfo = lineObj.transform.FindChild("CohortText").GetComponent<Text>();
                // The label shows the cohort's day as dd/MM, taken from the shifted start.
                textInfo.text = dateUserStart.AddDays(i).Day.ToString("00") + "/" + dateUserStart.AddDays(i).Month.ToString("00");
                textInfo.text += "\n(" + userCount[i].ToString() + " users)";
                GameObject cohortImage = lineObj.transform.FindChild("CohortColor").gameObject;
                // One cell per day column, each cloned from the row's CohortColor template.
                for (int j = 0; j < daysToCheck.Length; j++)
                {
                    GameObject cohortImageObj = Instantiate(cohortImage, cohortImage.transform.position, cohortImage.transform.rotation) as GameObject;
                    cohortImageObj.transform.SetParent(cohortImage.transform.parent);
                    cohortImageObj.transform.localScale = Vector3.one;
                    cohortImageObj.transform.localPosition = Vector3.zero;

                    cohortImageObj.transform.SetAsLastSibling();

                    AnalyticsRetentionObj retObj = cohortImageObj.GetComponent<AnalyticsRetentionObj>();

                    // A column is unfinished when cohort start plus its day is on or after
                    // dataDay; the cell is drawn dark with its marker and registered for the view
                    // modes.
                    if (DateTime.Compare(dateUserStart.AddDays(i + daysToCheck[j]), dateUserEnd) >= 0)
                    {
                        retObj.image.color = new Color(0.1f, 0.1f, 0.1f, 1.0f);
                        retObj.current.SetActive(true);
                        registeredCurrentObject.Add(retObj.current);

                        retObj.panelText.text = "No datas";
                    }
                    else if (userComeback[i].ContainsKey(daysToCheck[j]))
                    {
                        // Example: 12 of a 40-user cohort returned on the column's day, giving
                        // ratio 0.3 and text "30.0 %", coloured against the goal turned into a
                        // fraction.
                        float ratio = (float)userComeback[i][daysToCheck[j]] / (float)userCount[i];
                        retObj.image.color = getColorFromPercent(ratioToCheck[j] / 100f, ratio);

                        retObj.panelText.text = (ratio * 100).ToString("0.0") + " %";
                    }
                    else
                    {
                        // No user of the cohort returned that day; a value of 0 gets the last
                        // colour unless the goal is 0 or below.
                        retObj.image.color = getColorFromPercent(ratioToCheck[j] / 100f, 0f);
                        retObj.panelText.text = "0%";
                    }
                }

                // The template cell is hidden after cloning, so only the clones show.
                cohortImage.SetActive(false);
            }
        }

        // Average row: one cell per day column.
        for (int i = 0; i < daysToCheck.Length; i++)
        {
            GameObject averageObjInst = Instantiate(averageObject, averageObject.transform.position, averageObject.transform.rotation) as GameObject;
            averageObjInst.transform.SetParent(averageObject.transform.parent);
            averageObjInst.transform.localScale = Vector3.one;
            averageObjInst.transform.localPosition = Vector3.zero;

            averageObjInst.transform.SetAsLastSibling();
            averageObjInst.SetActive(true);
            trashRetention.Add(averageObjInst);
            Text theText = averageObjInst.transform.GetChild(0).GetComponent<Text>();

            float totalRatio = 0;
            float totalUsers = 0;

            // Only cohorts whose window for this column has ended take part; this is the opposite
            // of the test that marks cells "No datas".
            for(int j = 0; j <= maxUserCount; j++)
            {
                if (DateTime.Compare(dateUserStart.AddDays(j + daysToCheck[i]), dateUserEnd) < 0)
                {
                    if(userCount.ContainsKey(j))
                    {
                        if (!userComeback.ContainsKey(j))
                        {
                            totalRatio += 0;
                        }
                        else
                        {
                            if (!userComeback[j].ContainsKey(daysToCheck[i]))
                            {
                                totalRatio += 0;
                            }
                            else
                            {
                                // Returning users are added rather than ratios, so the result is
                                // weighted by cohort size: 4 of 10 and 6 of 30 give 10 of 40, 25.0
                                // %, not the 30 % mean of the two ratios.
                                totalRatio += userComeback[j][daysToCheck[i]];
                            }
                        }
                        totalUsers += userCount[j];
                    }
                    else
                    {
                        totalUsers += 0;
                    }

                }
            }

            if (totalUsers > 0)
            {
                theText.text = (totalRatio / totalUsers * 100f).ToString("0.0") + " %";
                theText.color = getColorFromPercent(ratioToCheck[i] / 100f, (totalRatio / totalUsers));
            }
            else
            {
                // When no cohort is old enough for the column, the cell is left blank.
                theText.text = string.Empty;
            }

        }



        loaded = true;

        yield return 0;
    }

    /// <summary>
    /// Compact view: headers, spacers and averages are hidden and the rows share 800 height units
    /// in proportion to their user counts.
    /// </summary>
    public void visualisationMode()
    {
        GetComponent<VerticalLayoutGroup>().spacing = 0;
        lineGoal.SetActive(false);
        lineDays.SetActive(false);
        for (int i = 0; i < transform.childCount; i++)
        {
            if(transform.GetChild(i).name == "Space")
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
        averagePanel.gameObject.SetActive(false);
        int total = layouts.Values.Sum(c => c);

        // Example: cohorts of 100 and 300 users give 2 units per user, so heights of 200 and 600.
        float heightByUser = 800f / total;

        for(int i = 0; i < layouts.Count; i++)
        {
            KeyValuePair<LayoutElement,int> element = layouts.ElementAt(i);
            element.Key.preferredHeight = heightByUser * element.Value;
            element.Key.transform.FindChild("CohortText").gameObject.SetActive(false);
        }

        // Markers of unfinished cells are hidden in this view.
        foreach(GameObject go in registeredCurrentObject)
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Restores the standard layout: spacing 2, headers, spacers and averages shown, and every row
    /// at height 70 with its label.
    /// </summary>
    public void normalMode()
    {
        GetComponent<VerticalLayoutGroup>().spacing = 2;
        lineGoal.SetActive(true);
        lineDays.SetActive(true);
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name == "Space")
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }
        averagePanel.gameObject.SetActive(true);
        if (layouts.Count > 0)
        {

            for (int i = 0; i < layouts.Count; i++)
            {
                KeyValuePair<LayoutElement, int> element = layouts.ElementAt(i);
                element.Key.preferredHeight = 70;
                element.Key.transform.FindChild("CohortText").gameObject.SetActive(true);
            }
        }

        foreach (GameObject go in registeredCurrentObject)
        {
            go.SetActive(true);
        }
    }

    /// <summary>
    /// Opening a panel closes the one that was open before.
    /// </summary>
    public void showPanel(GameObject panel)
    {
        if (currentPanel != null)
        {
            currentPanel.SetActive(false);
        }

        currentPanel = panel;
        panel.SetActive(true);
    }

    /// <summary>
    /// Does nothing unless the given panel is the one currently open, so hiding a panel that a
    /// later showPanel call already replaced leaves the newer one open.
    /// </summary>
    public void hidePanel(GameObject panel)
    {
        if(currentPanel == panel)
        {
            if (currentPanel != null)
            {
                currentPanel.SetActive(false);
                currentPanel = null;
            }
        }
    }

    /// <summary>
    /// Picks a colour by comparing value with the goal, both as fractions; colorRetention needs at
    /// least six entries. With goal 0.40: 0.45 gives index 0 (at least 0.44), 0.41 gives index 1,
    /// 0.37 index 2 (at least 0.36), 0.31 index 3 (at least 0.30), 0.20 index 4 and 0 index 5. The
    /// zero test comes after the goal tests, so with a goal of 0 or below a value of 0 gets index
    /// 0.
    /// </summary>
    public Color getColorFromPercent(float goalValue, float value)
    {
        if (value >= goalValue * 1.1f)
        {
            return colorRetention[0];
        }
        else if (value >= goalValue)
        {
            return colorRetention[1];
        }
        else if (value >= goalValue * 0.9f)
        {
            return colorRetention[2];
        }
        else if (value >= goalValue * 0.75f)
        {
            return colorRetention[3];
        }
        else if (value <= 0)
        {
            return colorRetention[5];
        }
        return colorRetention[4];
    }
}
