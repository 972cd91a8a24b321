/*
 * Fills an upgrade popup for one Affectable in Start. It shows the building's name, level bars,
 * next-level costs and a list of what the next level adds. When a research is already running on
 * that building, it shows a finish panel with a countdown and boost price instead. The buttons
 * call launchUpgrade, instantBuyResearch, finishResearch or cancel; the first three check
 * resources through TipPopupReceiver and then close the popup, and isClosing makes later taps do
 * nothing. Cancelling takes two events: a request hides the buttons and shows a posting text, and
 * a grant returns to the details panel and recomputes the buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class BuildingUpgradePopup : MonoBehaviour {

    public Text buildingName;
    public Text buildingLevelUpper;
    public Text buildingNameBis;
    public Text buildingDescription;
    public Image buildingIcon;
    public Text buildingLevel;

    public Slider sliderLevel;
    public Slider sliderNextLevel;
    public GameObject sliderCutGameObject;

    //Finished research
    public Image focusResearchIconFinish;
    public Text focusReasearchTitleFinish;
    public Text focusReasearchLevelFinish;
    public Slider focusResearchLevelSliderFinish;
    public Slider focusResearchNextLevelSliderFinish;
    public GameObject handleCurrentResearchFinish;
    public GameObject sliderCutResearchNextFinish;
    public GameObject sliderLevelRootFinish;
    public DisplayTimeLeft textTimer;

    public GameObject defaultModificationObject;
    public GameObject defaultModifRoot;
    public Text maxLevelText;
    public Text goldCost;
    public Text manaCost;
    public Text energyCost;
    public Text instantBuyCost;
    public Text boostCost;
    public GameObject upgradeButton;
    public GameObject instantBuyButton;

    public Text errorMessage;
    public Text errorMessageFinished;
    public GameObject endBuildingPicto;

    public GameObject boostButton;
    public GameObject cancelButton;

    public GameObject specialHarbor;
    public Text specialHarborText;

    public GameObject specialGoldMine;
    public Text specialGoldText;

    public GameObject specialManaMine;
    public Text specialManaText;

    public GameObject detailsObject;
    public GameObject finishObject;

    public Affectable affectable;
    public Research nextUpgradeResearch;
    public GameObject constructSound;

    /// <summary>
    /// waitForCancel is set by a cancel request for this building and cleared when a cancel is
    /// granted; while either wait flag is true, activeLaunchButtonOrNot hides all four action
    /// buttons.
    /// </summary>
    bool waitForEndResearch = false;
    bool waitForCancel = false;
    /// <summary>
    /// Set by close and closeAll; the three purchase handlers return at once when it is set, so a
    /// second tap during the hide does nothing.
    /// </summary>
    bool isClosing = false;

    // Use this for initialization
    void Start() {
        // With no affectable assigned, the popup stays unfilled and no events are subscribed.
        if (affectable != null) {
            buildingName.text = GameLocalization.instance.Get("Research_" + affectable.buildingId + "_Title");
            buildingLevelUpper.text = GameLocalization.instance.Get("level") + " " + affectable.buildingInfos.level;
            buildingNameBis.text = GameLocalization.instance.Get("Research_" + affectable.buildingId + "_Title");
            buildingDescription.text = GameLocalization.instance.Get("Research_" + affectable.buildingId + "_Desc");
            buildingIcon.sprite = GUIContentManager.instance.getBuildingSprite(affectable.buildingId);

            // current is the stored building level; buildingLevel shows the next level clamped to
            // 1..10, so 0 shows 1 and 10 stays 10.
            int current = Player.instance.getBuilding(affectable.buildingId).level;

            buildingLevel.text = Mathf.Clamp((current + 1), 1, 10).ToString();

            sliderLevel.value = current;
            sliderNextLevel.value = current + 1;

            // At level 9 the next step is the last one, so the cut marker between the bars is
            // hidden; from 10 on, the handle and the next-level bar are hidden as nothing follows.
            if (current == 9) {
                sliderCutGameObject.SetActive(false);
            }

            if (current >= 10) {
                sliderLevel.handleRect.gameObject.SetActive(false);
                sliderNextLevel.gameObject.SetActive(false);
            }


            // The building's own level-up is the research whose id equals the building id; if none
            // is found, the cost texts and the modification list are left untouched.
            nextUpgradeResearch = affectable.buildingResearches.Find((Research r) => { return r.id == affectable.buildingId; });
            if (nextUpgradeResearch != null) {
                goldCost.text = PriceShortener.shortenPrice((int)nextUpgradeResearch.price.getGoldPrice(nextUpgradeResearch), true);
                manaCost.text = PriceShortener.shortenPrice((int)nextUpgradeResearch.price.getManaPrice(nextUpgradeResearch), true);

                energyCost.text = TimeFormatter.formatTimeTruncatedResearch(nextUpgradeResearch.price.getEnergyPrice(nextUpgradeResearch), true, true, true, true);

                // The format groups digits by three with spaces, and Trim drops the leading spaces
                // left by unused positions, so 12345 shows as 12 345 and zero leaves an empty
                // string. instantBuyResearch charges this same value.
                instantBuyCost.text = GameUtils.calcTotalResearchValue(nextUpgradeResearch).ToString("### ### ###").Trim();

                // At max level the gold, mana and energy costs are replaced by a dash after being
                // filled; the instant buy text keeps its value, while activeLaunchButtonOrNot
                // hides both buttons.
                if (affectable.GetComponent<BuildingLevelManager>().isMaxLevel()) {
                    goldCost.text = "-";
                    manaCost.text = "-";
                    energyCost.text = "-";
                }

                displayModifications(nextUpgradeResearch);
            }

            detailsObject.SetActive(true);
            finishObject.SetActive(false);

            // A research already running on this building replaces the details panel with the
            // finish panel.
            if (!affectable.isCurrentResearchEmpty()) {
                finishObject.SetActive(true);
                detailsObject.SetActive(false);

                showCurrentResearchFinish(affectable.currentResearch);

            }

            // Runs before the events are subscribed, so the wait flags are still false and only
            // max level and friend visits decide the buttons here.
            activeLaunchButtonOrNot();

            // While visiting a friend, no tutorial hooks run and no cancel events are subscribed.
            if (!SocialManager.instance.isVisitingFriend) {
                if (nextUpgradeResearch != null && nextUpgradeResearch.id == "warehouse" && nextUpgradeResearch.researchLevel > 1) {
                    TutorialManager.instance.closeMissionArrow("warehouse");
                }

                // Points the tutorial arrow at the upgrade button only for an unstarted town hall
                // at level 1 or below, once the backpack research has reached level 1 and is not
                // started.
                if (affectable.buildingId == "townHall" && nextUpgradeResearch != null && nextUpgradeResearch.researchLevel <= 1 && nextUpgradeResearch.started == 0) {
                    Research backpackResearch = Player.instance.getResearch("backpack");
                    if (backpackResearch.started == 0 && backpackResearch.researchLevel >= 1) {
                        TutorialManager.instance.setArrowTuto("ArrowTapTuto46", this.upgradeButton.transform, this.transform, Vector2.zero, 0);
                    }
                }

                if (!TutorialManager.instance.isInTutorial()) {
                    TipPopupReceiver.instance.helpPapyIfFirstTime(TutorialManager.NPCDisplay.OLD_DOIGT, "papyUpgrade" + affectable.buildingId, "Research_" + affectable.buildingId + "_Papy_", 1);
                } else {
                    // During the tutorial the cancel button stays visible but cannot be pressed.
                    this.cancelButton.GetComponent<Button>().interactable = false;
                }
                

                Events.instance.CancelResearchRequestEvent += onCancelResearchAsked;
                Events.instance.CancelResearchGrantedEvent += onResearchCanceled;
            }
        }
    }
	
	// Update is called once per frame
	void Update () {
	}

    void OnDestroy() {
        // Removing a handler that was never added, as on a friend visit, leaves the event
        // unchanged.
        Events.instance.CancelResearchRequestEvent -= onCancelResearchAsked;
        Events.instance.CancelResearchGrantedEvent -= onResearchCanceled;
    }

    /// <summary>
    /// Fills the finish panel for the running research and derives the countdown from the
    /// affectable's progress and worker count.
    /// </summary>
    public void showCurrentResearchFinish(Research currentResearch) {
        focusResearchIconFinish.sprite = GUIContentManager.instance.getAllResearchSprite(currentResearch.id);
        focusReasearchTitleFinish.text = GameLocalization.instance.Get("Research_" + currentResearch.id + "_Title");

        focusResearchNextLevelSliderFinish.gameObject.SetActive(true);
        focusResearchNextLevelSliderFinish.handleRect.gameObject.SetActive(true); ;
        handleCurrentResearchFinish.SetActive(true);

        // At or above max level the level text and bars keep what they had; below it, the current
        // bar is hidden for a first build at level 0, and the cut marker shows only below level 9.
        if (currentResearch.researchLevel < currentResearch.maxLevel) {
            focusReasearchLevelFinish.text = (currentResearch.researchLevel + 1).ToString();
            if (currentResearch.researchLevel == 0) {
                focusResearchLevelSliderFinish.gameObject.SetActive(false);
                focusResearchLevelSliderFinish.handleRect.gameObject.SetActive(false); ;
            } else {
                focusResearchLevelSliderFinish.gameObject.SetActive(true);
                focusResearchLevelSliderFinish.handleRect.gameObject.SetActive(true); ;
                focusResearchLevelSliderFinish.value = currentResearch.researchLevel;
            }
            focusResearchNextLevelSliderFinish.value = currentResearch.researchLevel + 1;

            sliderCutResearchNextFinish.SetActive(currentResearch.researchLevel < 9);
        }

        // Remaining time is the unfinished share of progress times the energy price, divided by
        // the worker count clamped to 1..maxAffectablePeasants. For example, progress 30 of 120,
        // energy 400 and 2 workers give 0.75 * 200 = 150; with no worker the divisor is 1.
        textTimer.timeStart = (1f - affectable.currentProgress / affectable.maxProgress) * (affectable.currentResearch.price.getEnergyPrice(affectable.currentResearch) / Mathf.Clamp((float)affectable.affected.Count, 1f, (float)affectable.buildingInfos.maxAffectablePeasants));

        // The second argument is true only while at least one worker is assigned.
        textTimer.init(false, affectable.affected.Count > 0);
        textTimer.callbackObject = gameObject;

        boostCost.text = GameUtils.calcCostForFinish(affectable).ToString("### ### ###").Trim();
        boostButton.SetActive(true);
        cancelButton.SetActive(true);

        // Boost and cancel are shown first and then hidden again on friend visits, so a visitor
        // sees only the progress.
        if (SocialManager.instance.isVisitingFriend) {
            boostButton.SetActive(false);
            cancelButton.SetActive(false);
        }
    }

    public void cancel() {
        if (affectable != null) {
            // Only forwards the request; the buttons change when the request and grant events
            // arrive.
            affectable.cancel(string.Empty);
        }
    }

    public void onCancelResearchAsked(Affectable target) {
        // Cancel requests for other buildings are ignored; for this one, all four buttons hide and
        // both message texts show the posting text until the grant arrives.
        if (affectable != null && affectable == target) {
            waitForCancel = true;
            this.errorMessage.text = GameLocalization.instance.Get("Posting");
            this.errorMessageFinished.text = GameLocalization.instance.Get("Posting");
            upgradeButton.SetActive(false);
            instantBuyButton.SetActive(false);
            boostButton.SetActive(false);
            cancelButton.SetActive(false);
        }
    }

    public void onResearchCanceled(Research res) {
        // The granted research is not compared with this building, so any grant resets the wait
        // flag and returns to the details panel; activeLaunchButtonOrNot then restores the buttons
        // and clears the messages.
        waitForCancel = false;
        detailsObject.SetActive(true);
        finishObject.SetActive(false);
        activeLaunchButtonOrNot();
    }

    /// <summary>
    /// Closes through closeAll, the same path a completed purchase takes.
    /// </summary>
    public void timerFinished() {
        closeAll();
    }

    /// <summary>
    /// Goes straight to paying for the finish; no separate boost popup is opened.
    /// </summary>
    public void callBoostPopup() {
        finishResearch();
    }

    /// <summary>
    /// Each call appends rows under defaultModifRoot. At max level only the current-state panels
    /// for the harbor and mines are shown; below it, rows list what the next level adds.
    /// </summary>
    public void displayModifications(Research res) {
        if (affectable.GetComponent<BuildingLevelManager>().isMaxLevel()) {
            maxLevelText.text = GameLocalization.instance.Get("ModificationMax");
            endBuildingPicto.SetActive(true);
            if (res.id == "shipYard") {
                specialHarbor.SetActive(true);

                // Taken spots count only living ships, shown against the current level's boat
                // limit.
                int takenSpots = Player.instance.ships.FindAll((Ship c) => c.alive).Count;
                specialHarborText.text = GameLocalization.instance.Get("Popup_UpgradePopup_PlaceTaken").Replace("_RATIO", takenSpots.ToString() + "/" + Player.instance.getMaxBoatsForLevel(res.researchLevel));

            }

            if (res.id == "manaMine") {
                float manaExtract = Player.instance.manaTransformationArray[res.researchLevel];
                specialManaMine.SetActive(true);

                // The extraction value is multiplied by 36, rounded, then multiplied by 100, so
                // 0.5 gives 18 and then 1800; the ##0 ending keeps a lone 0 visible.
                specialManaText.text = GameLocalization.instance.Get("Popup_UpgradePopup_ManaExtract").Replace("_RATIO", ((Mathf.Round(manaExtract * 36) * 100).ToString("### ### ##0").Trim()));

            }
            if (res.id == "goldMine") {
                float goldExtract = Player.instance.goldTransformationArray[res.researchLevel];
                specialGoldMine.SetActive(true);

                specialGoldText.text = GameLocalization.instance.Get("Popup_UpgradePopup_GoldExtract").Replace("_RATIO", ((Mathf.Round(goldExtract * 36) * 100).ToString("### ### ##0").Trim()));

            }
        } else {
            maxLevelText.text = GameLocalization.instance.Get("Modification");
            endBuildingPicto.SetActive(false);
            if (res.type == Research.researchType.buildingLevel.ToString()) {
                int current = Player.instance.getBuilding(affectable.buildingId).level;
                // The next index is capped at the last array entry, so at the last entry both
                // sides are equal and no row appears. With {1, 2, 2, 3}, level 2 compares 3 with 2
                // and adds the row, while level 1 compares 2 with 2 and does not.
                if (Player.instance.maxAffectablePeasants[Mathf.Min(current + 1, (Player.instance.maxAffectablePeasants.Length - 1))] > Player.instance.maxAffectablePeasants[current]) {
                    createModif("iconemptyplace64", GameLocalization.instance.Get("newWorkerPlace"));
                }
            }

            if (res.id == "shipYard") {
                // The added boat count is the difference between the next and the current level
                // limits.
                if (Player.instance.getMaxBoatsForLevel(res.researchLevel) < Player.instance.maxBoats + 1) {
                    createModif("iconships", GameLocalization.instance.Get("maxShip") + " +" + (Player.instance.getMaxBoatsForLevel(res.researchLevel + 1) - Player.instance.getMaxBoatsForLevel(res.researchLevel)));
                }

                if (res.researchLevel == 0) {
                    createModif("iconshipyard", GameLocalization.instance.Get("CombatGrid"));
                } else {
                    // Lists each grid power that unlocks exactly at the next level.
                    foreach (GridPower specialDock in Player.instance.gridPowers.FindAll((GridPower c) => c.availableLevel == (res.researchLevel + 1))) {
                        createModif(BoatGridManager.instance.getTextureSpecial(specialDock.id).name, GameLocalization.instance.Get("Spot_" + specialDock.id + "_Title"));
                    }
                }

                // A parking spot row appears only when the next level changes the parked boat
                // limit.
                int parkedBoat = Player.instance.getMaxParkedBoatsForLevel(res.researchLevel + 1) - Player.instance.getMaxParkedBoatsForLevel(res.researchLevel);
                if (parkedBoat != 0) {
                    createModif(BoatGridManager.instance.getTextureSpecial(GridPower.GridPowerId.parkingSpot).name, GameLocalization.instance.Get("Spot_parkingSpot_Title") + " +" + (parkedBoat));
                }
                specialHarbor.SetActive(true);

                int takenSpots = Player.instance.ships.FindAll((Ship c) => c.alive).Count;
                specialHarborText.text = GameLocalization.instance.Get("Popup_UpgradePopup_PlaceTaken").Replace("_RATIO", takenSpots.ToString() + "/" + Player.instance.getMaxBoatsForLevel(res.researchLevel));

            }

            if (res.id == "manaMine") {
                float manaExtract = Player.instance.manaTransformationArray[res.researchLevel];
                // Reads the next level's entry, so the array needs an index researchLevel + 1;
                // this branch runs only below max level.
                float manaExtractNext = Player.instance.manaTransformationArray[res.researchLevel + 1];
                // The row shows the gain: 0.5 now and 0.75 next give 0.25 * 36 = 9, times 100 =
                // 900.
                createModif("iconmana", GameLocalization.instance.Get("Extraction") + "\n" +
                    "+" + (Mathf.Round((manaExtractNext - manaExtract) * 36) * 100).ToString("### ### ##0").Trim() + " / " + StringUtils.UppercaseFirst(GameLocalization.instance.Get("hours")));

                specialManaMine.SetActive(true);
                specialManaText.text = GameLocalization.instance.Get("Popup_UpgradePopup_ManaExtract").Replace("_RATIO", ((Mathf.Round(manaExtract * 36) * 100).ToString("### ### ##0").Trim()));

            }
            if (res.id == "goldMine") {
                float goldExtract = Player.instance.goldTransformationArray[res.researchLevel];
                float goldExtractNext = Player.instance.goldTransformationArray[res.researchLevel + 1];
                createModif("icongold", GameLocalization.instance.Get("Extraction") + "\n" +
                    "+" + (Mathf.Round((goldExtractNext - goldExtract) * 36) * 100).ToString("### ### ##0").Trim() + " / " + StringUtils.UppercaseFirst(GameLocalization.instance.Get("hours")));
                specialGoldMine.SetActive(true);
                specialGoldText.text = GameLocalization.instance.Get("Popup_UpgradePopup_GoldExtract").Replace("_RATIO", ((Mathf.Round(goldExtract * 36) * 100).ToString("### ### ##0").Trim()));

            }

            if (res.id == "warehouse") {
                // Warehouse capacities use the stored warehouse building level plus one rather
                // than res.researchLevel.
                createModif("icongold03", GameLocalization.instance.Get("StockMax") + "\n" + (Player.instance.getMaxGoldForWarehouseLvl(Player.instance.getBuilding("warehouse").level + 1)).ToString("### ### ### ### ##0").Trim());
                createModif("iconmana03", GameLocalization.instance.Get("StockMax") + "\n" + (Player.instance.getMaxManaForWarehouseLvl(Player.instance.getBuilding("warehouse").level + 1)).ToString("### ### ### ### ##0").Trim());
            }

            // Research and boat production unlocks are gathered in that order and kept only if
            // they require the next building level; each icon name is icon plus the lowercased id.
            List<Research> modifsResearch = affectable.buildingResearches.FindAll((Research r) => r.type == Research.researchType.research.ToString());
            modifsResearch.AddRange(affectable.buildingResearches.FindAll((Research r) => r.type == Research.researchType.boatProduction.ToString()));
            List<Research> modifsResearchDeb = modifsResearch.FindAll((Research r) => r.buildingLevel == (affectable.buildingInfos.level + 1));
            int modifsCount = modifsResearchDeb.Count;
            if (modifsCount > 0) {

                //Display all modification for next level
                foreach (Research modifRes in modifsResearchDeb) {
                    createModif("icon" + (modifRes.id.ToLower()), GameLocalization.instance.Get("Research_" + modifRes.id + "_Title"));
                }
            }
        }
    }

    void createModif(string spriteName, string val) {
        // SetParent keeps the world position by default, so local position, rotation and scale are
        // reset afterwards to put the row at the root's origin and scale.
        GameObject go = (GameObject)Instantiate(defaultModificationObject);
        go.transform.SetParent(defaultModifRoot.transform);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        DefaultModification de = go.GetComponent<DefaultModification>();
        de.icon.sprite = GUIContentManager.instance.getSprite(spriteName);
        de.text.text = val;
    }

    public void close() {
        // Both close paths set isClosing and drop any tutorial arrow; closeAll also passes true as
        // the second hide argument.
        GUIManager.instance.hideUIElement(this.gameObject.name);
        isClosing = true;
        TutorialManager.instance.closeArrowTuto();

    }

    public void closeAll() {
        GUIManager.instance.hideUIElement(this.gameObject.name, true);
        isClosing = true;
        TutorialManager.instance.closeArrowTuto();

    }

    public void launchUpgrade() {
        if (isClosing) {
            return;
        }

        Research townHall = Player.instance.getResearch("townHall");
        // While the town hall sits unstarted at level 1, a level-1 upgrade of any other building
        // asks for the town hall and closes the popup instead.
        if (nextUpgradeResearch.id != "townHall" && nextUpgradeResearch.researchLevel == 1 && townHall.researchLevel == 1 && townHall.started == 0) {
            TutorialManager.instance.askForTownHall();
            this.close();
            return;
        }
        if (nextUpgradeResearch.id == "warehouse") {
            TutorialManager.instance.closeMissionArrow("warehouse");
        }
        if (nextUpgradeResearch.id == "townHall" && townHall.researchLevel == 1) {
            TutorialManager.instance.closeMissionArrow("townHall");
            GameBottomUI.instance.notificationAttack.SetActive(true);
        }

        // Only gold and mana are checked, with 0 as the third amount; on success the construct
        // sound prefab is spawned before the research is launched.
        if (TipPopupReceiver.instance.isEnoughResources((int)nextUpgradeResearch.price.getGoldPrice(nextUpgradeResearch), (int)nextUpgradeResearch.price.getManaPrice(nextUpgradeResearch), 0)) {
            GameObject.Instantiate(constructSound);
            affectable.launchResearch(nextUpgradeResearch);

            if (nextUpgradeResearch.id.Equals("backpack") && nextUpgradeResearch.researchLevel <= 0 && Player.instance.getResearch("backpack").researchLevel == 0) {
                TutorialManager.instance.askForWorkers();
            }

            // A research with buildingLevel 0 also calls offSurbrillance for its building.
            if (nextUpgradeResearch.buildingLevel == 0) {
                TutorialManager.instance.offSurbrillance(nextUpgradeResearch.building);
            }

            closeAll();

        } else {
            TipPopupReceiver.instance.displayResourceMissing((int)nextUpgradeResearch.price.getGoldPrice(nextUpgradeResearch), (int)nextUpgradeResearch.price.getManaPrice(nextUpgradeResearch), 0, affectable, nextUpgradeResearch);
        }
    }

    public void finishResearch() {
        if (isClosing) {
            return;
        }
        // The finish cost is recomputed at tap time and checked only in the third resource slot;
        // the boost request fires with 1.0f and that cost.
        int cost = GameUtils.calcCostForFinish(affectable);
        if (TipPopupReceiver.instance.isEnoughResources(0, 0, cost)) {
            Events.instance.FireBoostProdRequestEvent(affectable, 1.0f, cost);
            closeAll();
        } else {
            TipPopupReceiver.instance.displayResourceMissing(0, 0, cost);
        }
    }

    public void instantBuyResearch() {
        if (isClosing) {
            return;
        }

        // Runs the same tutorial gate and mission-arrow steps as launchUpgrade before any cost
        // check.
        Research townHall = Player.instance.getResearch("townHall");
        if (nextUpgradeResearch.id != "townHall" && nextUpgradeResearch.researchLevel == 1 && townHall.researchLevel == 1 && townHall.started == 0) {
            TutorialManager.instance.askForTownHall();
            this.close();
            return;
        }
        if (nextUpgradeResearch.id == "warehouse") {
            TutorialManager.instance.closeMissionArrow("warehouse");
        }
        if (nextUpgradeResearch.id == "townHall" && townHall.researchLevel == 1) {
            TutorialManager.instance.closeMissionArrow("townHall");
            GameBottomUI.instance.notificationAttack.SetActive(true);
        }

        // Charges the value shown in instantBuyCost and sends the purchase to the server rather
        // than through affectable.launchResearch.
        int cost = GameUtils.calcTotalResearchValue(nextUpgradeResearch);
        if (TipPopupReceiver.instance.isEnoughResources(0, 0, cost)) {
            ServerManager.instance.sendInstantBuyResearch(nextUpgradeResearch.id, affectable.buildingId, cost);

            if (nextUpgradeResearch.buildingLevel == 0) {
                TutorialManager.instance.offSurbrillance(nextUpgradeResearch.building);
            }

            closeAll();

        } else {
            TipPopupReceiver.instance.displayResourceMissing(0, 0, cost);
        }
    }

    private void activeLaunchButtonOrNot() {
        // Messages are cleared first so an earlier posting text does not linger.
        errorMessage.text = string.Empty;
        errorMessageFinished.text = string.Empty;

        upgradeButton.SetActive(true);

        // The upgrade button is hidden at max level or while visiting a friend.
        if (affectable.GetComponent<BuildingLevelManager>().isMaxLevel() || SocialManager.instance.isVisitingFriend) {
            upgradeButton.SetActive(false);
        }

        if (waitForEndResearch || waitForCancel) {
            upgradeButton.SetActive(false);
            instantBuyButton.SetActive(false);
            boostButton.SetActive(false);
            cancelButton.SetActive(false);
            this.errorMessage.text = GameLocalization.instance.Get("Posting");
        }

        // activeInHierarchy is also false when any parent of the upgrade button is inactive, in
        // which case instant buy hides as well.
        instantBuyButton.SetActive(upgradeButton.activeInHierarchy);
    }
}
