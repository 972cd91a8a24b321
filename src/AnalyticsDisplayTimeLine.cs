/*
 * Lays out one user's play sessions, fetched from the engine and sorted by date, on two kinds of
 * strip: a calendar line with one segment per day, tinted by how long was played that day, and
 * rows of cumulative play time where each session is a segment carrying pins for its actions.
 * reload prepares the screen and, on its first run, creates one show/hide option per allowed
 * action. Every later redraw goes through reloadTimeline, which first destroys the objects kept in
 * trashTimeline. A session recorded through showCurrentSession can be drawn alone by focus, cut
 * into fixed-length rows, and a right click returns to the full view. The option buttons and
 * showAction toggle pins by action without redrawing.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class AnalyticsDisplayTimeLine : AnalyticsBoardResult
{

    /// <summary>
    /// Actions that get a show/hide option; showAction and showAllActions match entries by their
    /// action field.
    /// </summary>
    public List<ActionDisplay> allActionAllowed;
    /// <summary>
    /// Emptied on each redraw; showAction toggles the pins kept here by action.
    /// </summary>
    public List<AnalyticsTimeLinePins> allPins = new List<AnalyticsTimeLinePins>();
    public InputField username;
    /// <summary>
    /// Full row width; reload overwrites it with the template's width, and segments are sized as a
    /// fraction of it.
    /// </summary>
    public float baseSize = 1800;
    /// <summary>
    /// Minutes of cumulative play time per row in the full view.
    /// </summary>
    public InputField lineLength;
    private int currentLineLength;
    public AnalyticsTimeLine connectionLine;
    public GameObject timelineModel;
    public Text instructions;
    /// <summary>
    /// Gradient stops for day coloring, from least to most played; the last stop also colors
    /// diamond action labels.
    /// </summary>
    public List<Color> connectionColor;
    /// <summary>
    /// Color for calendar segments with no play time, including the filler days between sessions.
    /// </summary>
    public Color notPlayed;
    private bool alreadyInit = false;

    public List<AnalyticsTimeLinePinsOption> allOptions = new List<AnalyticsTimeLinePinsOption>();
    public GameObject pinOptionButton;
    public GameObject pinPanel;
    public GameObject pinOption;
    /// <summary>
    /// Every object created for a drawing; destroyed at the start of the next reloadTimeline.
    /// </summary>
    private List<GameObject> trashTimeline = new List<GameObject>();
    /// <summary>
    /// Row length in minutes used while a single session is in focus.
    /// </summary>
    public int sessionLengthInFocus = 1;
    private bool sessionCuttedMode = false;
    /// <summary>
    /// The only panel open at a time.
    /// </summary>
    private GameObject currentPanel;

    #region Global Action override
    public override IEnumerator reload()
    {
        instructions.text = string.Empty;
        yield return 0;
        // Reads the row width from the template before hiding it, so clones can be scaled against
        // it; the same steps are repeated after the base reload.
        baseSize = timelineModel.GetComponent<RectTransform>().sizeDelta.x;
        timelineModel.SetActive(false);
        yield return 0;

        yield return StartCoroutine(base.reload());

        baseSize = timelineModel.GetComponent<RectTransform>().sizeDelta.x;
        timelineModel.SetActive(false);
        instructions.text = string.Empty;

        // Options are created on the first reload only, so repeated reloads do not duplicate
        // buttons.
        if (!alreadyInit)
        {
            alreadyInit = true;
            foreach (ActionDisplay ad in allActionAllowed)
            {
                // Each option is a clone of the pinOption template, placed under the same parent
                // and appended last.
                GameObject pinInst = Instantiate(pinOption, pinOption.transform.position, pinOption.transform.rotation) as GameObject;
                pinInst.transform.SetParent(pinOption.transform.parent);
                pinInst.transform.localScale = Vector3.one;
                pinInst.transform.localPosition = Vector3.zero;
                pinInst.transform.SetAsLastSibling();
                pinInst.SetActive(true);

                AnalyticsTimeLinePinsOption option = pinInst.GetComponent<AnalyticsTimeLinePinsOption>();
                option.master = this;
                option.actionDisplay = ad;

                option.picto.sprite = ad.sprite;

                option.text.text = ad.name;
                if (ad.isDiamondAction)
                {
                    option.text.color = connectionColor[connectionColor.Count - 1];
                }
                // Exactly one of the two buttons is active, and a hidden action's icon is greyed.
                option.buttonShow.SetActive(!ad.isDisplayed());
                option.buttonHide.SetActive(ad.isDisplayed());
                option.picto.color = ad.isDisplayed() ? Color.white : Color.grey;

                allOptions.Add(option);
            }
        }

        loaded = true;

        yield return 0;
    }
    public void refresh()
    {
        // Forcing skips the focus check, so the full timeline is rebuilt even when no session is
        // focused.
        unfocus(true);
    }
    #endregion

    #region Session focus
    public void focus()
    {
        // Reads currentSession, so a session must first be chosen through showCurrentSession;
        // repeated calls while already focused do nothing.
        if (!sessionCuttedMode)
        {
            sessionCuttedMode = true;
            // Shows the session start as DD/MM/YYYY HH:mm.
            instructions.text = "Session from " + currentSession.date.Day.ToString("00") + "/" + currentSession.date.Month.ToString("00") + "/" + currentSession.date.Year.ToString("0000") + " " + currentSession.date.Hour.ToString("00") + ":" + currentSession.date.Minute.ToString("00") + " : Right click to unfocus";
            StartCoroutine(reloadTimeline());
        }
    }
    public void unfocus(bool force = false)
    {
        if (force || sessionCuttedMode)
        {
            sessionCuttedMode = false;
            instructions.text = "Complete time line : Click on session to look closer";
            StartCoroutine(reloadTimeline());
        }
    }
    void Update()
    {
        // The right mouse button leaves focus mode; it is ignored in the full view.
        if (this.sessionCuttedMode && Input.GetMouseButtonDown(1))
        {
            unfocus();
        }
    }
    #endregion

    #region Timeline
    private Session currentSession;
    private Image currentSessionObj;
    private Color normalColor;
    public Color selectedColor;

    public IEnumerator reloadTimeline()
    {
        AnalyticsBoardManager.instance.panelLoading.showLoading(false);

        // Clears all objects from the previous drawing before new ones are built.
        foreach (GameObject go in trashTimeline)
        {
            Destroy(go);
        }
        allPins.Clear();
        pinOptionButton.SetActive(true);
        pinPanel.SetActive(false);
        // Waits one frame so the destroyed objects are gone before new ones are created.
        yield return 0;

        if (sessionCuttedMode)
        {
            displaySessionsTimeLine(new List<Session>() { currentSession });
        }
        else
        {
            // The typed name is lowercased before comparing, so a stored display name with
            // capitals never matches; an unknown name draws nothing, but the loading panel is
            // still hidden.
            User selectedUser = AnalyticsEngine.instance.users.Find(c => c.userDisplayName == username.text.ToLower());
            if (selectedUser != null)
            {
                List<Session> allSessions = AnalyticsEngine.instance.sessionsPerUser[selectedUser.userId].OrderBy(c => c.date).ToList();
                displaySessionsTimeLine(allSessions);
            }
        }

        yield return 0;

        AnalyticsBoardManager.instance.panelLoading.hideLoading();
    }

    /// <summary>
    /// Looks up the allowed entry with the same action, stores its display state, and toggles every
    /// current pin of that action.
    /// </summary>
    public void showAction(ActionDisplay ad, bool show = true)
    {
        ActionDisplay theAD = allActionAllowed.Find(c => c.action == ad.action);
        theAD.setDisplay(show);
        foreach (AnalyticsTimeLinePins ptl in allPins)
        {
            if (ptl.action.action == theAD.action)
            {
                ptl.gameObject.SetActive(show);
            }
        }
    }
    public void showAllActions(bool show)
    {
        foreach (ActionDisplay ad in allActionAllowed)
        {
            ActionDisplay theAD = ad;
            // Goes through each action's option show or hide, so buttons and icons update along
            // with the pins.
            AnalyticsTimeLinePinsOption ptl = allOptions.Find(c => c.actionDisplay.action == theAD.action);
            if (show)
            {
                ptl.show();
            }
            else
            {
                ptl.hide();
            }
        }
    }

    public void showPanel(GameObject panel)
    {
        if (currentPanel != null)
        {
            currentPanel.SetActive(false);
        }
        currentPanel = panel;
        // Moves the panel's parent last among its siblings so it draws on top.
        currentPanel.transform.parent.SetAsLastSibling();
        currentPanel.SetActive(true);
    }
    public void hidePanel(GameObject panel)
    {
        // Only the currently open panel can be closed through this call.
        if (currentPanel != null && currentPanel == panel)
        {
            currentPanel.SetActive(false);
            currentPanel = null;
        }
    }
    public void showCurrentSession(Session sessionObj, Image imSessionObj)
    {
        // Restores the previous highlight using normalColor, the segment color captured during the
        // last drawing.
        if (currentSessionObj != null)
        {
            currentSessionObj.color = normalColor;
        }

        currentSession = sessionObj;
        currentSessionObj = imSessionObj;
        currentSessionObj.color = selectedColor;
    }
    public void hideCurrentSession(Session sessionObj, Image imSessionObj)
    {
        // Clears the highlight only when it belongs to the given image.
        if (currentSessionObj != null && currentSessionObj == imSessionObj)
        {
            currentSessionObj.color = normalColor;
            currentSessionObj = null;
            sessionObj = null;
        }
    }
    /// <summary>
    /// Walks the sessions in order and builds the calendar line and the play-time rows in one pass;
    /// allConnectionLines maps each day segment's image to the seconds played on it and drives the
    /// coloring at the end.
    /// </summary>
    public void displaySessionsTimeLine(List<Session> allSessions)
    {
        int sessionCount = allSessions.Count;
        int lastDay = -1;
        Dictionary<Image, float> allConnectionLines = new Dictionary<Image, float>();

        AnalyticsTimeLineObject currentLogObj = null;
        AnalyticsTimeLine currentTimeline = null;
        // Seconds placed on the current row; starting at -1 forces a new row for the first
        // session.
        float currentTimelineConvertTime = -1;
        float timelineTotalTime = 0;

        connectionLine.gameObject.SetActive(true);

        // lineLength holds whole minutes. Empty or non-numeric text falls back to the focus mode's
        // row length instead of stopping the reload.
        if (!int.TryParse(lineLength.text, out currentLineLength))
        {
            currentLineLength = sessionLengthInFocus;
        }
        // Focus mode always uses its own row length, whatever lineLength holds.
        if (sessionCuttedMode)
        {
            currentLineLength = this.sessionLengthInFocus;
        }

        // Only read after lastDay has moved off -1, by which point it has been reset to a
        // session's end date.
        DateTime currentDay = new DateTime(2010, 1, 1);


        for (int sessionIndex = 0; sessionIndex < sessionCount; sessionIndex++)
        {
            Session session = allSessions[sessionIndex];

            if (sessionIndex == 0)
            {
                connectionLine.dateStart.text = session.date.Day.ToString("00") + "/" + session.date.Month.ToString("00") + "/" + session.date.Year.ToString("0000");
            }
            if (sessionIndex == sessionCount - 1)
            {
                connectionLine.dateEnd.text = session.endDate.Day.ToString("00") + "/" + session.endDate.Month.ToString("00") + "/" + session.endDate.Year.ToString("0000");
            }

            // A session starting on a new calendar day opens a new day segment.
            if (lastDay != session.date.DayOfYear)
            {
                if (lastDay != -1)
                {
                    DateTime currentDayTemp = new DateTime(currentDay.Year, currentDay.Month, currentDay.Day);
                    DateTime newDayTemp = new DateTime(session.date.Year, session.date.Month, session.date.Day);

                    // Whole days between the previous day and this one; e.g. previous day the 1st
                    // and this session on the 4th gives 3, so two empty segments are added for the
                    // 2nd and 3rd, each recorded with 0 seconds.
                    int newTempDay = (int)((newDayTemp - currentDayTemp).TotalDays);
                    if (newTempDay >= 2)
                    {
                        for (int i = 0; i < newTempDay - 1; i++)
                        {
                            AnalyticsTimeLineObject connect = connectionLine.getNewTimelineObject();
                            trashTimeline.Add(connect.gameObject);
                            currentLogObj = connect;
                            if (!allConnectionLines.ContainsKey(currentLogObj.lineImage))
                            {
                                allConnectionLines[currentLogObj.lineImage] = 0;
                            }
                        }
                    }
                }


                lastDay = session.date.DayOfYear;
                currentDay = session.endDate;

                AnalyticsTimeLineObject connectNew = connectionLine.getNewTimelineObject();
                trashTimeline.Add(connectNew.gameObject);
                currentLogObj = connectNew;
            }

            // Places the session inside its day as fractions of 86400; e.g. a start at 12:00
            // lasting 3600 s gives position 0.5 and width about 0.042.
            if (currentLogObj != null)
            {
                // On place le nouveau media en xpourcent       Le time or position in seconds entre 0 et 86400         La taille en secondes
                connectionLine.setNewConnection(currentLogObj, getTotalSecondsSinceDayBegin(session.date) / 86400f, session.length / 86400f);

                if (!allConnectionLines.ContainsKey(currentLogObj.lineImage))
                {
                    allConnectionLines[currentLogObj.lineImage] = 0;
                }

                // Adds the session's seconds to its day's total.
                allConnectionLines[currentLogObj.lineImage] += session.length;
            }



            // A session ending on another day spills past midnight; if no later session starts on
            // the same start day, a segment for the end day is drawn from midnight to the end
            // time.
            if (lastDay != session.endDate.DayOfYear)
            {
                if (sessionIndex == sessionCount - 1 || allSessions[sessionIndex + 1].date.DayOfYear != lastDay)
                {
                    lastDay = session.endDate.DayOfYear;
                    currentDay = session.endDate;

                    AnalyticsTimeLineObject connectNew = connectionLine.getNewTimelineObject();
                    trashTimeline.Add(connectNew.gameObject);
                    currentLogObj = connectNew;

                    connectionLine.setNewConnection(currentLogObj, 0, getTotalSecondsSinceDayBegin(session.endDate) / 86400f);
                    if (!allConnectionLines.ContainsKey(currentLogObj.lineImage))
                    {
                        allConnectionLines[currentLogObj.lineImage] = 0;
                    }
                    allConnectionLines[currentLogObj.lineImage] += getTotalSecondsSinceDayBegin(session.endDate);
                    // Moves the after-midnight seconds from the entry added just before to the new
                    // day, so each day counts only its own time.
                    allConnectionLines[allConnectionLines.ElementAt(allConnectionLines.Count - 2).Key] -= getTotalSecondsSinceDayBegin(session.endDate);
                }
            }

            // Rows break only between sessions, so a long session can run past the row length.
            // With 30 minutes (1800 s), after sessions of 1200 s and 900 s the count is 2100, so
            // the next session opens a new row.
            if (currentTimelineConvertTime <= 0 || currentTimelineConvertTime >= currentLineLength * 60)
            {
                // In focus mode rows are created per action further down instead.
                if (!sessionCuttedMode)
                {
                    instNewTimeline(ref currentTimeline, timelineTotalTime);
                }

                currentTimelineConvertTime = 0;
            }

            AnalyticsTimeLineObject currentMainLogObj = null;


            if (!sessionCuttedMode)
            {
                currentMainLogObj = currentTimeline.getNewTimelineObject();
                currentMainLogObj.master = this;
                // Width is the session's share of one row; e.g. 600 s on a 30-minute row is 1/3 of
                // baseSize.
                currentMainLogObj.setSize(this.baseSize, session.length / (currentLineLength * 60f));
                currentMainLogObj.session = session;

                // Remembers the default segment color so showCurrentSession can undo a highlight.
                normalColor = currentMainLogObj.lineImage.color;
            }

            // on avance le temp en seconds
            timelineTotalTime += session.length;
            // on avance le temp en seconds sur la timeline active
            currentTimelineConvertTime += session.length;



            // Starts one row before zero so the first action's loop always opens a row at 0:00.
            float previousAction = -currentLineLength * 60;

            int actionCount = session.actionsSession.Count;
            for (int actionIndex = 0; actionIndex < actionCount; actionIndex++)
            {

                ActionSession action = session.actionsSession[actionIndex];

                if (sessionCuttedMode)
                {
                    // Opens as many full-width rows as needed to reach the action's time, empty
                    // ones included. With 1-minute rows and an action at 130 s, rows start at 0,
                    // 60 and 120 s and the pin sits at 10/60 of the last.
                    while (action.time - previousAction >= currentLineLength * 60)
                    {
                        previousAction += currentLineLength * 60;
                        instNewTimeline(ref currentTimeline, previousAction);
                        currentMainLogObj = currentTimeline.getNewTimelineObject();
                        currentMainLogObj.setSize(this.baseSize, 1);
                    }

                    currentTimeline.setNewPins(currentMainLogObj, action, (action.time - previousAction) / (currentLineLength * 60));
                }
                else
                {
                    // In the full view the pin's place is its time as a share of the session
                    // length.
                    currentTimeline.setNewPins(currentMainLogObj, action, action.time / session.length);
                }
            }
        }

        // On set le dernier element de la timeline
        if (currentTimeline != null)
        {
            // Labels the last row's end with the total played time as HH:MMh; e.g. 5400 s gives
            // "01:30h".
            int hour = (int)(timelineTotalTime / 3600);
            currentTimeline.dateEnd.text = hour.ToString("00") + ":" + ((int)((timelineTotalTime - (hour * 3600)) / 60)).ToString("00") + "h";
        }


        // Each day's color is its seconds relative to the busiest day; days with nothing played,
        // or whose total fell to zero or below, use notPlayed.
        float maxConnection = allConnectionLines.Values.Max(c => c);
        foreach (KeyValuePair<Image, float> connection in allConnectionLines)
        {
            if (connection.Value <= 0)
            {
                connection.Key.color = notPlayed;
            }
            else
            {
                connection.Key.color = getColorFromPercent(connection.Value / maxConnection);
            }
        }
    }

    /// <summary>
    /// Closes the current row's end label with the elapsed time and starts a new row labeled with
    /// the same time; the ref parameter replaces the caller's row.
    /// </summary>
    public void instNewTimeline(ref AnalyticsTimeLine currentTimeline, float totalTime)
    {
        int hour = (int)(totalTime / 3600);
        if (currentTimeline != null)
        {
            currentTimeline.dateEnd.text = hour.ToString("00") + ":" + ((int)((totalTime - (hour * 3600)) / 60)).ToString("00") + "h";
            currentTimeline = this.getNewTimeline();
            currentTimeline.dateStart.text = hour.ToString("00") + ":" + ((int)((totalTime - (hour * 3600)) / 60)).ToString("00") + "h";
        }
        else
        {
            currentTimeline = this.getNewTimeline();
            currentTimeline.dateStart.text = hour.ToString("00") + ":" + ((int)((totalTime - (hour * 3600)) / 60)).ToString("00") + "h";
        }
    }

    public AnalyticsTimeLine getNewTimeline()
    {
        GameObject go = Instantiate(timelineModel, timelineModel.transform.position, timelineModel.transform.rotation) as GameObject;
        go.transform.SetParent(timelineModel.transform.parent);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.transform.SetAsLastSibling();
        go.SetActive(true);
        // Registered so the next reloadTimeline destroys it.
        trashTimeline.Add(go);
        return go.GetComponent<AnalyticsTimeLine>();
    }
    #endregion



    #region tool
    public float getTotalSecondsSinceBeginning(DateTime begin, DateTime date)
    {
        // Signed seconds; negative when date precedes begin.
        return (float)(date - begin).TotalSeconds;
    }
    public float getTotalSecondsSinceDayBegin(DateTime date)
    {
        // Seconds since midnight of the same day, from 0 up to below 86400; e.g. 13:30 gives
        // 48600.
        return (float)(date - new DateTime(date.Year, date.Month, date.Day, 0, 0, 0)).TotalSeconds;
    }

    /// <summary>
    /// Treats connectionColor as evenly spaced stops over 0..1 and blends the two around value.
    /// With three colors the stops are 0, 0.5 and 1, so 0.75 lands halfway between the second and
    /// third; values above 1 return the last color.
    /// </summary>
    public Color getColorFromPercent(float value)
    {
        for (int i = 0; i < connectionColor.Count - 1; i++)
        {
            float from = ((float)i / (float)(connectionColor.Count - 1));
            float to = ((float)(i + 1) / (float)(connectionColor.Count - 1));
            if (value <= to)
            {
                return Color.Lerp(connectionColor[i], connectionColor[i + 1], (value - from) / (to - from));
            }
        }
        return connectionColor.Last();
    }

    #endregion
}
