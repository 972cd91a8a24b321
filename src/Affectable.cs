/*
 * Tracks a building's assigned units (KoaluUnit) and turns their summed work into either research
 * progress or gold and mana awaiting collection, and opens the building's popups. Once the island
 * is ready, init collects the entry points, subscribes to the server-granted events on
 * Events.instance and restores any started research from Player.instance. On each energy tick,
 * onPlayEnergyRoutine sums getWork over the affected units. A Research task moves currentProgress
 * toward maxProgress, and a gather task adds to the player's awaiting gold or mana. Granted
 * launch, complete, cancel and boost events switch the task through changeCurrentTask, which
 * rebuilds the visual feedback and fires UI refresh events.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class Affectable : MonoBehaviour {
   /// <summary>
   /// idleTask is the fallback for a built building with no running research. None is used for
   /// unbuilt buildings and right after a research completes.
   /// </summary>
   public enum taskType {
        None,
        GatherGold,
        GatherMana,
        Repair,
        Research
    }

    //task when idle
    public taskType idleTask;
    /// <summary>
    /// Within this class it is set only by changeCurrentTask, which also rebuilds the feedback and
    /// fires the UI events. Assigning it directly skips both.
    /// </summary>
    public taskType currentTask;
    /// <summary>
    /// Holds the player's researches whose building equals buildingId. It is reloaded in init and
    /// updateBuilding, and currentResearch is the first of them with started != 0.
    /// </summary>
    public List<Research> buildingResearches = new List<Research>();

    public string buildingId;
    public Building buildingInfos;
    public int requiredTownhallLevel;

    /// <summary>
    /// Holds the units assigned here. Their summed getWork drives every progress and gathering
    /// calculation.
    /// </summary>
    public List<KoaluUnit> affected;

    public List<Entry> entries;

    public Transform rootFeedback;
    public Transform workLookDirection;
    public Research currentResearch;
    /// <summary>
    /// Progress is measured in energy units. initResearchDisplay sets maxProgress to the research's
    /// energy price and currentProgress to progression times that price.
    /// </summary>
    public float currentProgress;
    public float maxProgress;

    /// <summary>
    /// Holds the instantiated feedback prefab owned by this object. attachFeedback destroys it
    /// before creating the next one.
    /// </summary>
    private GameObject currentFeedback;

    /// <summary>
    /// affect sets this to true. onUnaffectationGranted sets it to false without looking at which
    /// unit was released.
    /// </summary>
    public bool isOccupied = false;

    /// <summary>
    /// Both buttons are fetched from BuildingsManager on the first gather tick that needs them and
    /// are then reused.
    /// </summary>
    private ValidResearchButton goldButton;
    private ValidResearchButton manaButton;
    /// <summary>
    /// This is a one-shot catch-up amount computed by onEnergieDuringPause. The next
    /// onPlayEnergyRoutine adds it once and then clears the flag.
    /// </summary>
    private bool workOnPauseAvailable;
    private float workOnPauseAmount;
    private float boostValue = 100f;
    /// <summary>
    /// Each flag is true when stored plus awaiting has reached the cap. Both feed the
    /// collect-notification condition.
    /// </summary>
    private bool isFullGold;
    private bool isFullMana;

    /// <summary>
    /// affected is allocated here so that affect, getTotalWork and the counters work even before
    /// init runs.
    /// </summary>
    private void Awake() {
        affected = new List<KoaluUnit>();
    }

    private void Start() {
        // If the island is not ready yet, init is deferred to IslandReadyEvent. init then removes
        // itself from that event, so it runs once.
        if (ServerManager.instance.islandReady) {
            init();
        } else {
            Events.instance.IslandReadyEvent += init;
        }
    }

    public void init() {
        // Entries are auto-filled only when none were set. Each child of "Entries" gets a
        // back-reference to this building.
        if (entries == null || entries.Count == 0) {
            Transform entriesRoot = transform.Find("Entries");
            if (entriesRoot != null) {
                for (int i = 0; i < entriesRoot.childCount; i++) {
                    Entry entry = entriesRoot.GetChild(i).GetComponent<Entry>();
                    entry.affectable = this;
                    entries.Add(entry);
                }
            }
        }

        if (rootFeedback == null) {
            rootFeedback = transform.Find("RootFeedback");
        }

        if (workLookDirection == null) {
            EntryLook eL = GetComponentInChildren<EntryLook>();
            if (eL != null) {
                workLookDirection = eL.transform;
            }
        }

        // canAffectAnother reads maxAffectablePeasants from this data, so the lookup must happen
        // before any capacity checks.
        buildingInfos = Player.instance.getBuilding(buildingId);

        // Each subscription here is mirrored by an unsubscription in OnDestroy.
        Events.instance.PlayEnergyRoutineEvent += onPlayEnergyRoutine;
        Events.instance.PlayEnergyOnPauseEvent += onEnergieDuringPause;
        Events.instance.BoostProdGrantedEvent += onBoostProdGranted;
        Events.instance.LaunchResearchGrantedEvent += onLaunchResearchGranted;
        Events.instance.CompleteResearchGrantedEvent += onCompleteResearchGranted;
        Events.instance.UnaffectationGrantedEvent += onUnaffectationGranted;
        Events.instance.CancelResearchGrantedEvent += onCancelResearchGranted;
        Events.instance.RefreshBuildingUIEvent += onRefreshBuildingUI;
        Events.instance.IslandReadyEvent -= init;

        // A research with started != 0 is resumed as the Research task with its saved progress.
        // Otherwise the building falls back to its idle task, or None when it is unbuilt.
        buildingResearches = Player.instance.researches.FindAll(r => r.building == buildingId);
        currentResearch = buildingResearches.Find(r => r.started != 0);

        if (!isCurrentResearchEmpty()) {
            initResearchDisplay();
        } else {
            setIdleTaskOrNone();
        }
    }

    private void Update() {
    }

    private void OnDestroy() {
        // This also drops init from IslandReadyEvent, in case the island never became ready, so
        // the event source stops calling a destroyed object.
        Events.instance.PlayEnergyRoutineEvent -= onPlayEnergyRoutine;
        Events.instance.PlayEnergyOnPauseEvent -= onEnergieDuringPause;
        Events.instance.BoostProdGrantedEvent -= onBoostProdGranted;
        Events.instance.LaunchResearchGrantedEvent -= onLaunchResearchGranted;
        Events.instance.CompleteResearchGrantedEvent -= onCompleteResearchGranted;
        Events.instance.UnaffectationGrantedEvent -= onUnaffectationGranted;
        Events.instance.CancelResearchGrantedEvent -= onCancelResearchGranted;
        Events.instance.RefreshBuildingUIEvent -= onRefreshBuildingUI;
        Events.instance.IslandReadyEvent -= init;
    }

    public void updateBuilding() {
        // This repeats init's reload without subscribing again, so server-updated levels and
        // started flags are picked up.
        buildingInfos = Player.instance.getBuilding(buildingId);

        buildingResearches = Player.instance.researches.FindAll(r => r.building == buildingId);
        currentResearch = buildingResearches.Find(r => r.started != 0);

        if (!isCurrentResearchEmpty()) {
            Debug.Log("actual current research : " + currentResearch.id + " , " + currentResearch.researchLevel);
            initResearchDisplay();
        } else {
            setIdleTaskOrNone();
        }
    }

    public void affect(KoaluUnit koalu) {
        // No duplicate or capacity check happens here. canAffectAnother is a separate query.
        affected.Add(koalu);
        isOccupied = true;
    }

    public void unaffect(KoaluUnit koalu) {
        // isOccupied is left unchanged here. Only onUnaffectationGranted clears it.
        affected.Remove(koalu);
    }

    public bool canAffectAnother() {
        // For example, with maxAffectablePeasants 3, two affected units give true and three give
        // false.
        return affected.Count < buildingInfos.maxAffectablePeasants;
    }

    public void onUnaffectationGranted(KoaluUnit koalu) {
        isOccupied = false;
    }

    public int getAsleepKoalusCount() {
        int res = 0;

        if (affected != null) {
            // A unit counts as asleep when its current energy is zero or below. The result is 0
            // when affected is null.
            res = affected.FindAll(k => k.getCurrentEnergy() <= 0).Count;
        }

        return res;
    }

    public void onPlayEnergyRoutine() {
        // totalWork is one tick's worth of work summed over all units. A pending pause amount is
        // added once and then consumed.
        float totalWork = getTotalWork();
        if (workOnPauseAvailable) {
            workOnPauseAvailable = false;
            totalWork += workOnPauseAmount;
        }

        //handle current task
        if (currentTask == taskType.Research && !isCurrentResearchEmpty()) {
            // The clamp keeps progress at or below the maximum. For example, 390 + 25 with
            // maxProgress 400 gives 400, which triggers completion.
            currentProgress = Mathf.Min(maxProgress, currentProgress + totalWork);

            if (currentProgress >= maxProgress) {
                // This only sends a request. The task drops to None at once, so later ticks stop
                // adding progress while the server answers.
                completeResearch();
            }
        } else if (currentTask == taskType.GatherGold && Player.instance != null) {
            // Gold accrues only while stored plus awaiting is below the cap, and the check runs
            // before adding. For example, with a cap of 1000, 990 stored, work 5 and
            // goldTransformation 4, awaiting becomes 20 and the next tick marks the building full.
            if (Player.instance.getResourceQuantity("gold") + Player.instance.goldGatheredAwaiting < Player.instance.getCurrentMaxGold()) {
                Player.instance.goldGatheredAwaiting += totalWork * KoaluManager.instance.goldTransformation;
                isFullGold = false;
            } else {
                isFullGold = true;
            }

            // The notification below shows in two cases. The first is when the button is not
            // active, the building is not full, nothing silent is pending and awaiting exceeds 30
            // times goldTransformation (60 for a transformation of 2). The second is when the
            // building is full and anything is awaiting.
            if (goldButton == null && BuildingsManager.instance != null) {
                goldButton = BuildingsManager.instance.getValidButton(this);
            }
            //Show Notification "Receieve gold" if amount in the mine >= 30sec.
            if (!goldButton.setActivation && !isFullGold && Player.instance.goldGatheredAwaitingSilent <= 0 && Player.instance.goldGatheredAwaiting > KoaluManager.instance.goldTransformation * 30 ||
                isFullGold && (Player.instance.goldGatheredAwaitingSilent > 0 || Player.instance.goldGatheredAwaiting > 0)) {
                // The button is reconfigured only when it does not already carry the GOLDReceived
                // notification, so repeated ticks just enable it again.
                if (goldButton.notif == null || string.IsNullOrEmpty(goldButton.notif.typeId) || goldButton.notif.typeId != "GOLDReceived") {
                    goldButton.res = Player.instance.researches.Find(c => c.id == "goldMine");
                    goldButton.buildingId = "goldMine";
                    goldButton.setIcon("icongold", true);
                    goldButton.notif = new Notification("GOLDReceived", string.Empty);
                }
                goldButton.enable();
            }
        } else if (currentTask == taskType.GatherMana && ResourcesGUI.instance != null) {
            // This mirrors the gold branch with the mana cap and manaTransformation. It is entered
            // only when ResourcesGUI.instance exists.
            if (Player.instance.getResourceQuantity("mana") + Player.instance.manaGatheredAwaiting < Player.instance.getCurrentMaxMana()) {
                Player.instance.manaGatheredAwaiting += totalWork * KoaluManager.instance.manaTransformation;
                isFullMana = false;
            } else {
                isFullMana = true;
            }

            // The mana notification follows the same two cases as gold, using the mana amounts and
            // a threshold of 30 times manaTransformation.
            if (manaButton == null && BuildingsManager.instance != null) {
                manaButton = BuildingsManager.instance.getValidButton(this);
            }
            //Show Notification "Receieve Mana" if amount in the mine >= 30sec.
            if (!manaButton.setActivation && !isFullMana && Player.instance.manaGatheredAwaitingSilent <= 0 && Player.instance.manaGatheredAwaiting > KoaluManager.instance.manaTransformation * 30 ||
                isFullMana && (Player.instance.manaGatheredAwaitingSilent > 0 || Player.instance.manaGatheredAwaiting > 0)) {
                // The button is reconfigured only when it does not already carry the MANAReceived
                // notification.
                if (manaButton.notif == null || string.IsNullOrEmpty(manaButton.notif.typeId) || manaButton.notif.typeId != "MANAReceived") {
                    manaButton.res = Player.instance.researches.Find(c => c.id == "manaMine");
                    manaButton.buildingId = "manaMine";
                    manaButton.setIcon("iconmana", true);
                    manaButton.notif = new Notification("MANAReceived", string.Empty);
                }
                manaButton.enable();
            }
        }
    }

    public void onEnergieDuringPause() {
        // Pauses below 1 are ignored. For example, with work 5 and lastPause 120, the pause amount
        // is 600, and the immediate tick adds its own 5 for 605 in total.
        if (GameManager.instance.lastPause >= 1) {
            workOnPauseAmount = getTotalWork() * GameManager.instance.lastPause;
            workOnPauseAvailable = true;
            onPlayEnergyRoutine();
        }
    }

    public void completeResearch() {
        Events.instance.FireCompleteResearchRequestEvent(currentResearch);
        changeCurrentTask(taskType.None);
    }

    public void resetCurrentResearch() {
        // maxProgress is reset to 1, not 0.
        currentResearch = null;
        currentProgress = 0;
        maxProgress = 1;
    }

    public float getTotalWork() {
        // The sum is 0 when no units are affected.
        float res = 0.0f;
        foreach (KoaluUnit koalu in affected) {
            res += koalu.getWork(this);
        }
        return res;
    }

    private void onCompleteResearchGranted(Research res) {
        // Every subscribed building receives this event, but only the one running a research with
        // the same id reloads. Gold and mana mines keep their units, and every other building
        // releases them all.
        if (!isCurrentResearchEmpty() && currentResearch.id == res.id) {
            updateBuilding();
            if (buildingId != "goldMine" && buildingId != "manaMine") {
                unaffectAllKoalus();
            }
        }
        // The town hall and market tutorial steps run in every instance that receives the event,
        // not only in the matching building.
        if (res.id == "townHall") {
            if (res.researchLevel == 2) {
                TutorialManager.instance.closeMissionArrow("townHall");
                TutorialManager.instance.checkSurbrillance();
                TipPopupReceiver.instance.helpPapyIfFirstTime(TutorialManager.NPCDisplay.OLD_MESSAGEDOIGT, "TownHallLvl2", 1, true, false);
            }
            if (res.researchLevel == 3) {
                TutorialManager.instance.checkSurbrillance();
                StartCoroutine(TutorialManager.instance.tutoIslandRoutine.GetComponent<TutoIslandRoutine>().moveCamera(12, 0.2f, 5f));
                TipPopupReceiver.instance.helpPapyIfFirstTime(TutorialManager.NPCDisplay.OLD_MESSAGEDOIGT, "TownHallLvl3", 3, true, false);
            }
        }
        if (res.id == "market") {
            TutorialManager.instance.askForAllianceBuild();
        }
    }

    public void changeCurrentTask(taskType newTask) {
        // The order matters: attachFeedback must create currentFeedback before refreshFeedback
        // sets its emission rate. Listeners are notified only after that.
        currentTask = newTask;

        attachFeedback(currentTask);
        refreshFeedback();

        Events.instance.FireCurrentTaskChangedEvent(this);
        Events.instance.FireRefreshBuildingUIEvent(this);
    }

    //Menu DISPLAY

    public void displayBuildingMenu() {
        displayBuildingMenu(false);
    }

    public void displayBuildingMenu( bool forceUpgrade) {
        // Below the required town hall level, an NPC dialog replaces every popup, except when
        // visiting a friend. The "_LEVEL" placeholder is filled with the required level.
        if( Player.instance.getBuilding("townHall").level < this.requiredTownhallLevel && !SocialManager.instance.isVisitingFriend) {
            GUIManager.instance.displayNPCDialogUILocalized(TutorialManager.instance.getNPC(TutorialManager.NPCDisplay.OLD_ANGRY), GameLocalization.instance.Get("Infos_UpgradeTownHall_Desc").Replace("_LEVEL", this.requiredTownhallLevel.ToString()), true, false, false);

        }else if( this.buildingId == "market") {
            // An unbuilt market offers renovation for its gold price, and confirming calls
            // renovateMarket by name on this gameObject. A built market opens the alliance popup.
            // Visitors get no popup here.
            if (!SocialManager.instance.isVisitingFriend) {
                if (Player.instance.getBuilding(this.buildingId).level <= 0) {
                    GameObject popup = GUIManager.instance.displayUIElement("ConfirmPricePopup", true, true);
                    ConfirmPricePopup confirmPopup = popup.GetComponent<ConfirmPricePopup>();
                    confirmPopup.confirmationTitle = GameLocalization.instance.Get("Confirm_RenovateMarket_Title");
                    confirmPopup.confirmationMessage = GameLocalization.instance.Get("Confirm_RenovateMarket_Msg");
                    confirmPopup.confirmationQuestion = GameLocalization.instance.Get("Confirm_RenovateMarket_Question");
                    Research research = Player.instance.researches.Find(c => c.id.Equals("market"));

                    confirmPopup.cost = (int)research.price.getGoldPrice(research);
                    confirmPopup.resource = "gold";
                    confirmPopup.reciever = this.gameObject;
                    confirmPopup.methodName = "renovateMarket";

                } else {
                    GUIManager.instance.displayUIElement("AlliancePopup", false, true);
                }
            }
        }else if( forceUpgrade || Player.instance.getBuilding(this.buildingId).level <= 0 || this.buildingId == "goldMine" || this.buildingId == "manaMine" || this.buildingId == "warehouse" || this.buildingId == "shipYard") { //display Upgrade by default for Gold Mines, Mana Mines, Warehouse and Shipyard.
            // create instance
            displayUpgradeBuilding(string.Empty);
        } else {
            // create instance
            displayInfos(string.Empty);           
        }

        // Visitors see the popups but none of the tutorial hints below.
        if (SocialManager.instance.isVisitingFriend) {
            return;
        }

        if (!TutorialManager.instance.isInTutorial()) {
            if (this.buildingId.Equals("warehouse")) {
                Research warehouse = Player.instance.getResearch("warehouse");
                // An unresearched and unstarted warehouse gets an arrow on the upgrade button. The
                // popup lookup can fail because the town hall level gate may have shown a dialog
                // instead.
                if (warehouse.researchLevel <= 0 && warehouse.started == 0) {
                    // Null-checked because the townhall level gate opens a dialog instead of
                    // the upgrade popup.
                    GameObject popup = GUIManager.instance.currentElements.Find(c => c.name == "BuildingUpgradePopup");
                    GameObject upgradeButton = popup != null ? popup.GetComponent<BuildingUpgradePopup>().upgradeButton : null;
                    if (upgradeButton != null) {
                        TutorialManager.instance.setArrowTuto("ArrowTapTuto46", upgradeButton.transform, popup.transform);
                    }
                }
            }
            if (this.buildingId.Equals("townHall")) {
                Research warehouse = Player.instance.getResearch("warehouse");
                Research backpack = Player.instance.getResearch("backpack");
                Research townHall = Player.instance.getResearch("townHall");
                // The town hall hints start once the warehouse is built and some unit is
                // unassigned. Nothing must be started. The backpack hint comes first, then the
                // town hall upgrade hint while the town hall is at level 1 or below.
                if (warehouse.researchLevel >= 1) {
                    List<KoaluUnit> unaffectedKoalus = KoaluManager.instance.koalus.FindAll(c => c.affectation == null);
                    if (unaffectedKoalus.Count > 0) {
                        //UPGRADE BACKPACK
                        if (backpack.researchLevel <= 0 && townHall.started == 0 && backpack.started == 0)
                        {
                            StartCoroutine(TutorialManager.instance.showBackpackButton());
                        }
                        //UPGRADE TOWNHALL IF BACKPACK ALREADY UPGRADED
                        else if (townHall.researchLevel <= 1 && townHall.started == 0 && backpack.started == 0)
                        {
                            GameObject popup = GUIManager.instance.currentElements.Find(c => c.name == "BuildingInfosPopup");
                            if (popup != null)
                            {
                                GameObject upgradeButton = popup.GetComponent<BuildingInfosPopup>().upgradeButton;
                                if (upgradeButton != null)
                                {
                                    StartCoroutine(TutorialManager.instance.showUpgradeButton(upgradeButton, popup));
                                }
                            }
                        }
                        
                    }
                }
            }
           //ADD LIGHTSHIP
           if ( this.buildingId.Equals( "harbour") && TutorialManager.instance.containsArrowMission("harbour")) {
               // The lightship button is shown for the harbour only while a harbour arrow mission
               // is active.
               StartCoroutine(TutorialManager.instance.showLightshipButton());
           }
        }
    }

    public void build( string param) {
        // The last two characters of param are dropped. For example, "tower01" becomes "tower".
        // param must be at least two characters long, since Substring with a negative length
        // throws. island, boats, develop and hero trim the same way.
        displayInfos(param.Substring(0, param.Length - 2));
    }

    public void island(string param) { 
        displayInfos(param.Substring(0, param.Length - 2));
    }

     public void boats( string param) {
        displayInfos(param.Substring( 0, param.Length - 2));
    }

   public void develop( string param) {
        displayInfos(param.Substring( 0, param.Length - 2));
    }

    public void hero( string param) {
        displayInfos(param.Substring( 0, param.Length - 2));
    }

    public void missingBoat(string param) {
        displayHarbourInfos();
    }

    public void rescue(string param) {
        displayRescueAllPopup();
    }

    public void fleet(string param) {
        displayFleet();
    }

    public void workers(string param) {
        displayWorkers();
    }

    public void spells(string param) {
        displaySpells();
    }

    public void unaffectKoalu() {        
        // This only sends a request for the first affected unit. The actual removal happens when
        // it is granted elsewhere.
        if (affected.Count > 0) {
            Events.instance.FireUnaffectationRequestEvent(affected[0]);
        }        
    }

    public void unaffectAllKoalus() {
        // The loop iterates over a copy so it survives affected being changed by handlers of the
        // request event. Enumerating a List while it is modified throws.
        List<KoaluUnit> allAffected = new List<KoaluUnit>();
        allAffected.AddRange(affected);

        foreach (KoaluUnit koaluUnit in allAffected) {
            Events.instance.FireUnaffectationRequestEvent(koaluUnit);
        }
    }

    public void wakeUpAllKoalus( string param = "") {
        // These are server requests keyed by buildingId, and the local lists are not touched here.
        ServerManager.instance.sendWakeUpAllPeasantsInBuilding(this.buildingId);
    }
    //Empty all affected koalus
    public void emptyBuilding( string param = "") {
        ServerManager.instance.emptyAllPeasant(this.buildingId);
    }
    public void boostProd(string param) {
        // The popup receives this building. The granted result comes back through
        // onBoostProdGranted.
        GameObject popup = GUIManager.instance.displayUIElement("BoostProdPopup", true, true);
        BoostProdPopup boostProdPopup = popup.GetComponentInChildren<BoostProdPopup>();
        boostProdPopup.affectable = this;
        Events.instance.FireRefreshBuildingUIEvent(this);
    }

   

    public void displayUpgradeBuilding(string param ) {
        // create instance
        GameObject popup = GUIManager.instance.displayUIElement("BuildingUpgradePopup", true, true);
        BuildingUpgradePopup infosPopup = popup.GetComponentInChildren<BuildingUpgradePopup>();
        // The upgrade popup reads its data from this reference. The refresh event lets listeners
        // fill it.
        infosPopup.affectable = this;
        Events.instance.FireRefreshBuildingUIEvent(this);
    }

    public void cancel(string param) {
        // Cancelling is blocked during the tutorial. The refund ratio is shown as a whole percent,
        // so 0.5 becomes "50" in place of "_PERCENT". Confirming calls confirmCancel by name.
        if (TutorialManager.instance.isInTutorial()) {
            return;
        }
        // create instance
        GameObject popup = GUIManager.instance.displayUIElement("ConfirmPopup", true, true);
        ConfirmMessagePopup confirmPopup = popup.GetComponentInChildren<ConfirmMessagePopup>();
        confirmPopup.reciever = this.gameObject;
        confirmPopup.methodName = "confirmCancel";
        confirmPopup.confirmationTitle = GameLocalization.instance.Get("Warning");
        confirmPopup.confirmationMessage = GameLocalization.instance.Get("Confirm_cancelResearch_Msg").Replace("_PERCENT", ((int)(Player.instance.percentRefundForCancel * 100)).ToString());
        confirmPopup.confirmationQuestion = GameLocalization.instance.Get("Confirm_cancelResearch_Question");
    }

    public void displayInfos( string startSprite) {
        // create instance
        GameObject popup = GUIManager.instance.displayUIElement("BuildingInfosPopup");
        // Each display method hands this building to its popup and then fires a refresh so the
        // popup fills itself.
        BuildingInfosPopup infosPopup = popup.GetComponentInChildren<BuildingInfosPopup>();
        infosPopup.affectable = this;
        Events.instance.FireRefreshBuildingUIEvent(this);

    }

    public void displayHarbourInfos() {
        // create instance
        GameObject popup = GUIManager.instance.displayUIElement("HarbourInfosPopup");
        HarbourInfosPopup infosPopup = popup.GetComponentInChildren<HarbourInfosPopup>();
        infosPopup.affectable = this;
        Events.instance.FireRefreshBuildingUIEvent(this);

    }

    public void displayMarketShareInfos() {
        // A factionId of 0 opens the faction popup, and any other value opens the ranking.
        if (Player.instance.userData.factionId == 0) {
            GUIManager.instance.displayUIElement("FactionPopup");
        } else {
            GUIManager.instance.displayUIElement("FactionRankingPopup");
        }
        Events.instance.FireRefreshBuildingUIEvent(this);
    }

    public void renovateMarket() {
        Research research = Player.instance.researches.Find(c => c.id.Equals("market"));
        // Enough gold for the market's price sends the renovation request. Otherwise the UI is
        // cleared and the missing-resources popup is shown.
        if (TipPopupReceiver.instance.isEnoughResources((int)research.price.getGoldPrice(research), 0, 0)) {
            ServerManager.instance.sendRenovateMarket(0);
        } else {
            GUIManager.instance.clearUI();
            TipPopupReceiver.instance.displayResourceMissing((int)research.price.getGoldPrice(research), 0, 0, null, research);
        }

    }

    public void displayAlliancePopup() {
        GUIManager.instance.displayUIElement("AlliancePopup");
    }

    public void displayAllianceMissionPopup() {
        GUIManager.instance.displayUIElement("MissionBoardPopup");
    }

    public void faction( string param = "") {
        displayMarketShareInfos();
    }

    public void alliance(string param = "") {
        displayAlliancePopup();
    }

    public void missionAlliance(string param = "") {
        displayAllianceMissionPopup();
    }

    public void displayRescueAllPopup() {
        GUIManager.instance.displayUIElement("RecruitLifeguardPopup");
    }

    public void displayFleet() {
        GUIManager.instance.displayUIElement("NewShipBoarPopup");
    }

    public void displayWorkers() {
        GUIManager.instance.displayUIElement("KoaluBoardPopup");
    }

    public void displaySpells() {
        GUIManager.instance.displayUIElement("SpellTreePopup");
    }

    public void launchResearch(Research research) {
        // This only sends a request. onLaunchResearchGranted does the local setup.
        Events.instance.FireLaunchResearchRequestEvent(this, research);
    }

    public void onLaunchResearchGranted(Research research) {
        // Only researches belonging to this building are handled. The building resumes with saved
        // progress, auto-assigns units and reskins each affected unit.
        Research targetResearch = buildingResearches.Find(r => r.id == research.id);
        if (targetResearch != null) {
            currentResearch = targetResearch;
            initResearchDisplay();
            KoaluManager.instance.autoAffectKoalus(this);
            if ( affected.Count > 0 ) {
                for( int i = 0; i < affected.Count; i++ ) {
                    affected[i].changeSkinByResearchType(false);
                }
            }

            #region step 12
            // The tutorial step receives whether this building's id contains "shipYard".
            TutorialManager.instance.validActionTuto(this.buildingId.Contains("shipYard") , TutoIslandRoutine.ValidStepAction.SHIPYARDRESEARCHED);
            #endregion
        }
    }

    private void initResearchDisplay() {
        // This requires a non-null currentResearch. For example, progression 0.5 with an energy
        // price of 300 gives 150 of 300.
        int energy = currentResearch.price.energy;
        currentProgress = (currentResearch.progression * energy);
        maxProgress = energy;
        changeCurrentTask(taskType.Research);
    }

    public void confirmCancel() {
        // Refunds are the price times percentRefundForCancel, truncated to int. For example, gold
        // 900, a cap of 1000, a price of 400 and a ratio of 0.5 give 900 + 200 > 1000, so a second
        // warning is shown before cancelling.
        int gold = (int)Player.instance.resources.Find(c => c.id == "gold").quantity;
        int maxGold = (int)Player.instance.getCurrentMaxGold();
        int refundGold = (int)(currentResearch.price.getGoldPrice(currentResearch) * Player.instance.percentRefundForCancel);

        int mana = (int)Player.instance.resources.Find(c => c.id == "mana").quantity;
        int maxMana = (int)Player.instance.getCurrentMaxMana();
        int refundMana = (int)(currentResearch.price.getManaPrice(currentResearch) * Player.instance.percentRefundForCancel);

        if (gold + refundGold > maxGold || mana + refundMana > maxMana) {
            GameObject popup = GUIManager.instance.displayUIElement("ConfirmPopup", true, true);
            ConfirmMessagePopup confirmPopup = popup.GetComponentInChildren<ConfirmMessagePopup>();
            confirmPopup.reciever = this.gameObject;
            confirmPopup.methodName = "confirmCancelAgain";
            confirmPopup.confirmationTitle = GameLocalization.instance.Get("Warning");
            confirmPopup.confirmationMessage = GameLocalization.instance.Get("Confirm_cancelResearch_Warning");
            confirmPopup.confirmationQuestion = GameLocalization.instance.Get("Confirm_cancelResearch_Question");
        } else {
            this.confirmCancelAgain();
        }
    }
    public void confirmCancelAgain() {
        // This only sends a request. onCancelResearchGranted resets the research locally.
        Events.instance.FireCancelResearchRequestEvent(this);
    }

    public void onBoostProdGranted(Research res, float toProd) {
        if (!isCurrentResearchEmpty() && currentResearch.id == res.id) {
            // toProd is a fraction of maxProgress, and Max never moves progress backward. For
            // example, 0.8 × 400 = 320 replaces 250, but 0.5 would leave 250.
            currentProgress = Mathf.Max(currentProgress, toProd * maxProgress);

            Events.instance.FireRefreshBuildingUIEvent(this);
        }
    }

    public void onCancelResearchGranted(Research res) {
        // Only the matching running research is cleared. The building then falls back to idle, and
        // units are released except in the gold and mana mines.
        if (!isCurrentResearchEmpty() && currentResearch.id == res.id) {
            resetCurrentResearch();
            setIdleTaskOrNone();
            if (buildingId != "goldMine" && buildingId != "manaMine") {
                unaffectAllKoalus();
            }
        }
    }

    public bool isCurrentResearchEmpty() {
        // A null research or one with an empty id both count as no research.
        return currentResearch == null || string.IsNullOrEmpty(currentResearch.id);
    }

    //HANDLE FEEDBACK
    public void setIdleTaskOrNone() {
        // A built building (level above 0) takes idleTask, and an unbuilt one takes None.
        if (Player.instance.getBuilding(buildingId).level > 0) {
            changeCurrentTask(idleTask);
        } else {
            changeCurrentTask(taskType.None);
        }
    }

    public void attachFeedback( taskType task) {        
        // Without rootFeedback, nothing is destroyed or created. The first prefab in
        // BuildingsManager.feedbacks matching the task is cloned under the root at zero local
        // offset. If no prefab matches, no feedback is shown.
        if (rootFeedback != null) {
            if (currentFeedback != null) {
                Destroy(currentFeedback);
            }            

            AffectableFeedback feedback = BuildingsManager.instance.feedbacks.Find(f => f.associatedTask == task);
            if (feedback != null) {
                currentFeedback = GameObject.Instantiate(feedback.gameObject);
                currentFeedback.transform.SetParent(rootFeedback);
                currentFeedback.transform.localPosition = Vector3.zero;
                currentFeedback.transform.localRotation = Quaternion.identity;
            }
        }
    }

    public void onRefreshBuildingUI(Affectable affectable) {
        // Buildings are matched by buildingId, so every instance sharing the id refreshes.
        if (affectable.buildingId == this.buildingId) {
            refreshFeedback();
        }
    }

    public void refreshFeedback() {
        if (currentFeedback != null) {
            float totalWork = getTotalWork();
            // The rate is work × depletionPeriod × transformation, clamped to 0..maxRate. For
            // example, 0.5 × 2 × 3 = 3 stays 3, while 1 × 2 × 3 = 6 becomes 4 with maxRate 4.
            float rate = Mathf.Clamp(totalWork * KoaluManager.instance.depletionPeriod * currentFeedback.GetComponent<AffectableFeedback>().transformation, 0, currentFeedback.GetComponent<AffectableFeedback>().maxRate);

            if (currentFeedback.GetComponent<ObjectsEmitter>() != null) {
                currentFeedback.GetComponentInChildren<ObjectsEmitter>().emissionRate = rate;
            } else {
                currentFeedback.GetComponentInChildren<ParticleSystem>().emissionRate = rate;
            }
        }
    }

    public Transform getModel() {
        // The model is the first child of the AffectationCollider found in the children.
        return GetComponentInChildren<AffectationCollider>().transform.GetChild(0);
    }

    public void cleanTrashEntries() {
        // For each occupied entry, any focus is cleared. The occupant is dropped if it no longer
        // lists the entry or if the same unit id already holds an earlier entry, so each id keeps
        // at most its first entry.
        List<KoaluUnit> handled = new List<KoaluUnit>();
        foreach (Entry entry in entries) {
            if (entry.occupiedBy != null) {
                if (entry.focusedBy != null) {
                    entry.focusedBy.entryFocused = null;
                    entry.focusedBy = null;
                }
                if (!entry.occupiedBy.currentEntries.Contains(entry)) {
                    entry.occupiedBy = null;
                }
                if (entry.occupiedBy != null && handled.Find(c => c.id == entry.occupiedBy.id) != null) {
                    entry.occupiedBy = null;
                }
                if (entry.occupiedBy != null) {
                    handled.Add(entry.occupiedBy);
                }
            }
        }
    }

    public bool isEntryAvailable(Entry e) {
        // An entry is free only when it is neither occupied nor focused.
        return e.occupiedBy == null && e.focusedBy == null;
    }

    public Entry getFirstAvailableEntry() {
        // Entries are scanned in list order, and the method returns null when none is free.
        for (int i = 0; i < entries.Count; i++) {
            if (isEntryAvailable(entries[i])) {
                return entries[i];
            }
        }
        return null;
    }
    public float getKoalusTotalEnergy() {
        float res = 0.0f;
        foreach (KoaluUnit koalu in affected)
        {
            // Bonus energy is a fraction of maxEnergy. For example, energy 40, maxEnergy 100 and
            // bonus 0.2 add 60.
            res += koalu.getCurrentEnergy() +  (KoaluManager.instance.maxEnergy * koalu.getBonusEnergy());
        }
        return res;
    }
}
