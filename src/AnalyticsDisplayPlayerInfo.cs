/*
 * Builds a per-player analytics panel in the Unity UI from data held by AnalyticsEngine.instance.
 * reload refreshes the user dropdown. Picking a dropdown entry or submitting the input field
 * stores a display name and starts reloadPlayerInfo. That coroutine loads the user's sessions,
 * then fills text labels, ship and research icon grids, action counters, per-level campaign panels
 * and a power-force bar graph. Each object instantiated for a player is recorded in trash, and
 * each reload destroys those first, so repeated selections replace the previous content instead of
 * stacking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class AnalyticsDisplayPlayerInfo : AnalyticsBoardResult
{
    public InputField input;
    public GameObject[] desc;
    public GameObject[] desc2;
    public GameObject armyObj;
    public GameObject townhallObj;
    public GameObject ccenterObj;
    public GameObject cityObj;
    public GameObject laboObj;
    /// <summary>
    /// Holds the instances created for the current player (ships, research icons, campaign panels,
    /// the graph) so the next reload can destroy them. It is created in Awake, so reload and
    /// reloadPlayerInfo depend on Awake having run.
    /// </summary>
    List<GameObject> trash;
    /// <summary>
    /// Reference power force per campaign level, indexed by level number; the graph loop reads
    /// indices 1 to 50, so the array needs at least 51 entries.
    /// </summary>
    public float[] campaignPowerForces;

    public GameObject graphRoot;
    public GameObject multiPointGraphObject;
    public GameObject multiPointObject;
    public GameObject campainLevelPanelPrefab;
    public GameObject campainLevelPanelTable;
    public Dropdown userDropdown;

    /// <summary>
    /// Display name of the selected player, set by OnUserNameChange or OnSubmit; while empty,
    /// reloadPlayerInfo only clears the old content.
    /// </summary>
    private string username = string.Empty;

    void Awake()
    {

        trash = new List<GameObject>();
    }

    void Update()
    {




    }



    /// <summary>
    /// Clears the previous player's objects and waits for the base reload. It then rebuilds the
    /// dropdown from all users sorted by display name, leaving out null or empty names, and finally
    /// sets loaded.
    /// </summary>
    public override IEnumerator reload()
    {
        foreach (GameObject go in trash)
        {
            Destroy(go);
        }
        
        trash.Clear();
        yield return StartCoroutine(base.reload());

        userDropdown.options.Clear();
        var sortedUser = AnalyticsEngine.instance.users.OrderBy(c => c.userDisplayName);
        foreach (User user in sortedUser)
        {
            if (!String.IsNullOrEmpty(user.userDisplayName))
            {

                userDropdown.options.Add(new Dropdown.OptionData(user.userDisplayName));
            }
        }

        loaded = true;
        yield return 0;

    }

    /// <summary>
    /// Rebuilds everything shown for the user whose display name equals username, waiting for
    /// AnalyticsEngine to load that user's sessions before their actions are counted.
    /// </summary>
    public IEnumerator reloadPlayerInfo()
    {

        // Frames are yielded around the cleanup; Unity removes destroyed objects at the end of a
        // frame, so the old instances are gone before new ones are added under the same parents.
        yield return 0;
        yield return 0;
        foreach (GameObject go in trash)
        {
            Destroy(go);
        }
        
        trash.Clear();
        yield return 0;
        yield return 0;


        User user = null;
        // Lookup is by display name, so when two users share a name the first in the list is used;
        // no match leaves the panel cleared.
        user = AnalyticsEngine.instance.users.Find(c => c.userDisplayName == username);
        if (!String.IsNullOrEmpty(username) && user!=null)
        {

            yield return StartCoroutine(AnalyticsEngine.instance.LoadUserSessionById(user.userId));


            setDescText("CityLevel", user.playerLevel.ToString());
            setDescText("PlayerLevel", user.playerRank.ToString());
            setDescText("PVP", user.winPvpCombatCount + " / " + user.pvpCombatCount);
            // Friends shows friend count, boats given and wins with gift, in yellow, green and
            // red.
            setDescText("Friends", "<color=#ffffffff><color=#ffff00ff>" + user.friendCount + " </color> / <color=#00ff00ff>" + user.boatGivenCount + "</color> / <color=#ff0000ff>" + user.winWithGift + "</color></color>");

            setDescText("AccountDate", user.accountCreationDate.ToString());
            setDescText("TotalPlay", TimeFormatter.formatTime(user.connectionTime));
            setDescText("Device", user.userOS);


            AnalyticsBoats boats = AnalyticsEngine.instance.boats.FirstOrDefault(c => c.user == user.userId);

            // Each non-submarine ship gets a clone of the armyObj template under the same parent.
            // The level text fades from white to orange, halfway at level 5 and fully orange from
            // level 10 because Color.Lerp clamps; dead ships get a red icon.
            foreach (Ship ship in boats.ships)
            {
                if (ship.type != Ship.ShipType.submarine)
                {
                    GameObject armyInst = Instantiate(armyObj, armyObj.transform.position, armyObj.transform.rotation) as GameObject;
                    armyInst.transform.SetParent(armyObj.transform.parent, false);

                    armyInst.transform.FindChild("icon").GetComponent<Image>().sprite = GUIContentManager.instance.getBoatSprite(ship.type.ToString().ToLower());
                    armyInst.transform.FindChild("Level").GetComponent<Text>().text = ship.level.ToString();
                    armyInst.transform.FindChild("Level").GetComponent<Text>().color = Color.Lerp(Color.white, new Color(1f, 0.5f, 0f), ship.level / 10f);

                    if (!ship.alive)
                    {
                        armyInst.transform.FindChild("icon").GetComponent<Image>().color = Color.red;
                    }

                    trash.Add(armyInst);
                    armyInst.SetActive(true);
                }



            }

            // Counters start at zero for a fixed set of actions and are summed over every loaded
            // session of the user; a user with no entry in sessionsPerUser gets no action labels
            // updated.
            List<Session> userSession = null;
            Dictionary<string, int> dicAction = new Dictionary<string, int>();
            if (AnalyticsEngine.instance.sessionsPerUser.ContainsKey(user.userId))
            {
                userSession = AnalyticsEngine.instance.sessionsPerUser[user.userId];
                initDico(dicAction);
                foreach (Session s in userSession)
                {
                    foreach (ActionSession asess in s.actionsSession)
                    {
                        addInActionDico(dicAction, asess);
                    }
                }

                foreach (string key in dicAction.Keys)
                {

                    // The four BoatRez counters share one label, written as four coloured values
                    // for suffixes 0 to 3; every other key fills the label whose name equals the
                    // key.
                    if (key.Contains(ActionSession.Actions.BoatRez.ToString()))
                    {
                        setDesc2Text(ActionSession.Actions.BoatRez.ToString(), "<color=#ffffffff><color=#ffff00ff>" + dicAction[ActionSession.Actions.BoatRez.ToString() + "0"] + " </color>/<color=#00ff00ff> " + dicAction[ActionSession.Actions.BoatRez.ToString() + "1"] + " </color>/<color=#ff0000ff> " + dicAction[ActionSession.Actions.BoatRez.ToString() + "2"] + " </color>/<color=#0000ffff> " + dicAction[ActionSession.Actions.BoatRez.ToString() + "3"] + " </color></color>");
                    }
                    else
                    {
                        setDesc2Text(key, dicAction[key.ToString()].ToString());
                    }

                }
            }

            // Each enum lists the ids for one icon grid; setCategory clones the matching template
            // once per enum name.
            setCategory(cityObj, typeof(AnalyticsEngine.buildingId), user.userId);
            setCategory(townhallObj, typeof(AnalyticsEngine.townHallResearchId), user.userId);
            setCategory(ccenterObj, typeof(AnalyticsEngine.commandCenterResearchId), user.userId);
            setCategory(laboObj, typeof(AnalyticsEngine.laboratoryResearchId), user.userId);




            //Campaign Results
            
            float maxPowerForce = 0;
            var campaignResults = AnalyticsEngine.instance.campainResults.Where(c => c.playerId == user.userId).ToList();
            // Indexed by level 1 to 51; an entry stays null for a level with no results for this
            // player.
            PowerForceObject[] powerForces = new PowerForceObject[52];
            for (int i = 1; i < 52; i++)
            {
                var campaignResultsForLevel = campaignResults.Where(c => c.level == i).ToList();
                if (campaignResultsForLevel.Count > 0)
                {

                    GameObject newCampainLevelPanel = Instantiate<GameObject>(campainLevelPanelPrefab);
                    newCampainLevelPanel.transform.SetParent(campainLevelPanelTable.transform, false);
                    newCampainLevelPanel.SetActive(true);
                    AnalyticsCampainLevelPanel levelPanel = newCampainLevelPanel.GetComponent<AnalyticsCampainLevelPanel>();
                    levelPanel.LevelLabel.text = "Campain level " + i;


                    powerForces[i] = new PowerForceObject();

                    // The first win is the earliest winning result. losesBeforeWin takes results
                    // in date order until the first win, so a never-won level counts every result
                    // as a loss. Example: L(20), L(35), W(40), L(50) give firstWin 40 and
                    // maxLoseBeforeWin 35.
                    CampainResults firstWin = campaignResultsForLevel.Where(c => c.win).OrderBy(c => c.date).FirstOrDefault();

                    var losesBeforeWin = campaignResultsForLevel.OrderBy(c => c.date).TakeWhile(c => c.win == false);
                    CampainResults maxLoseBeforeWin = losesBeforeWin.OrderByDescending(c => c.powerForce).FirstOrDefault();

                    // values[0] is the green first-win entry, 0 when not won, and values[1], if
                    // present, the red highest losing power force; the graph code below relies on
                    // this order.
                    if (firstWin != null)
                    {
                        powerForces[i].values.Add(new KeyValuePair<Color, float>(Color.green, firstWin.powerForce));
                    }
                    else
                    {
                        powerForces[i].values.Add(new KeyValuePair<Color, float>(Color.green, 0f));
                    }

                    if (maxLoseBeforeWin != null)
                    {
                        powerForces[i].values.Add(new KeyValuePair<Color, float>(Color.red, maxLoseBeforeWin.powerForce));
                    }

                    maxPowerForce = Mathf.Max(maxPowerForce, powerForces[i].values.Max(c => c.Value));

                    // The panel lists the losses before the first win, then the win itself;
                    // results after the first win are not listed.
                    foreach (CampainResults loseBeforeWin in losesBeforeWin)
                    {
                        levelPanel.AddCombatPrefab(loseBeforeWin);
                    }
                    if (firstWin != null)
                    {
                        levelPanel.AddCombatPrefab(firstWin);
                    }


                    trash.Add(newCampainLevelPanel);
                }
            }

            // The graph's Y maximum is at least 60, so small values are not stretched to full
            // height; with a highest value of 45 the top becomes 60, and a value of 30 fills half
            // a bar.
            maxPowerForce = Mathf.Max(maxPowerForce, 60);


            GameObject powerForceGraph = Instantiate<GameObject>(multiPointGraphObject);
            powerForceGraph.transform.SetParent(graphRoot.transform, false);
            powerForceGraph.SetActive(true);

            trash.Add(powerForceGraph);


            powerForceGraph.transform.Find("MaxY").GetComponent<Text>().text = maxPowerForce.ToString("00.0");
            powerForceGraph.transform.Find("Name").GetComponent<Text>().text = "Power Forces of first Win";

            //Create per level for the reference
            for (int i = 1; i < 51; i++)
            {

                // One column per level 1 to 50, named by its level, whether or not the player has
                // results for it.
                GameObject winPowerForceMultiPoint = Instantiate<GameObject>(multiPointObject);
                winPowerForceMultiPoint.transform.SetParent(powerForceGraph.transform.Find("Graph"), false);
                winPowerForceMultiPoint.name = i.ToString();
                winPowerForceMultiPoint.SetActive(true);




                //Add Texts before graphs
                AnalyticsGraphicSuperPointValue pointValues = winPowerForceMultiPoint.GetComponent<AnalyticsGraphicSuperPointValue>();

                pointValues.AddTextValue("X", i.ToString(), Color.white);
                pointValues.AddTextValue("Reference PF", campaignPowerForces[i].ToString("00.0"), Color.blue);
                if (powerForces[i] != null)
                {

                    PowerForceObject powerForce = powerForces[i];

                    // A first-win value of 0 marks a level that was played but not won.
                    if (powerForce.values[0].Value > 0)
                    {
                        pointValues.AddTextValue("First win PF", powerForce.values[0].Value.ToString("00.0"), powerForce.values[0].Key);
                    }
                    else
                    {
                        pointValues.AddTextValue("First win PF", "not won yet", powerForce.values[0].Key);
                    }
                    if(powerForce.values.Count>1)
                        pointValues.AddTextValue("Max Lose PF before Win", powerForce.values[1].Value.ToString("00.0"), powerForce.values[1].Key);

                    //Create the graphics per points
                    var orderedGraphValues = powerForce.values.OrderByDescending(c => c.Value);

                    int decal = 0;
                    foreach (KeyValuePair<Color, float> value in orderedGraphValues)
                    {
                        GameObject winPowerForcePoint = Instantiate<GameObject>(multiPointObject.transform.GetChild(0).gameObject);
                        winPowerForcePoint.transform.SetParent(winPowerForceMultiPoint.transform, false);
                        winPowerForcePoint.SetActive(true);

                        AnalyticsJaugeColored jauge = winPowerForcePoint.GetComponent<AnalyticsJaugeColored>();
                        jauge.init();
                        jauge.colors[0] = value.Key;
                        jauge.setValue(value.Value / maxPowerForce);
                        jauge.GetComponent<RectTransform>().anchoredPosition = new Vector2(decal,0);
                        jauge.GetComponent<RectTransform>().sizeDelta = new Vector2(-decal*2, 240f);
                        decal += 2;

                    }

                    GameObject refPowerForcePoint = Instantiate<GameObject>(multiPointObject.transform.GetChild(0).gameObject);
                    refPowerForcePoint.transform.SetParent(winPowerForceMultiPoint.transform, false);
                    refPowerForcePoint.SetActive(true);

                    AnalyticsJaugeColored jauge2 = refPowerForcePoint.GetComponent<AnalyticsJaugeColored>();
                    jauge2.init();
                    jauge2.colors[0] = Color.blue;
                    jauge2.setValue(0.008333334f); // 8/960
                    // The thin blue bar acts as a marker: its child is raised to the reference
                    // value's height on the 240-unit scale, e.g. reference 30 with maximum 60
                    // gives y = 119.
                    jauge2.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0,(campaignPowerForces[i] / maxPowerForce * 240)-1);

                    // Moving the note to the last sibling draws it above the bars just added.
                    pointValues.note.transform.SetAsLastSibling();
                }
                else
                {
                    pointValues.AddTextValue("No Campain Result", string.Empty, Color.white);
                }

            }



        }

        yield return 0;
    }

    /// <summary>
    /// Clones resObj once per name in the given enum and shows the user's level for the research
    /// whose id equals that name; a user with no island entry gets no icons.
    /// </summary>
    public void setCategory(GameObject resObj, Type type, string userId)
    {
        string[] categoryNames = Enum.GetNames(type);

        UserIsland userIsland = AnalyticsEngine.instance.userIslands.FirstOrDefault(c => c.userId == userId);
        if(userIsland!=null)
        {
            List<Research> researches = userIsland.researches;

            for (int i = 0; i < categoryNames.Length; i++)
            {

                Research researchLvl = researches.Find(c => c.id == categoryNames[i]);
                GameObject resInst = Instantiate(resObj, resObj.transform.position, resObj.transform.rotation) as GameObject;
                resInst.transform.SetParent(resObj.transform.parent, false);
                resInst.transform.localScale = Vector3.one;
                resInst.name = i.ToString("00");
                // Building ids are lowercased to form the sprite name, research ids are used as
                // they are, both prefixed with "icon".
                resInst.transform.FindChild("icon").GetComponent<Image>().sprite = GUIContentManager.instance.getSprite("icon" + (type == typeof(AnalyticsEngine.buildingId) ? researchLvl.id.ToString().ToLower() : researchLvl.id.ToString()));
                // A level-0 research gets a 40% opaque icon and no level text; higher levels tint
                // the text from white towards green, fully green from level 10.
                if (researchLvl.researchLevel == 0)
                {

                    resInst.transform.FindChild("icon").GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.4f);
                }
                resInst.transform.FindChild("Level").GetComponent<Text>().text = researchLvl.researchLevel.ToString();
                resInst.transform.FindChild("Level").GetComponent<Text>().color = Color.Lerp(Color.white, Color.green, researchLvl.researchLevel / 10f);
                if (researchLvl.researchLevel == 0)
                    resInst.transform.FindChild("Level").gameObject.SetActive(false);

                trash.Add(resInst);

                resInst.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Keeps the text of the desc object named id up to its first colon and appends the new value
    /// in yellow, e.g. "PVP: old" becomes "PVP: " followed by a coloured "3 / 5".
    /// </summary>
    public void setDescText(string id, string text)
    {
        Text textHolder = Array.Find(desc, c => c.name == id).GetComponent<Text>();
        if (textHolder != null)
        {
            textHolder.text = textHolder.text.Split(':')[0] + ": <color=#ffee44ff>" + text + "</color>";

        }
    }

    /// <summary>
    /// Same formatting as setDescText, applied to the desc2 labels that show action counts.
    /// </summary>
    public void setDesc2Text(string id, string text)
    {

        Text textHolder = Array.Find(desc2, c => c.name == id).GetComponent<Text>();
        if (textHolder != null)
        {
            textHolder.text = textHolder.text.Split(':')[0] + ": <color=#ffee44ff>" + text + "</color>";

        }

    }

    /// <summary>
    /// Adds one to the counter for the session's action when initDico created that key; actions
    /// without a counter are ignored.
    /// </summary>
    public void addInActionDico(Dictionary<string, int> dic, ActionSession asess)
    {

        ActionSession.Actions act = asess.action;

        if (dic.ContainsKey(act.ToString()))
        {
            // ResearchFinished events whose first value is a ship type name are not counted, so
            // only non-ship research is tallied.
            if (act == ActionSession.Actions.ResearchFinished)
            {

                foreach (string shipname in Enum.GetNames(typeof(Ship.ShipType)))
                {

                    if (asess.actionValues[0] == shipname)
                    {
                        return;
                    }

                }
            }
            dic[act.ToString()]++;

        }
        else if (act == ActionSession.Actions.BoatRez)
        {
            // BoatRez has no plain key, only BoatRez0 to BoatRez3, so it is counted under the key
            // formed from its fourth value; events with fewer than four values are skipped.
            if (asess.actionValues.Count >= 4)
            {
                dic[act.ToString() + asess.actionValues[3]]++;
            }

        }

        return;

    }

    /// <summary>
    /// Creates the zero counters that addInActionDico increments; the dictionary must start empty,
    /// since Add throws on a duplicate key.
    /// </summary>
    public void initDico(Dictionary<string, int> dic)
    {

        dic.Add(ActionSession.Actions.AddFriend.ToString(), 0);
        dic.Add(ActionSession.Actions.BirdKill.ToString(), 0);
        dic.Add(ActionSession.Actions.BoatLost.ToString(), 0);
        dic.Add(ActionSession.Actions.BoatNameChanged.ToString(), 0);
        dic.Add(ActionSession.Actions.Duel.ToString(), 0);
        dic.Add(ActionSession.Actions.FishermanClicked.ToString(), 0);
        dic.Add(ActionSession.Actions.LifeguardBought.ToString(), 0);
        dic.Add(ActionSession.Actions.MedalsBought.ToString(), 0);
        dic.Add(ActionSession.Actions.missionFinished.ToString(), 0);

        dic.Add(ActionSession.Actions.ResearchFinished.ToString(), 0);
        dic.Add(ActionSession.Actions.ShieldBought.ToString(), 0);
        dic.Add(ActionSession.Actions.VisitFriend.ToString(), 0);
        dic.Add(ActionSession.Actions.VisitorBoatDestroyed.ToString(), 0);
        dic.Add(ActionSession.Actions.WorkerBought.ToString(), 0);
        dic.Add(ActionSession.Actions.BoatRez.ToString()+"0", 0);
        dic.Add(ActionSession.Actions.BoatRez.ToString() + "1", 0);
        dic.Add(ActionSession.Actions.BoatRez.ToString() + "2", 0);
        dic.Add(ActionSession.Actions.BoatRez.ToString() + "3", 0);

    }


    /// <summary>
    /// Dropdown callback: the option at index supplies the username before the player view is
    /// rebuilt.
    /// </summary>
    public void OnUserNameChange(int index)
    {
        username = userDropdown.options[index].text;
        StartCoroutine(reloadPlayerInfo());
    }

    /// <summary>
    /// Takes the name typed into the input field, so a name can be looked up without choosing it in
    /// the dropdown.
    /// </summary>
    public void OnSubmit()
    {
        username = input.text;
        StartCoroutine(reloadPlayerInfo());
    }

}
