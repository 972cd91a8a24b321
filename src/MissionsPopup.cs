/*
 * Builds the mission board and an advice feature for the player. Start subscribes to the
 * active-mission event and either shows cached missions or asks the server for them, and
 * onMissionReceived renders them when they arrive. displayMissions creates or reuses one
 * MissionLine per mission, hides missions whose prerequisite is unrewarded, and then replaceGrid
 * reorders the children of rootMission under category headers. showAdvice fades the board out and
 * runs adviceRoutine, which checks a fixed priority list of situations, shows one NPC dialog,
 * opens the matching building or fight screen and hides this popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class ConditionalMission
{
    /// <summary>
    /// Matched against mission ids with the "city_" and "combat_" prefixes removed, so one entry
    /// covers both kinds of mission.
    /// </summary>
    public string idMission;
    public string idPreviousMission;
}

public class MissionsPopup : MonoBehaviour
{
    public GameObject missionLine;
    public GameObject categoryLine;
    public GameObject missionEndedLine;
    public GameObject viewEndedMissionsButton;
    public GameObject adviceButton;
    public Transform rootMission;
    public JiggleScrollBar jiggle;
    public GameObject loadingObject;
    public List<ConditionalMission> conditionalMissions;
    public GameObject notifAdvice;

    /// <summary>
    /// Holds every line created so far, visible or hidden; a line is only removed by
    /// changeMissionPrefab, so repeated displayMissions calls reuse lines instead of duplicating
    /// them.
    /// </summary>
    private List<MissionLine> allMissions = new List<MissionLine>();
    //Categories
    private List<MissionLine> rewardedMissions = new List<MissionLine>();
    private List<MissionLine> highlightedMissions = new List<MissionLine>();
    private List<MissionLine> otherMissions = new List<MissionLine>();
    private List<MissionLine> endedMissions = new List<MissionLine>();
    //Categories
    private GameObject[] categories = new GameObject[4];


    void Start()
    {
        Events.instance.ActiveMissionReceivedEvent += new Events.ActiveMissionReceivedHandler(this.onMissionReceived);
        this.tabMissions();

        if (TutorialManager.instance.notificationMission)
        {
            // The advice notification appears only when no mission is waiting for its reward,
            // meaning a finished, unclaimed mission takes precedence over advice.
            if (Player.instance.activeMission == null || Player.instance.activeMission.Count <= 0 || (Player.instance.activeMission != null && Player.instance.activeMission.Find(c => c.isDone && !c.isRewarded) == null))
            {
                notifAdvice.SetActive(true);
            }
        }
        GameBottomUI.instance.checkNotificationMission(false);

        if (TutorialManager.instance.missionFingerActivated)
        {
            TutorialManager.instance.closeArrowTuto();
            TutorialManager.instance.missionFingerActivated = false;
        }
    }

    void OnDestroy()
    {
        // Removing a freshly built delegate works because delegates compare equal when they share
        // the same target and method.
        Events.instance.ActiveMissionReceivedEvent -= new Events.ActiveMissionReceivedHandler(this.onMissionReceived);
    }

    public void onMissionReceived()
    {
        this.setLoadingObject(false);
        this.viewEndedMissionsButton.SetActive(true);
        this.adviceButton.SetActive(true);
        this.displayMissions(false);
        
        // Missions may arrive after Start, so the advice notification is hidden again here once a
        // finished, unrewarded mission exists.
        if (notifAdvice.gameObject.activeInHierarchy && Player.instance.activeMission != null)
        {
            if(Player.instance.activeMission.Find(c => c.isDone && !c.isRewarded) != null)
            {
                notifAdvice.SetActive(false);
            }
        }
    }

    public void tabMissions()
    {
        this.viewEndedMissionsButton.SetActive(false);
        this.adviceButton.SetActive(false);

        // An empty or null list triggers a server load; the display then happens in
        // onMissionReceived when the event fires.
        if (Player.instance.activeMission == null || Player.instance.activeMission.Count <= 0)
        {
            this.setLoadingObject(true);
            ServerManager.instance.loadActiveMission(Player.instance.userData.userId);
        }
        else
        {
            this.setLoadingObject(false);
            this.viewEndedMissionsButton.SetActive(true);
            this.adviceButton.SetActive(true);
            this.displayMissions(false);
        }
    }

    public void displayMissions(bool rewardedIncluded=false)
    {
        List<string> currentList = new List<string>();
        foreach (Mission mission in Player.instance.activeMission)
        {
            // Lines are keyed by mission id, so a mission already on screen keeps its existing
            // line and only its visibility is updated.
            var line = this.allMissions.Find(c => c.mission.id == mission.id);

            if (line == null)
            {
                if (mission.isRewarded)
                {
                    // Rewarded missions get an ended-style line only when ended missions were
                    // requested or the view-ended button is hidden; with the button shown they are
                    // skipped and stay off the board.
                    if (rewardedIncluded || !this.viewEndedMissionsButton.activeInHierarchy)
                        line = this.instanciateNewLine(this.missionEndedLine, mission);
                }
                else
                {
                    line = this.instanciateNewLine(this.missionLine, mission);
                }
                
                if (line != null)
                    this.allMissions.Add(line);
            }

            if (line != null)
            {
                // Example: mission "combat_kill2" is stripped to "kill2"; if an entry has
                // idMission "kill2" and idPreviousMission "kill1", the line is hidden while
                // "city_kill1" or "combat_kill1" exists and is unrewarded. Missions that are done
                // or rewarded are never hidden this way.
                ConditionalMission cm = this.conditionalMissions.Find(c => c.idMission.Equals(mission.id.Replace("city_", string.Empty).Replace("combat_", string.Empty)));
                bool show = true;
                if (cm != null && !mission.isDone && !mission.isRewarded)
                {
                    Mission cmMission = Player.instance.activeMission.Find(c => c.id.Replace("city_", string.Empty).Replace("combat_", string.Empty).Equals(cm.idPreviousMission));
                    if (cmMission != null && !cmMission.isRewarded)
                    {
                        show = false;
                    }
                }
                if (line.gameObject.activeInHierarchy != show)
                    line.gameObject.SetActive(show);
            }
        }

        // Showing the ended missions hides the button, and any normal refresh brings it back.
        this.viewEndedMissionsButton.SetActive(!rewardedIncluded);
        // Runs after every visibility change because replaceGrid sorts only lines that are active
        // in the hierarchy.
        this.replaceGrid();
    }

    public void changeMissionPrefab(MissionLine missionLine)
    {
        // The line is destroyed rather than updated, so the following displayMissions builds a new
        // one with the prefab that matches the mission's current state; a rewarded mission is only
        // rebuilt if the view-ended button is hidden at that moment.
        this.allMissions.Remove(missionLine);
        Destroy(missionLine.gameObject);
        this.jiggle.jiggle(true);
        this.displayMissions(false);
    }

    public void showEndedMission()
    {
        this.displayMissions(true);
    }

    public MissionLine instanciateNewLine(GameObject inst, Mission mission)
    {
        // Resets scale and position after parenting so the layout under rootMission, not the
        // prefab, places the line; master is set before init so the line can call back into this
        // popup.
        GameObject line = Instantiate(inst) as GameObject;
        line.transform.SetParent(this.rootMission);
        line.transform.localScale = Vector3.one;
        line.transform.localPosition = Vector3.zero;
        MissionLine missionLine = line.GetComponent<MissionLine>();
        missionLine.master = this;
        missionLine.mission = mission;
        missionLine.init();
        return missionLine;
    }

    public void setLoadingObject(bool onOff)
    {
        this.loadingObject.SetActive(onOff);
    }
    #region Grid management

    /// <summary>
    /// Resulting child order of rootMission: the advice button, then for each non-empty category
    /// its header followed by its lines, with the view-ended button last.
    /// </summary>
    public void replaceGrid()
    {
        //Clear categories
        rewardedMissions.Clear();
        highlightedMissions.Clear();
        otherMissions.Clear();
        endedMissions.Clear();

        //Sort by position
        this.allMissions.Sort(
            delegate(MissionLine m1, MissionLine m2)
            {
                return m1.mission.position.CompareTo(m2.mission.position);
            }
        );

        bool combatFound = false;
        bool cityFound = false;

        //For each mission -> enter it in the good list
        for (int i = 0; i < this.allMissions.Count; i++)
        {
            MissionLine missionLine = this.allMissions[i];
            if (missionLine.gameObject.activeInHierarchy)
            {
                if (missionLine.mission.isDone && !missionLine.mission.isRewarded)
                {
                    rewardedMissions.Add(missionLine);
                }
                else if (missionLine.mission.isRewarded)
                {
                    endedMissions.Add(missionLine);
                }
                else if ((missionLine.mission.id.Contains("combat_") && !combatFound) || (missionLine.mission.id.Contains("city_") && !cityFound))
                {
                    if (missionLine.mission.id.Contains("combat_"))
                        combatFound = true;
                    else
                        cityFound = true;
                    highlightedMissions.Add(missionLine);
                }
                else
                {
                    otherMissions.Add(missionLine);
                }
            }
        }
        
        //Sort ended by opposite position
        endedMissions.Sort(
            delegate(MissionLine m1, MissionLine m2)
            {
                // Negating the comparison lists ended missions with the highest position first.
                return (-1 * m1.mission.position.CompareTo(m2.mission.position));
            }
        );

        // Running counter of sibling indexes, passed by ref so each category continues right after
        // the previous one.
        int startMiddle = 0;
        this.adviceButton.transform.SetSiblingIndex(startMiddle);
        startMiddle++;

        //Sort Categories
        this.sortACategory(0, rewardedMissions, "Reward", ref startMiddle);
        this.sortACategory(1, highlightedMissions, "HL", ref startMiddle);
        this.sortACategory(2, otherMissions, "Other", ref startMiddle);
        this.sortACategory(3, endedMissions, "Ended", ref startMiddle);


        // The Other header is deactivated after sorting, so its lines follow the HL lines without
        // a visible header even when the category is not empty.
        if (this.categories[2] != null)
        {
            this.categories[2].SetActive(false);
        }

        viewEndedMissionsButton.transform.SetAsLastSibling();
    }

    public void sortACategory(int categoryIndex, List<MissionLine> missionLineList, string categoryText, ref int siblingIndex)
    {
        if (this.categories[categoryIndex] == null)
        {
            // Created even when the list is empty, so the header exists to be deactivated below.
            this.instanciateNewCategory(categoryIndex, categoryText);
        }

        if (missionLineList.Count > 0)
        {
            this.categories[categoryIndex].SetActive(true);
            this.categories[categoryIndex].transform.SetSiblingIndex(siblingIndex);
            siblingIndex++;

            for (int i = 0; i < missionLineList.Count; i++)
            {
                missionLineList[i].transform.SetSiblingIndex(siblingIndex);
                siblingIndex++;
            }
        }
        else
        {
            this.categories[categoryIndex].SetActive(false);
        }
    }

    public void instanciateNewCategory(int index, string textKey)
    {
        GameObject category = Instantiate(this.categoryLine) as GameObject;
        category.transform.SetParent(this.rootMission);
        category.transform.localPosition = Vector3.zero;
        category.transform.localScale = Vector3.one;
        // The header label comes from the first child's Text, with a localization key built from
        // the category name, such as Popup_MissionBoard_Category_Reward.
        category.transform.GetChild(0).GetComponent<Text>().text = GameLocalization.instance.Get("Popup_MissionBoard_Category_" + textKey);
        this.categories[index] = category;
    }

    #endregion

    #region Advice
    public void showAdvice()
    {
        notifAdvice.SetActive(false);


        // The fade and the advice run in parallel; the advice does not wait for the board to
        // become transparent.
        StartCoroutine(this.hidePopup());
        StartCoroutine(this.adviceRoutine());
    }

    private IEnumerator hidePopup()
    {
        float timeSpent = 0f;
        while (timeSpent < 0.33f)
        {
            // Alpha goes linearly from 1 to 0 over 0.33 seconds, for example about 0.5 after 0.165
            // seconds; it is forced to 0 afterwards because the last frame can stop short of it.
            this.GetComponent<CanvasGroup>().alpha = Mathf.Lerp(1f, 0f, (timeSpent / 0.33f));
            timeSpent += Time.deltaTime;
            yield return 0;
        }
        this.GetComponent<CanvasGroup>().alpha = 0f;
    }

    /// <summary>
    /// Checks run in a fixed priority order and the first match shows its dialog, opens its screen
    /// and closes this popup; the default dialog with the fight popup is reached only when no other
    /// check applies.
    /// </summary>
    private IEnumerator adviceRoutine()
    {
        GlobalHUDManager.instance.optimise(false);

        //First check if there is some dead ship that can respawn for free
        List<Ship> allDeadBoats = Player.instance.ships.FindAll(ship => !ship.alive && System.DateTime.Compare(ship.lastFight.AddSeconds(Player.instance.secondsToRepairBoat), Player.instance.getServerTime()) > 0 && ship.type != Ship.ShipType.hero);
        if (allDeadBoats.Count > 0)
        {
            TutorialManager.instance.setFocus("harbour");
            yield return StartCoroutine(TutorialManager.instance.showIntroDialog(TutorialManager.NPCDisplay.OLD_ANGRY, "Popup_MissionBoard_AdviceGrave", true));
            this.close();
            yield break;
        }

        //Split the researches
        List<Research> buildingResearch = new List<Research>();
        List<Research> realResearch = new List<Research>();
        // Fallback used when the player's research list has no townHall entry, so the level checks
        // below still have an object to read.
        Research townHall = new Research("townHall", 0, "buildingLevel", 0);
        foreach (Research r in Player.instance.researches)
        {
            // Building levels are Research entries of type buildingLevel; entries with id "temp"
            // or "none" are left out of both lists.
            if (r.type == Research.researchType.buildingLevel.ToString() && r.id != "temp" && r.id != "none")
            {
                buildingResearch.Add(r);
                if (r.id == "townHall")
                {
                    townHall = r;
                }
            }
            else if (r.type == Research.researchType.research.ToString())
            {
                realResearch.Add(r);
            }
        }

        //Check if warehouse level=0 (never started)
        if (townHall.researchLevel == 1 && this.isLevelAndStarted(buildingResearch, "warehouse", 0, false))
        {
            TutorialManager.instance.setFocus("warehouse");
            yield return StartCoroutine(TutorialManager.instance.showIntroDialog(TutorialManager.NPCDisplay.OLD_NORMAL, "Popup_MissionBoard_AdviceUpgrade", true));
            this.displayUpgrade("warehouse");
            this.close();
            yield break;
        }

        //Check if there is free space on the keel
        if (!Player.instance.isBattleFleetFull())
        {
            TutorialManager.instance.setFocus("harbour");
            yield return StartCoroutine(TutorialManager.instance.showIntroDialog(TutorialManager.NPCDisplay.OLD_DOIGT, "Popup_MissionBoard_AdviceArmy", true));
            this.displayResearch("harbour", string.Empty);
            this.close();
            yield break;
        }

        if (townHall.researchLevel == 1 && this.isLevelAndStarted(realResearch, "backpack", 0, false))
        {
            TutorialManager.instance.setFocus("townHall");
            yield return StartCoroutine(TutorialManager.instance.showIntroDialog(TutorialManager.NPCDisplay.OLD_MESSAGEDOIGT, "Popup_MissionBoard_AdviceResearch", true));
            this.displayResearch("townHall", string.Empty);
            this.close();
            yield break;
        }

        //Check if townHall lvl 1 && no researches AND enough ressources
        if (townHall.researchLevel == 1 && this.hasTheRessources(townHall) && noResearchStarted(realResearch, buildingResearch, "townHall"))
        {
            TutorialManager.instance.setFocus("townHall");
            yield return StartCoroutine(TutorialManager.instance.showIntroDialog(TutorialManager.NPCDisplay.OLD_NORMAL, "Popup_MissionBoard_AdviceUpgrade", true));
            this.displayResearch("townHall", string.Empty);
            this.close();
            yield break;
        }

        #region Market&Laboratory
        //If townHall >= 2 ; (or is upgrading) search for every possible research AND upgrades (start with market laboratory research)
        if (townHall.researchLevel >= 2 || (townHall.researchLevel == 1 && townHall.started == 1))
        {
            if (townHall.researchLevel == 2)
            {
                // At town hall level 2, market and laboratory are removed from suggestions, both
                // as buildings to upgrade and as hosts of researches.
                buildingResearch.RemoveAll(c => c.id == "market" || c.id == "laboratory");
                realResearch.RemoveAll(c => c.building == "market" || c.building == "laboratory");
            }

            List<Research> randomBuildingResearch = new List<Research>();

            if (townHall.researchLevel >= 3)
            {
                // From level 3, a market still at level 0 is suggested before anything else in
                // this block.
                if (buildingResearch.Find(c => c.id == "market").researchLevel == 0)
                {
                    TutorialManager.instance.setFocus("market");
                    yield return StartCoroutine(TutorialManager.instance.showIntroDialog(TutorialManager.NPCDisplay.OLD_NORMAL, "Popup_MissionBoard_AdviceUpgrade", true));
                    this.displayUpgrade("market");
                    this.close();
                    yield break;
                }
            }

            float chance = UnityEngine.Random.Range(0f, 100f);
            // The building-upgrade branch is forced when any building is at level 0 and otherwise
            // taken with 50% chance; if it finds no candidate, the research search below still
            // runs.
            if (buildingResearch.Exists(c => c.researchLevel == 0) || chance < 50f)
            {
                //If there is some buildings to upgrade, choose one racoon
                List<Research> upgradeResearch = new List<Research>(buildingResearch);
                upgradeResearch.RemoveAll(c => c.id == "market");
                // Keeps the affordable, unstarted buildings with the lowest level, starting from a
                // cap of 10. Example: levels 3, 2, 2 give the two level-2 buildings and one is
                // picked at random; buildings above level 10 are never chosen.
                int minimalLevel = 10;
                foreach (Research r in upgradeResearch)
                {
                    if (r.researchLevel <= minimalLevel && r.started == 0 && this.hasTheRessources(r))
                    {
                        if (r.researchLevel < minimalLevel)
                        {
                            randomBuildingResearch.Clear();
                            minimalLevel = r.researchLevel;
                        }
                        randomBuildingResearch.Add(r);
                    }
                }

                if (randomBuildingResearch.Count > 0)
                {
                    //Show the panel
                    Research up = randomBuildingResearch[UnityEngine.Random.Range(0, randomBuildingResearch.Count)];
                    TutorialManager.instance.setFocus(up.building);
                    yield return StartCoroutine(TutorialManager.instance.showIntroDialog(TutorialManager.NPCDisplay.OLD_NORMAL, "Popup_MissionBoard_AdviceUpgrade", true));
                    this.displayUpgrade(up.building);
                    this.close();
                    yield break;
                }
            }

            //If reach that point -> search for the fastest research
            List<Research> availableResearch = new List<Research>();
            List<Research> randomRealResearch = new List<Research>();
            // A research qualifies below level 10 when its host building's level is at least the
            // research's buildingLevel and its price is affordable.
            availableResearch.AddRange((realResearch.FindAll(c => c.researchLevel < 10 && c.buildingLevel <= buildingResearch.Find(d => d.id == c.building).researchLevel && this.hasTheRessources(c))));
           
            availableResearch.Sort(
                 delegate(Research x, Research y)
                 {
                     // Ascending energy price puts the quickest researches first.
                     return x.price.getEnergyPrice(x).CompareTo(y.price.getEnergyPrice(y));
                 }
            );
            int count = 0;
            foreach (Research ar in availableResearch)
            {
                // Only the first ten cheapest researches whose building has nothing started go
                // into the random pick; the loop keeps running but adds nothing after ten.
                if(count < 10 && noResearchStarted(realResearch, buildingResearch, ar.building))
                {
                    randomRealResearch.Add(ar);
                    count++;
                }
            }

            if (randomRealResearch.Count > 0)
            {
                //Show the panel
                Research res = randomRealResearch[UnityEngine.Random.Range(0, randomRealResearch.Count)];
                TutorialManager.instance.setFocus(res.building);
                yield return StartCoroutine(TutorialManager.instance.showIntroDialog(TutorialManager.NPCDisplay.OLD_MESSAGEDOIGT, "Popup_MissionBoard_AdviceResearch", true));
                this.displayResearch(res.building, res.id);
                this.close();
                yield break;
            }
        }
        #endregion

        //Search for a campaign level to fight
        if (Player.instance.userData.maxCampainLevel < 50)
        {
            float playerPowerForce = Player.instance.powerForces.calcPowerForce(Player.instance.researches, Player.instance.ships, false);
            foreach (CampainLevel cl in CombatCreatorManager.instance.campainLevels)
            {
                // The first campaign level above the player's best with a required power no higher
                // than the player's power triggers the suggestion.
                if ( cl.levelNum > Player.instance.userData.maxCampainLevel && cl.powerForce <= playerPowerForce )
                {
                    // si la prochaine campagne est negociable on ne montre pas
                    if(!CombatCreatorManager.instance.campainDoors.Exists( c => c.level == Player.instance.userData.maxCampainLevel + 1 && c.levelIslandRequired > Player.instance.userData.playerLevel))
                    {
                        yield return StartCoroutine(TutorialManager.instance.showIntroDialog(TutorialManager.NPCDisplay.OLD_NORMAL, "Popup_MissionBoard_AdviceCampaign", true));
                        GUIManager.instance.displayUIElement("FightPopup", false, true);
                        this.close();
                        yield break;
                    }
                }
            }
        }

        yield return StartCoroutine(TutorialManager.instance.showIntroDialog(TutorialManager.NPCDisplay.OLD_LOOK, "Popup_MissionBoard_AdviceDefault", true));
        GUIManager.instance.displayUIElement("FightPopup", false, true);
        this.close();
        yield break;
    }

    public void displayUpgrade(string building)
    {
        Affectable a = BuildingsManager.instance.affectables.Find(c => c.buildingId == building);
        // Passing true opens the building menu for an upgrade, while displayResearch calls it
        // without the argument.
        a.displayBuildingMenu(true);
    }

    public void displayResearch(string building, string research)
    {
        Affectable a = BuildingsManager.instance.affectables.Find(c => c.buildingId == building);
        a.displayBuildingMenu();
        // The building menu is expected to have added an element named BuildingInfosPopup; the
        // research is only pre-selected when that element is found and an id was given.
        GameObject go = GUIManager.instance.currentElements.Find(c => c.gameObject.name == "BuildingInfosPopup");
        if (go != null && !string.IsNullOrEmpty(research))
        {
            go.GetComponent<BuildingInfosPopup>().showResearchOnStartup(research);
        }
    }

    public bool hasTheRessources(List<Research> researchList, string res)
    {
        Research r = researchList.Find(c => c.id == res);
        if (r != null)
        {
            // Returns false when no research with that id is in the list; otherwise gold and mana
            // prices are cast to int before the check.
            return TipPopupReceiver.instance.isEnoughResources((int)r.price.getGoldPrice(r), (int)r.price.getManaPrice(r));
        }

        return false;
    }

    public bool hasTheRessources(Research r)
    {
        return TipPopupReceiver.instance.isEnoughResources((int)r.price.getGoldPrice(r), (int)r.price.getManaPrice(r));
    }

    public bool noResearchStarted(List<Research> listResearch, List<Research> listBuildingResearch, string buildingId)
    {
        // A building that is itself being upgraded counts as busy, as does any research hosted in
        // it with started set to 1.
        if (listBuildingResearch.Find(c => c.id == buildingId).started == 1)
            return false;

        return !listResearch.Exists(c => c.building == buildingId && c.started == 1);
    }

    public bool isLevelAndStarted(List<Research> listResearch, string id, int level, bool started)
    {
        Research r = listResearch.Find(c => c.id == id);
        if (r != null && r.researchLevel == level)
        {
            // started is stored as an int, so the bool is mapped to 1 or 0 before comparing.
            if (r.started == (started ? 1 : 0))
                return true;
        }
        return false;
    }

    public void close()
    {
        // Hides by this object's name, so that name must match the one GUIManager registered the
        // popup under.
        GUIManager.instance.hideUIElement(this.gameObject.name);
    }
    #endregion
}
