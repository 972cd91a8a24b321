/*
 * Builds an analytics board about players' early play. After the base board reloads, it fills a
 * user dropdown. It then walks each selected user's date-sorted sessions and actions to compute
 * tutorial duration, early play time, purchase rates, per-step tutorial times and the order of the
 * first ten notable actions after the tutorial. Results go into Text children of scene objects,
 * and generated rows and cells are tracked in a shared trash list so each reload or user change
 * destroys them first. reload must run before reloadDiscovering, because the latter reads the user
 * list that reload collects.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;

public class AnalyticsDisplayFirstHour : AnalyticsBoardResult
{
    /// <summary>
    /// Text typed here becomes the user filter when OnSubmit is called.
    /// </summary>
    public InputField input;

    //In Game :
    public GameObject tutoTime;
    public GameObject timePlay;
    public GameObject buyTuto;
    public GameObject buyAfter;

    public GameObject sessionCountValue;

    public GameObject pins;
    public GameObject table;

    public GameObject tutoStepAna;
    public GameObject grid;

    public GameObject yValue;
    public GameObject objValue;

    public Dropdown userDropdown;

    /// <summary>
    /// Users that have an entry in the engine's sessionsPerUser; filled by reload and read by
    /// reloadDiscovering.
    /// </summary>
    List<User> allUser;
    /// <summary>
    /// Objects instantiated for the current display; both reload paths destroy and clear them
    /// before rebuilding.
    /// </summary>
    List<GameObject> trash;

    /// <summary>
    /// Display name used to filter users; empty means every user in allUser is counted.
    /// </summary>
    private string username = string.Empty;

    void Awake()
    {
        trash = new List<GameObject>();
    }

    public void OnSubmit()
    {
        // Reloads only when the typed name differs, so submitting the same text twice does no
        // work.
        if(username != input.text)
        {
            username = input.text;
            StartCoroutine(reload());
        } 
    }

    public void OnUserNameChange(int index)
    {
        // The dropdown's first option is empty, so choosing it clears the filter. Only the
        // discovering pass reruns, reusing the user list from the last reload.
        username = userDropdown.options[index].text;
        StartCoroutine(reloadDiscovering());
    }

    public override System.Collections.IEnumerator reload()
    {
        // Destroy takes effect at the end of the frame, so two frames are yielded before the board
        // is rebuilt.
        foreach (GameObject go in trash)
        {
            Destroy(go);
        }
        trash.Clear();
        yield return 0;

        yield return 0;

        yield return StartCoroutine(base.reload());

        userDropdown.options.Clear();
        // Only users with recorded sessions are kept, so sessionsPerUser can be indexed by their
        // id later.
        allUser = AnalyticsEngine.instance.users.Where(c => AnalyticsEngine.instance.sessionsPerUser.ContainsKey(c.userId)).ToList();
        var sortedUser = allUser.OrderBy(c => c.userDisplayName);

        // An empty first option stands for all users; users without a display name are left out of
        // the dropdown but are still counted when no name is selected.
        userDropdown.options.Add(new Dropdown.OptionData(string.Empty));
        foreach(var user in sortedUser)
        {
            if(!string.IsNullOrEmpty(user.userDisplayName))
                userDropdown.options.Add(new Dropdown.OptionData(user.userDisplayName));
        }

        yield return StartCoroutine(reloadDiscovering());

        loaded = true;

        yield return 0;
    }

    public System.Collections.IEnumerator reloadDiscovering()
    {
        foreach (GameObject go in trash)
        {
            Destroy(go);
        }
        trash.Clear();
        yield return 0;

        yield return 0;

        List<User> users = allUser;

        if (!string.IsNullOrEmpty(username))
        {
            users = allUser.Where(c => c.userDisplayName == username).ToList();
        }

        int tutoEndCount = 0;
        int timeTutoCount = 0;
        int playTime = 0;

        int buyTutoCount = 0;
        int BuyFirstHour = 0;

        // Summed time per tutorial step across users; index n holds step n+1, for steps 1 to 18.
        int[] tutoStepTime = new int[18];

        // Score per post-tutorial action key, where position p among a user's first ten relevant
        // actions adds 10 - p; actionOrderPer counts how often each key fell at each position.
        Dictionary<string, int> actionOrder = new Dictionary<string, int>();
        Dictionary<string, int[]> actionOrderPer = new Dictionary<string, int[]>();
        // One session count per FinishTutoStep 18 action seen, used for the middle value shown in
        // sessionCountValue.
        List<int> tutoTimeCount = new List<int>();

        foreach (User user in users)
        {
            // Only users with tutoStep of at least 18 are measured, and they form the divisor for
            // every average below.
            if (user.tutoStep >= 18)
            {
                tutoEndCount++;

                var sessions = AnalyticsEngine.instance.sessionsPerUser[user.userId].OrderBy(c => c.date).ToList();

                bool tutoend = false;
                bool boughtAfter = false;
                bool buyTutoBool = false;

                float playTimePer = 0;
                int actionCount = 0;
                int tutoSetCount = 0;
                int[] stepTimeSession = new int[18];
				// Counts sessions with length of at least 20 so far, including the current one.
				int countInferieurTwMinutes = 0;
                List<string> actionStringList = new List<string>();
                // lastDate stays at the first session's date, so the 24 hour window below is
                // measured from it.
                System.DateTime lastDate = sessions.First().date;

                for (int i = 0; i < sessions.Count; i++)
                {
					if(sessions[i].length >= 20)
						countInferieurTwMinutes++;
                    
                    float lastActionTime = 0;
                    Session session = sessions[i];
                    for (int j = 0; j < session.actionsSession.Count; j++) 
                    {
                        ActionSession action = session.actionsSession[j];
						lastActionTime = action.time;
                        // Counts a user at most once when research is bought before tutorial step
                        // 18 is reached.
                        if (action.action == ActionSession.Actions.ResearchBought && tutoend == false && buyTutoBool == false && user.tutoStep >= 18)
                        {
                            buyTutoBool = true;
                            buyTutoCount ++;
                        }
                        // After step 18, the first ten relevant actions are keyed as
                        // Action:occurrence, plus :researchId for ResearchStart. For example, a
                        // user's second ItemBought becomes ItemBought:1, and if it is their third
                        // relevant action it adds 10 - 2 = 8 to that key's score.
                        if (tutoend == true && actionCount <10 && isActionRevelent(action.action))
                        {
                            string actionString = action.action.ToString();
                            actionString += ":" + returnIteranceAction(actionStringList, actionString,actionString == "ResearchStart" ? action.actionValues[0] :string.Empty);
                            if (action.action == ActionSession.Actions.ResearchStart)
                            {
                                actionString += ":" + action.actionValues[0];
                            }
                            actionStringList.Add(actionString);
                            

                            if (actionOrder.ContainsKey(actionString))
                            {
                                actionOrder[actionString] += getRankingScore(actionCount);
                            }
                            else
                            {
                                actionOrder.Add(actionString, getRankingScore(actionCount));
                                // Each key gets ten slots, one per position 0 to 9.
                                actionOrderPer.Add(actionString, new int[10]);
                            }
                            actionOrderPer[actionString][actionCount]++;
                            actionCount++;
                        }    

                        // Counts purchases made after the tutorial while the earlier sessions'
                        // real length plus the action's time stays under 3600; a BoatRez counts
                        // only when its fourth value is not "0".
                        if (playTimePer + action.time < 3600 && tutoend == true )
                        {
                            if ( action.action == ActionSession.Actions.ItemBought ||
                                action.action == ActionSession.Actions.MedalsBought ||
                                action.action == ActionSession.Actions.ResearchBought ||
                                action.action == ActionSession.Actions.WorkerBought ||
                                (action.action == ActionSession.Actions.BoatRez && action.actionValues.Count >= 4 && action.actionValues[3] != "0"))
                            {
                                    BuyFirstHour++;
                            }
                        }

                        int tutoValueStep = -1;
                        if (action.actionValues.Count > 0 && int.TryParse(action.actionValues[0], out tutoValueStep))
                        {
                            // Only forward steps count, so repeated or lower step numbers are
                            // ignored. A step's time is the elapsed time minus the times stored
                            // for earlier steps; for example, step 1 at 30 and step 2 at 75 gives
                            // step 2 a time of 45. A skipped step keeps 0, so its time falls to
                            // the next reached step.
                            if (action.action == ActionSession.Actions.FinishTutoStep && tutoend == false && tutoValueStep > tutoSetCount)
                            {
                                tutoSetCount = tutoValueStep;
                                int time = 0;
                                for(int t = 0; t < (tutoSetCount - 1); t ++)
                                {
                                    time += stepTimeSession[t];
                                }
                                stepTimeSession[tutoSetCount - 1] = (int)playTimePer + (int)action.time - time;
                                tutoStepTime[tutoSetCount - 1] += stepTimeSession[tutoSetCount - 1];
                                if (tutoValueStep == 18)
                                {
                                    tutoend = true;
                                    timeTutoCount += (int)playTimePer + (int)action.time;
                                }
                            }

                            // This runs even after tutoend is set, so a user with several step 18
                            // actions adds several entries.
                            if (action.action == ActionSession.Actions.FinishTutoStep && tutoValueStep == 18)
                            {
								tutoTimeCount.Add(countInferieurTwMinutes);
                            }
                            
                        }
                    }


                    // The checks above run before this line, so playTimePer holds only the real
                    // length of earlier sessions while a session's actions are read.
                    playTimePer += session.calcRealLength();

                    // While the next session starts within 24 hours of the first, the length keeps
                    // adding up. At the first session that breaks the chain, or at the last one,
                    // the total is added to playTime once, guarded by the boughtAfter flag.
                    if (i < sessions.Count - 1 && ((sessions[i+1].date - lastDate).TotalHours <= 24) )
                    {
                        continue;
                    }
                    
                    if(boughtAfter == false)
                    {
                        boughtAfter = true;
                        playTime += (int)playTimePer;

                    }
                }
            }
        }

        // Averages are taken over the users who passed the step filter; buyTuto is a percentage
        // and buyAfter an average count.
        tutoTime.transform.Find("Value").GetComponent<Text>().text = TimeFormatter.formatTime((float)timeTutoCount/(float)tutoEndCount);
        timePlay.transform.Find("Value").GetComponent<Text>().text = TimeFormatter.formatTime((float)playTime / (float)tutoEndCount);
        buyTuto.transform.Find("Value").GetComponent<Text>().text = ((((float)buyTutoCount / (float)tutoEndCount) * 100f).ToString("0"))+"%";
        buyAfter.transform.Find("Value").GetComponent<Text>().text = ((((float)BuyFirstHour / (float)tutoEndCount))).ToString("0.0");

        if (tutoTimeCount.Count > 0)
        {

            // Shows the entry at the middle index of tutoTimeCount, in the order the entries were
            // added.
            sessionCountValue.transform.Find("Value").GetComponent<Text>().text = tutoTimeCount[(int)(tutoTimeCount.Count / 2f)].ToString("0.0");
        }

        if (tutoEndCount > 0)
        {

            // One row per tutorial step, with the average time spent reaching it.
            for (int i = 0; i < 18; i++)
            {
                GameObject newObj = Instantiate<GameObject>(tutoStepAna);
                newObj.transform.SetParent(grid.transform, false);
                newObj.name = i.ToString("00");
                newObj.SetActive(true);

                newObj.transform.Find("Rank").GetComponent<Text>().text = (i + 1).ToString();
                newObj.transform.Find("Time").GetComponent<Text>().text = TimeFormatter.formatTime((float)tutoStepTime[i] / (float)tutoEndCount);

                trash.Add(newObj);
            }
        }


        // Reorders keys by descending total score; both loops below walk actionOrder in that
        // enumeration order.
        actionOrder = actionOrder.OrderByDescending(c => c.Value).ToDictionary(c => c.Key, d => d.Value);

        // Shows at most ten keys. The percentage is the score over its maximum of 10 per measured
        // user, so a key that every user did first reads 100%.
        for (int i = 0; i < Mathf.Min(actionOrder.Count, 10); i++)
        {
            GameObject pinsObj;
         
            pinsObj = Instantiate(pins, pins.transform.position, pins.transform.rotation) as GameObject;
            pinsObj.transform.SetParent(table.transform, false);
            ActionSession actionSessionStock = new ActionSession();
            actionSessionStock.action = (ActionSession.Actions)Enum.Parse(typeof(ActionSession.Actions), actionOrder.ElementAt(i).Key.Split(':')[0]);
            actionSessionStock.actionValues = new List<string>();

            if (actionSessionStock.action == ActionSession.Actions.ResearchStart)
            {
                actionSessionStock.actionValues.Add(actionOrder.ElementAt(i).Key.Split(':')[2]);
            }

            pinsObj.transform.Find("Value").GetComponent<Text>().text = ((((float)actionOrder.ElementAt(i).Value / (10f * (float)tutoEndCount)) * 100f).ToString("0")) + "%";
            pinsObj.SetActive(true);

            trash.Add(pinsObj);
        }

        GameObject gridNameObj;

        int posColStock = 0;

        int posX = 0;
        // Every key, not only the top ten, gets a header with its occurrence number plus one and
        // ten cells with the share of users who did it at each position.
        foreach (var actionSessionOrder in actionOrder)
        {
            var arrayColumn = actionOrderPer.FirstOrDefault(c => c.Key == actionSessionOrder.Key);

            ActionSession actionSessionStock = new ActionSession();
            actionSessionStock.action = (ActionSession.Actions)Enum.Parse(typeof(ActionSession.Actions), arrayColumn.Key.Split(':')[0]);
            actionSessionStock.actionValues = new List<string>();

            if (actionSessionStock.action == ActionSession.Actions.ResearchStart)
            {
                actionSessionStock.actionValues.Add(arrayColumn.Key.Split(':')[2]);
            }

            gridNameObj = Instantiate(yValue, yValue.transform.position, yValue.transform.rotation) as GameObject;
            gridNameObj.transform.SetParent(yValue.transform.parent, false);
            gridNameObj.name = posX.ToString("0000");
            gridNameObj.SetActive(true);
            trash.Add(gridNameObj);

            gridNameObj.transform.Find("Value").GetComponent<Text>().text = ((int.Parse(arrayColumn.Key.Split(':')[1]) + 1).ToString("0"));

            posX++;

            List<Text> tForColorized = new List<Text>();
            int maxPos = 0;
            int MinPos = 100;
            for (int i = 0; i < 10; i++)
            {
                gridNameObj = Instantiate(objValue, objValue.transform.position, objValue.transform.rotation) as GameObject;
                gridNameObj.transform.SetParent(objValue.transform.parent);
                gridNameObj.transform.localScale = objValue.transform.localScale;
                
                gridNameObj.name = posColStock.ToString("000000");
                gridNameObj.SetActive(true);
                trash.Add(gridNameObj);
                // Percentages are truncated to whole numbers before the min and max are tracked.
                int valueOut = (int)(((float)arrayColumn.Value[i] / (float)tutoEndCount) * 100f);
                if (maxPos < valueOut)
                    maxPos = valueOut;
                if (MinPos > valueOut)
                    MinPos = valueOut;
                gridNameObj.GetComponent<Text>().text = valueOut.ToString("0")+"%";
                tForColorized.Add(gridNameObj.GetComponent<Text>());
                posColStock++;
            }

            

            // Reads the numbers back from the cell text to mark the lowest in red and the highest
            // in green; when all ten are equal, green wins because it is set second.
            for (int i = 0; i < 10; i++)
            {
                if (int.Parse(tForColorized[i].text.Replace("%", string.Empty)) == MinPos)
                {
                    tForColorized[i].color = Color.red;
                }
                if (int.Parse(tForColorized[i].text.Replace("%", string.Empty)) == maxPos)
                {
                    tForColorized[i].color = Color.green;
                }
            }
        }

        yield return 0;
    }


    /// <summary>
    /// Maps positions 0 to 9 to scores of 10 to 1.
    /// </summary>
    public int getRankingScore(int position)
    {
        return 10- position;
    }

    /// <summary>
    /// Actions that enter the post-tutorial ordering; other actions are skipped and do not use up
    /// one of the ten positions.
    /// </summary>
    public bool isActionRevelent(ActionSession.Actions act)
    {
        bool result = (
            act == ActionSession.Actions.AddFriend ||
            act == ActionSession.Actions.BoatNameChanged ||
            act == ActionSession.Actions.Campain ||
            act == ActionSession.Actions.HelpPlayAd ||
            act == ActionSession.Actions.ItemBought ||
            act == ActionSession.Actions.MedalsBought ||
            act == ActionSession.Actions.ResearchStart ||
            act == ActionSession.Actions.VisitFriend ||
            act == ActionSession.Actions.WorkerBoost ||
            act == ActionSession.Actions.WorkerBought);
        return result;

    }

    /// <summary>
    /// Returns the next occurrence number for an action: one more than the highest stored for
    /// entries containing the name, or 0 when none exists. For ResearchStart only entries with the
    /// same research value count, so ResearchStart A and ResearchStart B are numbered separately.
    /// </summary>
    public int returnIteranceAction(List<string> actionStringList, string actionString,string research = "")
    {
        int pos = -1;

        for (int i = 0; i < actionStringList.Count; i++)
        {
            if (actionStringList[i].Contains(actionString))
            {
                if (actionString == "ResearchStart")
                {
                    if (actionStringList[i].Split(':')[2] != research)
                        continue;
                }

                if (int.Parse(actionStringList[i].Split(':')[1]) > pos)
                {
                    pos = int.Parse(actionStringList[i].Split(':')[1]);
                }
            }
        }

        return pos + 1;
    }
}
