/*
 * Runs the popup for one building held in affectable: Start builds ten level panels, fills them
 * with research or ship production buttons and subscribes to global events, and OnDestroy removes
 * those subscriptions. Clicking a button goes through showResearchDetails, which fills either the
 * details view (effectiveness, level sliders, costs) or, for the running research, the finish
 * view. The launch, instant buy and finish actions check resources and then send requests through
 * affectable, Events or ServerManager. Until the matching event arrives, waitForEndResearch,
 * waitForCancel and waitingTheBoat hold the pending state, and activeLaunchButtonOrNot reads them
 * to decide which buttons to show.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BuildingInfosPopup : MonoBehaviour {
	public Text buildingName;
	public Text buildingLevel;

	public GameObject researchListRoot;
	public GameObject defaultPanel;
	public GameObject defaultResearchObject;
	public GameObject harbourResearchObject;
	public ResearchesEffectManager researchEffectManager;

	public RectTransform scrollRect;

	public Image focusResearchIcon;
	public Image focusResearchIconFinish;
	public Text focusReasearchDescription;
	public Text focusReasearchTitle;
	public Text focusReasearchTitleFinish;
	public Text focusReasearchLevel;
	public Text focusReasearchLevelFinish;
	public Slider focusResearchLevelSlider;
	public Slider focusResearchNextLevelSlider;
	public Image focusResearchLevelImage;
	public GameObject handleCurrentResearch;
	public GameObject sliderCutResearchNext;
	public GameObject sliderLevelRoot;
	/// <summary>
	/// Colour of the level slider image taken in Start, so showResearchDetails can restore it after
	/// a maxed research has tinted it.
	/// </summary>
	private Color normalSliderColor;
	
	public Slider focusResearchLevelSliderFinish;
	public Slider focusResearchNextLevelSliderFinish;
	public GameObject handleCurrentResearchFinish;
	public GameObject sliderCutResearchNextFinish;
	public GameObject sliderLevelRootFinish;
	public DisplayTimeLeft textTimer;
	
	public GameObject effectivenessRoot;
	public Text currentEffectiveness;
	public Text nextLevelEffectiveness;
	public Text maxLevelEffectiveness;
	public Text minLevelEffectiveness;
	public Slider sliderCurrent;
	public Slider sliderNext;
	public GameObject sliderCutMaximumReached;
	public GameObject sliderPinMaximumReached;
	public Text effectivenessTitleLabel;
	public Image currentSliderImage;

	public Text goldCost;
	public Text manaCost;
	public Text energyCost;
	public Text instantBuyCost;
	public Text instantBuyBoatCost;
	public Text boostCost;
	public Text errorMessage;
	public Text errorMessageFinished;
	public Text warningMessage;

	public GameObject startButton;
	public GameObject instantBuyButton;
	public GameObject startBoatButton;
	public GameObject instantBuyBoatButton;
	public GameObject boostButton;
	public GameObject cancelButton;
	public GameObject closeButton;
	public GameObject upgradeButton;
	public GameObject infoButton;

	public GameObject detailsObject;
	public GameObject finishObject;

	public GameObject rayUpgrade;

	public Affectable affectable;
	public ResearchButton selectedResearch;
	/// <summary>
	/// Id of the last research reported complete by onResearchComplete; waitEndResearch clears it
	/// and polls it to learn when its request has finished.
	/// </summary>
	private string lastResComplete = string.Empty;
	public GameObject constructSound;

	/// <summary>
	/// One entry per research button built in Start, in research order; lookups by research id or
	/// ship type search this list.
	/// </summary>
	private List<ResearchButton> buttonInstance;

	/// <summary>
	/// Set while waitEndResearch polls for a completion; while it is set the boost and cancel
	/// buttons stay hidden and upgradeUI does nothing.
	/// </summary>
	private bool waitForEndResearch = false;
	/// <summary>
	/// Set by onCancelResearchAsked and cleared by onResearchCanceled, so the buttons stay hidden
	/// between the cancel request and its answer.
	/// </summary>
	private bool waitForCancel = false;
	/// <summary>
	/// Set after a ship is ordered and cleared by onShipCreated; while it is set the harbour shows
	/// the waiting message instead of launch buttons.
	/// </summary>
	private bool waitingTheBoat = false;
	private GameObject currentInstAnimBoat;
	public GameObject animObject;

	/// <summary>
	/// Set by close so that any launch, finish or instant buy click landing after the popup starts
	/// hiding returns early.
	/// </summary>
	private bool isClosing = false;
	// Use this for initialization
	void Start () {
		// Nothing is built without an affectable, and the event handlers are then never
		// subscribed.
		if (affectable != null) {

			buildingName.text = GameLocalization.instance.Get ("Research_" + affectable.buildingId + "_Title");
			buildingLevel.text = GameLocalization.instance.Get ("level") + " " + affectable.buildingInfos.level;
			normalSliderColor = focusResearchLevelImage.color;

			// The type field is a string, so each enum value is turned into its name before
			// comparing. Researches come first and boat production entries after them, then the
			// sort orders all of them by the building level they require.
			List<Research> buildings = affectable.buildingResearches.FindAll (r => r.type == Research.researchType.research + string.Empty);
			buildings.AddRange (affectable.buildingResearches.FindAll (r => r.type == Research.researchType.boatProduction + string.Empty));

			buildings.Sort (delegate(Research r1, Research r2) {
				return r1.buildingLevel.CompareTo(r2.buildingLevel);	
			});

			List<GameObject> panels = new List<GameObject> ();

			// Ten panels, one per building level. A research with buildingLevel n goes into
			// panels[n - 1], so buildingLevel must be between 1 and 10.
			for (int i = 0; i < 10; i++) {
				GameObject tmpPanel = (GameObject)Instantiate (defaultPanel);
				tmpPanel.transform.SetParent (researchListRoot.transform);
				tmpPanel.transform.localScale = Vector3.one;
				tmpPanel.transform.localPosition = Vector3.zero;
				tmpPanel.transform.SetAsLastSibling ();
				panels.Add (tmpPanel);



				PanelResearch panelResearch = tmpPanel.GetComponent<PanelResearch>();
				// Panels above the building's current level get an overlay showing the level
				// required, e.g. with a level 3 building, panels 4 to 10 show "level 4" to "level
				// 10".
				if(i+1>Player.instance.getBuilding(affectable.buildingId).level){

					panelResearch.levelRequiredPanel.SetActive(true);
					panelResearch.levelReqiuredText.text = GameLocalization.instance.Get ("level")+" "+(i+1).ToString();

				}



			}

			if (affectable.buildingId == "laboratory") {
				// The laboratory also shows a display-only ship button at the front of each panel:
				// panel i gets ship type i + 1, with false as the last argument, where harbour
				// ship buttons pass true.
				for (int i = 0; i < 10; i++) {
					GameObject button2 = (GameObject)Instantiate (defaultResearchObject);
					button2.GetComponent<ResearchButton> ().init3DBoat (((Ship.ShipType)(i + 1)).ToString (), i + 1, false);
					button2.transform.SetParent (panels [i].transform);
					button2.transform.localScale = Vector3.one;
					button2.transform.localPosition = Vector3.zero;
					button2.GetComponent<ScrollRectOptimizer> ().scrollRect = scrollRect;
					button2.transform.SetSiblingIndex (0);
				} 
			}

			if (affectable.buildingId == "harbour") {
				Events.instance.ShipCreatedEvent += onShipCreated;

				// For the harbour, the startButton field is swapped for the boat start button, so
				// every later startButton call in this class acts on startBoatButton.
				startButton.SetActive (false);
				startButton = startBoatButton;
			} else {
				startBoatButton.SetActive (false);
			}

			buttonInstance = new List<ResearchButton> ();

			foreach (Research r in buildings) {
				
				GameObject button = (GameObject)Instantiate (r.type == Research.researchType.boatProduction + string.Empty ? harbourResearchObject : defaultResearchObject);
				button.transform.SetParent (panels [r.buildingLevel - 1].transform);
				button.transform.localScale = Vector3.one;
				button.transform.localPosition = Vector3.zero;
				button.GetComponent<ScrollRectOptimizer> ().scrollRect = scrollRect;

				ResearchButton researchButton = button.GetComponent<ResearchButton> ();

				// Boat production buttons use the ship type whose number equals the required
				// building level. They need the research assigned directly and a cast to
				// ResearchButtonShip to set their type.
				if (r.type == Research.researchType.boatProduction + string.Empty) {
					researchButton.init3DBoat (((Ship.ShipType)r.buildingLevel).ToString (), r.buildingLevel, true);
					researchButton.research = r;
					((ResearchButtonShip)researchButton).type = ((Ship.ShipType)r.buildingLevel);
				} else {
					researchButton.initResearchDisplay (r);
				}

				// Prices are cached on the button; showResearchDetails reads them for the cost
				// labels, and onResearchComplete refreshes them when a level is gained.
				researchButton.goldPrice = r.price.getGoldPrice (r);
				researchButton.manaPrice = r.price.getManaPrice (r);
				researchButton.energyPrice = r.price.getEnergyPrice (r);

				buttonInstance.Add (researchButton);
			}

			// Runs only after every button exists, so each sibling index applies within a complete
			// panel. Buttons that get the same index displace the ones placed earlier in this
			// loop.
			foreach (ResearchButton researchButton in buttonInstance) {
				researchButton.transform.SetSiblingIndex (sortResearchByType (researchButton.research));
			}

			// Moved to the end after sorting so that the level overlay draws on top of the panel's
			// buttons.
			foreach (GameObject panel in panels) {
				panel.GetComponent<PanelResearch> ().levelRequiredPanel.transform.SetAsLastSibling ();
			}

			detailsObject.SetActive (false);
			finishObject.SetActive (false);

			// If the building is already researching, the popup opens on the finish view.
			// Otherwise neither view shows until a button is clicked.
			if (!affectable.isCurrentResearchEmpty ()) {
				finishObject.SetActive (true);
				showCurrentResearchFinish (affectable.currentResearch);
			} else {
				showRayUpdate (true);
			}

			TutorialManager.instance.validActionTuto (affectable.buildingId.Contains ("harbour"), TutoIslandRoutine.ValidStepAction.HARBOUROPENED);

			// These subscriptions are matched in OnDestroy; a handler left subscribed would run
			// against a destroyed popup.
			Events.instance.CompleteResearchGrantedEvent += onResearchComplete;
			Events.instance.CancelResearchRequestEvent += onCancelResearchAsked;
			Events.instance.CancelResearchGrantedEvent += onResearchCanceled;
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy() {
		Events.instance.CompleteResearchGrantedEvent -= onResearchComplete;
		Events.instance.CancelResearchGrantedEvent -= onResearchCanceled;
		Events.instance.CancelResearchRequestEvent -= onCancelResearchAsked;
		Events.instance.ShipCreatedEvent -= onShipCreated;
	}

	/// <summary>
	/// Shows the upgrade ray only when the town hall research is at level 2 or more, the building's
	/// own research (the one whose id equals buildingId) is below level 10, and gold and mana cover
	/// its price. A true request that fails these checks leaves rayUpgrade as it was; only a false
	/// request, or a town hall below level 2, hides it.
	/// </summary>
	public void showRayUpdate(bool show){
		
		Research townHall = Player.instance.getResearch("townHall");
		if(townHall.researchLevel<2){
			show = false;
		}
		
		
		if(show){
			Research research = affectable.buildingResearches.Find(r => r.id == affectable.buildingId);
			int goldPrice = (int)(research.price.getGoldPrice (research));
			int manaPrice = (int)(research.price.getManaPrice (research));
			if(research != null && research.researchLevel < 10 && TipPopupReceiver.instance.isEnoughResources(goldPrice, manaPrice, 0)){
				rayUpgrade.SetActive(true); 
			}
		}else{
			rayUpgrade.SetActive(false);
		}

		
	}
	
	/// <summary>
	/// On a research completion, the matching button is redrawn with its new level and prices, and
	/// the details view is refreshed if that button is selected. Recording the id in
	/// lastResComplete is what releases waitEndResearch. A level-up of this building itself closes
	/// the popup instead.
	/// </summary>
	void onResearchComplete(Research res) {
		if (affectable != null) {

			if (res.type == Research.researchType.research + string.Empty) {

				foreach (ResearchButton researchButton in buttonInstance) {
					if (researchButton.research.id.Equals (res.id)) {
						researchButton.initResearchDisplay (res);
						researchButton.goldPrice = res.price.getGoldPrice (res);
						researchButton.manaPrice = res.price.getManaPrice (res);
						researchButton.energyPrice = res.price.getEnergyPrice (res);

						if (selectedResearch.research.id == researchButton.research.id) {
							showResearchDetails (researchButton);
						}

						lastResComplete = res.id;

						showRayUpdate(true);
					}
				}

			} else if (res.type == Research.researchType.buildingLevel + string.Empty && res.id.Equals (affectable.buildingId)) {
				close(); // building level up
			}

		}
	}

	/// <summary>
	/// Clears the pending cancel and redraws the selected research if it is the one cancelled.
	/// showResearchDetails then calls activeLaunchButtonOrNot, which restores the buttons.
	/// </summary>
	void onResearchCanceled(Research res) {
		if (affectable != null) {
			waitForCancel = false;

			if (selectedResearch != null && res.id == selectedResearch.research.id) {
				showResearchDetails(selectedResearch);
			}
			
			showRayUpdate(true);
		}
	}

	public void showResearchOnStartup(string researchName) {
		StartCoroutine(showResearchOnStartupRoutine(researchName));
	}

	/// <summary>
	/// The two single-frame waits give Start time to run first, since showResearch iterates
	/// buttonInstance, which Start creates.
	/// </summary>
	IEnumerator showResearchOnStartupRoutine(string researchName) {
		yield return 0;								// one frame to make things ready
		yield return 0;								// one frame to make things ready
		showResearch(researchName);		// show the screen
	}

	void showResearch(string researchName) {
		foreach (ResearchButton researchButton in buttonInstance) {
			if (researchButton.research.id == researchName) {
				showResearchDetails(researchButton);
				if (scrollRect != null) {
					ScrollRect scroll = scrollRect.GetComponent<ScrollRect>();
					if (scroll != null && scroll.content.childCount > 1) {
						// Scrolls to the button's panel as its sibling index over child count plus
						// one, e.g. panel index 3 of 10 children gives 3 / 11 ≈ 0.27.
						scroll.horizontalNormalizedPosition = researchButton.transform.parent.GetSiblingIndex() / ((float) scroll.content.childCount+1);
					}
				}
				break;
			}
		}
	}

	// ouverture de l'interface de détails
	public void showResearchDetails (ResearchButton researchButton) {

		// Selecting the research that is currently running shows the finish view; any other
		// research shows the details view.
		if (!affectable.isCurrentResearchEmpty () && affectable.currentResearch.id.Equals (researchButton.research.id)) {

			finishObject.SetActive (true);
			detailsObject.SetActive (false);
			showCurrentResearchFinish (affectable.currentResearch);
		} else {
			detailsObject.SetActive (true);
			finishObject.SetActive (false);

			if (selectedResearch != null) {
				selectedResearch.selectedImage.enabled = false;
			}

			selectedResearch = researchButton;
			selectedResearch.selectedImage.enabled = true;
			
			focusResearchIcon.sprite = GUIContentManager.instance.getAllResearchSprite (researchButton.research.id);
			focusReasearchDescription.text = GameLocalization.instance.Get ("Research_" + researchButton.research.id + "_Desc");
			focusReasearchTitle.text = GameLocalization.instance.Get ("Research_" + researchButton.research.id + "_Title");
			
			float effectBase = researchEffectManager.getResearchEffectivenessBase (researchButton.research.id.ToString());
			float effectBonus = researchEffectManager.getResearchEffectivenessBonus (researchButton.research.id.ToString());

			// Effectiveness at the current level, the next level and level 10. Level 10 sets the
			// slider's upper end, and the lower end is fixed at 0.
			float current = getRoundedValueForCalculetedResearch(researchButton.research.researchLevel, effectBase, effectBonus);
			float next = getRoundedValueForCalculetedResearch(researchButton.research.researchLevel + 1, effectBase, effectBonus);

			float min = 0;
			float max = getRoundedValueForCalculetedResearch(10, effectBase, effectBonus);

			bool percent = researchEffectManager.isResearchEffectivenessPercent(researchButton.research.id.ToString());

			// A base of -1 marks a research without a formula; its values then come from the
			// player's effectivenessDisplay table instead. If no entry exists, effectBase stays -1
			// and the effectiveness block is hidden below.
			if (effectBase == -1f) {//Exception
				ResearchEffectivenessDisplay ret = Player.instance.effectivenessDisplay.Find(c => c.id == researchButton.research.id.ToString());
				if(ret != null) {
					effectBase = 0;
					effectBonus = 0;
					current = ret.getValueForLevelRounded(researchButton.research.researchLevel);
					next = ret.getValueForLevelRounded(researchButton.research.researchLevel + 1);
					min = 0;
					max = ret.getValueForLevelRounded(10);
					percent = ret.isPercent;
	                // Percent values from the table are stored as fractions and scaled for
	                // display, e.g. 0.15 becomes 15 and is labelled "15%".
	                if (percent) {
	                    current *= 100;
	                    next *= 100;
	                    min *= 100;
	                    max *= 100;
	                }
				}
			}

			if(effectBase != -1f) {
				effectivenessRoot.SetActive(true);
				bool isLevelMin = researchButton.research.researchLevel == 0;
				bool isLevelMax = researchButton.research.researchLevel == 10;

				// With min at 0 this is current / max, e.g. 12 of 30 fills the current slider to
				// 0.4.
				float ratio = (current - min) / (max - min);

				maxLevelEffectiveness.text = ""+max; 
				minLevelEffectiveness.text = "0";
				currentSliderImage.color = currentEffectiveness.color;



				// At level 0 there is no current value, so only the next-level slider and its
				// label are shown.
				if(isLevelMin) {
					sliderCurrent.gameObject.SetActive(false);
					sliderCurrent.handleRect.gameObject.SetActive(false);
					sliderNext.gameObject.SetActive(true);
					sliderNext.handleRect.gameObject.SetActive(true);
					
					sliderPinMaximumReached.SetActive(true);
					sliderCutMaximumReached.SetActive(true);
					
					sliderCurrent.value = 0;
					sliderNext.value = (next - min) / (max - min);
					
					currentEffectiveness.text = "";
					nextLevelEffectiveness.text = "" + next.ToString("0.#");
				} else if(isLevelMax) {
					sliderCurrent.gameObject.SetActive(true);
					sliderNext.gameObject.SetActive(false);
					
					sliderPinMaximumReached.SetActive(false);
					sliderCutMaximumReached.SetActive(false);
					
					sliderCurrent.handleRect.gameObject.SetActive(false);
					sliderCurrent.value = 1;
					sliderNext.value = 1;
					
					currentEffectiveness.text = (string.Empty);
					nextLevelEffectiveness.text = current.ToString("0.#");
					currentSliderImage.color = nextLevelEffectiveness.color;
				} else {
					sliderCurrent.gameObject.SetActive(true);
					sliderCurrent.handleRect.gameObject.SetActive(true);
					sliderNext.gameObject.SetActive(true);
					sliderNext.handleRect.gameObject.SetActive(true);

					sliderPinMaximumReached.SetActive(true);
					// The next-level cut marker hides from level 9, where the next step reaches
					// the end of the slider.
					sliderCutMaximumReached.SetActive(researchButton.research.researchLevel < 9);

					currentEffectiveness.text = "" + current.ToString("0.#");
					nextLevelEffectiveness.text = "" + next.ToString("0.#");
					sliderCurrent.value = ratio;
					sliderNext.value = (next - min) / (max - min);
				}
				
				string res = "Research_" + researchButton.research.id + "_Effectiveness";
				
				effectivenessTitleLabel.text = GameLocalization.instance.Get(res);
				// A lookup that comes back equal to its key is treated as missing, and the generic
				// "Effectiveness" title is used.
				if(effectivenessTitleLabel.text == res) {
					effectivenessTitleLabel.text = GameLocalization.instance.Get("Effectiveness");
				}

				if(percent) {
					maxLevelEffectiveness.text += "%";
					minLevelEffectiveness.text += "%";
					nextLevelEffectiveness.text += "%";
					if(!isLevelMax && !isLevelMin)
					currentEffectiveness.text += "%";
				}

				minLevelEffectiveness.text = string.Empty;

				// From level 9 the max label is cleared and the next-level label is anchored by
				// its right edge (pivot x 1) so it stays inside the bar. Below that a pivot of
				// 0.15 places it near the value.
				if(researchButton.research.researchLevel >= 9){
					maxLevelEffectiveness.text = string.Empty;
					nextLevelEffectiveness.rectTransform.pivot = new Vector2 (1f, 1f);
					nextLevelEffectiveness.rectTransform.localPosition = new Vector3 (0, nextLevelEffectiveness.rectTransform.localPosition.y, nextLevelEffectiveness.rectTransform.localPosition.z);
				}else{
					nextLevelEffectiveness.rectTransform.pivot = new Vector2 (0.15f, 1f);
					nextLevelEffectiveness.rectTransform.localPosition = new Vector3 (0, nextLevelEffectiveness.rectTransform.localPosition.y, nextLevelEffectiveness.rectTransform.localPosition.z);
				}

			} else {
				effectivenessRoot.SetActive(false);
			}

			// Ship production buttons have no effectiveness or level bar, so both blocks are
			// hidden whatever was set above.
			if (researchButton.research.type == Research.researchType.boatProduction+"") {
				effectivenessRoot.SetActive(false);
				sliderLevelRoot.SetActive(false);
			}

			focusResearchNextLevelSlider.gameObject.SetActive(true);
			focusResearchNextLevelSlider.handleRect.gameObject.SetActive(true);
			handleCurrentResearch.SetActive(true);

			// Below max level, the label shows the level about to be researched (current + 1), and
			// the two sliders show the current and next levels.
			if (researchButton.research.researchLevel < researchButton.research.maxLevel) {
				
				focusReasearchLevel.text =(researchButton.research.researchLevel + 1)+(string.Empty);
				if (researchButton.research.researchLevel == 0){
					focusResearchLevelSlider.gameObject.SetActive(false);
					focusResearchLevelSlider.handleRect.gameObject.SetActive(false);
				} else {
					focusResearchLevelSlider.gameObject.SetActive(true);
					focusResearchLevelSlider.handleRect.gameObject.SetActive(true);
					focusResearchLevelSlider.value = researchButton.research.researchLevel;
				}
				focusResearchNextLevelSlider.value = researchButton.research.researchLevel + 1;
				
				sliderCutResearchNext.SetActive (researchButton.research.researchLevel < 9);
				
				goldCost.text = PriceShortener.shortenPrice (researchButton.goldPrice, true);
				manaCost.text = PriceShortener.shortenPrice (researchButton.manaPrice, true);
				energyCost.text = TimeFormatter.formatTimeTruncatedResearch (researchButton.energyPrice, true, true, true, true);

				// Formats the diamond cost in groups of three separated by spaces, e.g. 12500
				// becomes "12 500". Trim removes spaces left where the leading groups have no
				// digits.
				instantBuyCost.text = GameUtils.calcTotalResearchValue(researchButton.research).ToString("### ### ###").Trim(' ');
				instantBuyBoatCost.text = instantBuyCost.text;

				focusResearchLevelImage.color = normalSliderColor;

			} else {
				focusReasearchLevel.text = "";
				focusResearchLevelSlider.value = researchButton.research.researchLevel;
				
				focusResearchLevelSlider.gameObject.SetActive(true);
				focusResearchLevelSlider.handleRect.gameObject.SetActive(false);
				focusResearchNextLevelSlider.gameObject.SetActive(false);
				focusResearchNextLevelSlider.handleRect.gameObject.SetActive(false);
				handleCurrentResearch.SetActive(false);
				
				focusResearchLevelImage.color = nextLevelEffectiveness.color;
				
				goldCost.text = "-";
				manaCost.text = "-";
				energyCost.text = "-";



				
			}

			// When visiting a friend, no costs are shown.
			if (SocialManager.instance.isVisitingFriend) {
				goldCost.text = string.Empty;
				manaCost.text = string.Empty;
				energyCost.text = string.Empty;
			}

			
			// Once per player, outside the tutorial, a hint to upgrade appears when the selected
			// research needs a higher building level.
			if (!SocialManager.instance.isVisitingFriend && selectedResearch.research.buildingLevel > affectable.buildingInfos.level
			    && !TutorialManager.instance.isInTutorial ()) {
				TipPopupReceiver.instance.helpPapyIfFirstTime (TutorialManager.NPCDisplay.OLD_MESSAGEDOIGT, "WannaUpgrade", 1, true, false);
			}
			
			
			activeLaunchButtonOrNot ();
		}

	}

	/// <summary>
	/// Fills the finish view for the running research and moves the selection highlight to its
	/// button. The button can be absent from buttonInstance, in which case nothing is highlighted.
	/// </summary>
	public void showCurrentResearchFinish(Research currentResearch) {
		focusResearchIconFinish.sprite = GUIContentManager.instance.getAllResearchSprite (currentResearch.id);
		focusReasearchTitleFinish.text = GameLocalization.instance.Get ("Research_" + currentResearch.id + "_Title");

		if (selectedResearch != null) {
			selectedResearch.selectedImage.enabled = false;
		}
		
		selectedResearch = buttonInstance.Find(c=>c != null && c.research.id.Equals(currentResearch.id));
		if (selectedResearch != null) {
			selectedResearch.selectedImage.enabled = true;
		}
		
		focusResearchNextLevelSliderFinish.gameObject.SetActive(true);
		focusResearchNextLevelSliderFinish.handleRect.gameObject.SetActive(true);
		handleCurrentResearchFinish.SetActive(true);
		
		if (currentResearch.researchLevel < currentResearch.maxLevel) {
			focusReasearchLevelFinish.text = (currentResearch.researchLevel + 1)+(string.Empty);
			if (currentResearch.researchLevel == 0){
				focusResearchLevelSliderFinish.gameObject.SetActive(false);
				focusResearchLevelSliderFinish.handleRect.gameObject.SetActive(false);
			} else {

				focusResearchLevelSliderFinish.gameObject.SetActive(true);
				focusResearchLevelSliderFinish.handleRect.gameObject.SetActive(true);
				focusResearchLevelSliderFinish.value = currentResearch.researchLevel;
			}
			focusResearchNextLevelSliderFinish.value = currentResearch.researchLevel + 1;
			
			
			sliderCutResearchNextFinish.SetActive (currentResearch.researchLevel < 9);

		}
		// The boost cost uses the same space-grouped format as the instant buy cost.
		boostCost.text = GameUtils.calcCostForFinish(affectable).ToString("### ### ###").Trim(' ');
		// Time left = remaining fraction × energy price ÷ assigned workers, with workers clamped
		// to at least 1 and at most the building's maximum. E.g. progress 30 of 100, energy 600
		// and 2 workers give 0.7 × 600 ÷ 2 = 210.
		textTimer.timeStart = (1f - affectable.currentProgress / affectable.maxProgress) * (affectable.currentResearch.price.getEnergyPrice (affectable.currentResearch) / Mathf.Clamp (affectable.affected.Count, 1f, affectable.buildingInfos.maxAffectablePeasants));
		// The second argument is whether any worker is assigned.
		textTimer.init (false, affectable.affected.Count > 0);
		textTimer.callbackObject = gameObject;

		errorMessageFinished.text = string.Empty;

		// While visiting a friend or waiting for a completion, boost and cancel are hidden. The
		// "Posting" message appears only when a request is pending.
		if (SocialManager.instance.isVisitingFriend || waitForEndResearch) {
			boostButton.SetActive(false);
			cancelButton.SetActive(false);
			
			if (waitForEndResearch || waitForCancel) {
				errorMessageFinished.text = GameLocalization.instance.Get ("Posting");
			}
		}
	}

	/// <summary>
	/// Hides the finish view when the timer runs out; textTimer is given this object as its
	/// callbackObject above.
	/// </summary>
	public void timerFinished() {
		finishObject.SetActive (false);
	}

	public void close () {

		// Setting isClosing blocks any further action clicks while the popup is hiding.
		GUIManager.instance.hideUIElement (gameObject.name, false, false);
		isClosing = true;

		TutorialManager.instance.closeArrowTuto ();

	}

	public void showInfos() {
		GameObject infoGameObject = GUIManager.instance.displayUIElement ("InfosPopup", true, true);
		InfosPopup infos = infoGameObject.GetComponent<InfosPopup> ();
		infos.init (GUIContentManager.instance.getBuildingSprite (affectable.buildingId), GameLocalization.instance.Get ("Research_" + affectable.buildingId + "_Title"),
		            GameLocalization.instance.Get ("Research_" + affectable.buildingId + "_LongDesc"));

	}

	public void upgradeUI() {
		// Blocked while a completion or a cancel is pending.
		if (!waitForEndResearch && !waitForCancel) {
			affectable.displayUpgradeBuilding(string.Empty);
		}
	}

	public void cancelResearch() {
		if (affectable != null) {
			affectable.cancel (string.Empty);
		}
	}

	/// <summary>
	/// The cancel request event is global, so only requests for this popup's affectable are
	/// handled. Those requests hide every action button until onResearchCanceled arrives.
	/// </summary>
	public void onCancelResearchAsked(Affectable target) {
		if (affectable != null && affectable == target) {

			waitForCancel = true;
			errorMessage.text = GameLocalization.instance.Get ("Posting");
			errorMessageFinished.text = GameLocalization.instance.Get ("Posting");
			startButton.SetActive (false);
			instantBuyButton.SetActive (false);
			boostButton.SetActive (false);
			cancelButton.SetActive (false);
		}
	}

	/// <summary>
	/// Finishes at once without the confirmation popup, through finishResearch.
	/// </summary>
	public void callBoostPopup() {

		finishResearch ();

	}
	/// <summary>
	/// Opens a diamond price confirmation. The popup is given this object and the method name
	/// confirmBoost to call on acceptance.
	/// </summary>
	public void callBoostQuestion() {
		GameObject instance = GUIManager.instance.displayUIElement ("ConfirmPricePopup", true, true);
		
		ConfirmPricePopup popup = instance.GetComponent<ConfirmPricePopup> ();
		
		popup.confirmationTitle = GameLocalization.instance.Get ("Warning");
		popup.confirmationMessage = GameLocalization.instance.Get ("Confirm_FinishResearch_Msg");
		popup.confirmationQuestion = GameLocalization.instance.Get ("Confirm_FinishResearch_Question");
		popup.cost = GameUtils.calcCostForFinish(affectable);
		popup.resource = "diamond";
		popup.methodName = "confirmBoost";
		popup.reciever = gameObject;
	}

	/// <summary>
	/// Sends the same boost request as finishResearch but does not start waitEndResearch, so the
	/// buttons are not locked while it is processed.
	/// </summary>
	public void confirmBoost() {

		int finishDiamondCost = GameUtils.calcCostForFinish(affectable);

		if (TipPopupReceiver.instance.isEnoughResources (0, 0, finishDiamondCost)) {
			Events.instance.FireBoostProdRequestEvent (affectable, 1f, finishDiamondCost);
		} else {
			TipPopupReceiver.instance.displayResourceMissing (0, 0, finishDiamondCost, null, null, false);
		}

	}

	/// <summary>
	/// Passing 1 to activeLaunchButtonOrNot makes the fleet count as full when one slot or fewer
	/// remains. The ship button is found by comparing its ship type name, taken from the required
	/// building level, with boatType regardless of case.
	/// </summary>
	public void onShipCreated(string boatType) {
		waitingTheBoat = false;
		PlayerInfoUI.instance.checkNotificationBoat(true);
		activeLaunchButtonOrNot(1);

		ResearchButton boatResBtn = buttonInstance.Find(c=>((Ship.ShipType)c.research.buildingLevel).ToString().ToLower().Equals(boatType.ToLower()));

		if(boatResBtn != null){
			// The animation is a clone of animObject at the same place and parent, holding a copy
			// of the button's 3D ship. It starts at zero scale before being activated.
			GameObject animBoat = (GameObject)Instantiate (animObject, animObject.transform.position, animObject.transform.rotation);
			animBoat.transform.SetParent (animObject.transform.parent);

			GameObject p = (GameObject)Instantiate (boatResBtn.ship3DRoot, animObject.transform.position, boatResBtn.ship3DRoot.transform.rotation);
			p.transform.SetParent (animBoat.transform);
			p.transform.localPosition = Vector3.zero;

			animBoat.transform.localScale = Vector3.zero;
			animBoat.SetActive (true);
		}
	}


	/// <summary>
	/// Checks run in order: closing, then building level (which opens the upgrade screen instead),
	/// then a running research (which offers to finish it), then gold and mana.
	/// </summary>
	public void launchResearch() {	
		if (isClosing) {
			return;
		}

		if (selectedResearch.research.buildingLevel > affectable.buildingInfos.level) {

			upgradeUI();

			return;
		}

		if (!affectable.isCurrentResearchEmpty ()) {
			
			callBoostQuestion ();
			
		} else {
			if (TipPopupReceiver.instance.isEnoughResources ((int)selectedResearch.research.price.getGoldPrice(selectedResearch.research),
			                                                 (int)selectedResearch.research.price.getManaPrice(selectedResearch.research), 0)) {
				if (affectable.buildingId == "harbour") {
					// A full fleet launches nothing; the activeLaunchButtonOrNot call below then
					// shows the "maxShip" message.
					if (!isFleetFull()) {
						
						// Tutorial hooks for early campaign levels while the player has fewer than
						// four ships.
						if(Player.instance.userData.maxCampainLevel == 2 && Player.instance.ships.Count < 4){
							TutorialManager.instance.closeMissionArrow ("harbour");
						}
						if(Player.instance.userData.maxCampainLevel < 11 && Player.instance.ships.Count < 4){
							TutorialManager.instance.askForTutoHarbor ();
						}

						TipPopupReceiver.instance.playSoundOnNew (selectedResearch.research.id.ToLower());
						affectable.launchResearch (selectedResearch.research);

						// Locks the harbour buttons until onShipCreated clears this flag.
						waitingTheBoat = true;
					}
					
					activeLaunchButtonOrNot();
				} else {

					// Tutorial step for the first backpack research while the town hall is at
					// level 1.
					if (selectedResearch.research.id.Equals ("backpack") && selectedResearch.research.researchLevel <= 0 && Player.instance.getResearch ("townHall").researchLevel == 1
					    && !SocialManager.instance.isVisitingFriend) {
						
						TutorialManager.instance.closeMissionArrow ("townHall");
						TutorialManager.instance.askForWorkers ();	
						
					}
					Instantiate (constructSound);
					affectable.launchResearch (selectedResearch.research);
					// Non-harbour launches close the popup right away and hide the upgrade ray.
					close ();
					showRayUpdate(false);
				}
			} else {

				// In the harbour, a shortage is shown as the "notEnoughResources" warning by
				// activeLaunchButtonOrNot rather than as a popup.
				if(affectable.buildingId == "harbour"){
					activeLaunchButtonOrNot();
				}else{
					TipPopupReceiver.instance.displayResourceMissing ((int)selectedResearch.research.price.getGoldPrice(selectedResearch.research), (int)selectedResearch.research.price.getManaPrice(selectedResearch.research), 0, affectable, selectedResearch.research, affectable.buildingId == "harbour");
				}

				
			}
		}
	}

	/// <summary>
	/// Pays diamonds to complete the running research and then locks the buttons until a completion
	/// event arrives.
	/// </summary>
	public void finishResearch() {
		if (isClosing) {
			return;
		}

		int finishDiamondCost = GameUtils.calcCostForFinish(affectable);
		if (TipPopupReceiver.instance.isEnoughResources (0, 0, finishDiamondCost)) {
			
			Events.instance.FireBoostProdRequestEvent (affectable, 1f, finishDiamondCost);
			StartCoroutine (waitEndResearch (true));
		} else {
			TipPopupReceiver.instance.displayResourceMissing (0, 0, finishDiamondCost, null, null, false);
		}


	}

	public void instantBuyResearch() {
		if (isClosing) {
			return;
		}

		if (selectedResearch.research.buildingLevel > affectable.buildingInfos.level) {
			
			upgradeUI();
			
			return;
		}
		
		if (!affectable.isCurrentResearchEmpty ()) {
			callBoostQuestion ();
		} else {
			// Instant buy is priced in diamonds from the research's full value, the same figure
			// shown in instantBuyCost.
			int instantBuyCost = GameUtils.calcTotalResearchValue(selectedResearch.research);
			if (TipPopupReceiver.instance.isEnoughResources (0, 0, instantBuyCost)) {
				
				ServerManager.instance.sendInstantBuyResearch (selectedResearch.research.id, affectable.buildingId, instantBuyCost);
				
				if(selectedResearch.research.id == "backpack" && selectedResearch.research.researchLevel == 0){
					TutorialManager.instance.closeArrowTuto(); 
					TutorialManager.instance.closeMissionArrow("townHall");
				}
				
				// In the harbour, the purchase ends with onShipCreated, so it waits on
				// waitingTheBoat; other buildings wait for the research completion.
				if(affectable.buildingId == "harbour"){
					
					waitingTheBoat = true;
					
					TipPopupReceiver.instance.playSoundOnNew (selectedResearch.research.id.ToLower());
					
					activeLaunchButtonOrNot();
					
				}else{
					StartCoroutine (waitEndResearch (false));
				}
				
			} else {
				TipPopupReceiver.instance.displayResourceMissing (0, 0, instantBuyCost, null, null, false);
			}
		}
	}

	/// <summary>
	/// Hides the action buttons and shows "Posting" until onResearchComplete reports the expected
	/// research. With finish true, that is the running research, or any research when none is
	/// running; otherwise it is the selected one.
	/// </summary>
	IEnumerator waitEndResearch(bool finish = false) {

		waitForEndResearch = true;
		errorMessage.text = GameLocalization.instance.Get ("Posting");
		errorMessageFinished.text = GameLocalization.instance.Get ("Posting");
		startButton.SetActive (false);
		instantBuyButton.SetActive (false);
		boostButton.SetActive (false);
		cancelButton.SetActive (false);

		string researchToComplete = finish ? affectable.currentResearch == null ? 
			"AnyResearch" : affectable.currentResearch.id : selectedResearch.research.id;
		// Cleared so that only a completion arriving after this point ends the wait.
		lastResComplete = string.Empty;
		
		if (researchToComplete == "AnyResearch") {
			// Polled once per frame. Only onResearchComplete sets lastResComplete, and only for
			// researches of type research.
			while (string.IsNullOrEmpty(lastResComplete)) {
				yield return 0;
			}
		} else {
			while (!lastResComplete.Equals (researchToComplete)) {
				yield return 0;
			}
		}
		
		waitForEndResearch = false;
		activeLaunchButtonOrNot();
	}

	/// <summary>
	/// Recomputes the action buttons. Visiting a friend hides them all. In the harbour, a full
	/// fleet, a pending ship or a lack of resources hides start. Any pending request or max level
	/// also hides it. fleetDecal is passed to isFleetFull as the number of slots that must remain.
	/// </summary>
	void activeLaunchButtonOrNot(int fleetDecal = 0) {
		errorMessage.text = string.Empty;
		warningMessage.text = string.Empty;

		bool hasQuantityIssue = false;

		if (SocialManager.instance.isVisitingFriend) {
			startButton.SetActive(false);
			instantBuyButton.SetActive (false);
			return;
		} else {
			startButton.SetActive(true);
		}

		if (affectable.buildingId == "harbour") {
			
			if (isFleetFull(fleetDecal)) {
				errorMessage.text = GameLocalization.instance.Get ("maxShip");
				startButton.SetActive(false);
			} else if(waitingTheBoat) {
				errorMessage.text = GameLocalization.instance.Get ("waitingBoat");
				startButton.SetActive(false);
				instantBuyBoatButton.SetActive(false);
			} else if(selectedResearch != null && !TipPopupReceiver.instance.isEnoughResources((int)selectedResearch.research.price.getGoldPrice(selectedResearch.research), (int)selectedResearch.research.price.getManaPrice(selectedResearch.research), 0)) {
				warningMessage.text = GameLocalization.instance.Get("notEnoughResources");
				startButton.SetActive(false);
				hasQuantityIssue = true;
			}
		}
		if (waitForEndResearch || waitForCancel) {

			startButton.SetActive (false);
			errorMessage.text = GameLocalization.instance.Get ("Posting");
		}

		if(selectedResearch != null && selectedResearch.research.researchLevel >= selectedResearch.research.maxLevel) {
			startButton.SetActive (false);
		}

		// Instant buy follows the start button, except in the harbour, where the boat's own
		// instant buy button is shown only when resources are short and no ship is pending.
		instantBuyButton.SetActive (startButton.activeSelf);
		if (affectable.buildingId == "harbour") {
			instantBuyButton.SetActive (false);	
		}
		if (hasQuantityIssue) {
			instantBuyBoatButton.SetActive (!waitingTheBoat);	
		}
	}

	/// <summary>
	/// Effect at a level is base × bonus^(level − 1), with the exponent clamped at 0, so levels 0
	/// and 1 both give base. The rounded value is returned unless it equals the rounded value of a
	/// neighbouring level; then the unrounded value is used so the two stay distinct. E.g. base 10
	/// and bonus 1.05: level 1 gives 10, while level 3 rounds to 11 like level 2, so it returns
	/// 11.025.
	/// </summary>
	public float getRoundedValueForCalculetedResearch(int level, float effectBase, float effectBonus){

		// Level 0 or 1 has no previous level, so -1 is used, which never matches a rounded value.
		int val_1 = level - 2 < 0 ? -1 : (int) (effectBase * Mathf.Pow (effectBonus, Mathf.Clamp (level-2,0,99)) + 0.5f);
		
		int val = (int) (effectBase * Mathf.Pow (effectBonus, Mathf.Clamp (level-1,0,99)) + 0.5f);
		
		int val1 = (int) (effectBase * Mathf.Pow (effectBonus, Mathf.Clamp (level,0,99)) + 0.5f);
		
		if( val_1 == val || val1 == val){
			return effectBase * Mathf.Pow(effectBonus, Mathf.Clamp (level-1,0,99));
		}else{
			return val;
		}
	}

	/// <summary>
	/// Full when the player reports a full fleet, or when the free slots are minLeft or fewer. The
	/// count adds one to the basic ships alive, so with a maximum of 5 and 3 alive the free count
	/// is 5 − 4 = 1: not full for 0, full for 1.
	/// </summary>
	public bool isFleetFull(int minLeft = 0) {
		if (Player.instance.isFleetFull ()) {
			return true;
		}
		
		int basicBoats = Player.instance.getBasicShipsAlive().Count+1;
		
		return Player.instance.getMaxBoats () - basicBoats <= minLeft;
	}

	/// <summary>
	/// Gives a sibling index within a panel: listed ids get 1 (or 0 for the first command center
	/// group) and other ids of those buildings get 2. Buildings not listed get 0.
	/// </summary>
	public int sortResearchByType(Research res) {

		if (res.building == "townHall") {
			if (res.id == "backpack" ||
				res.id == "longday"||
				res.id == "pickaxe"||
				res.id == "chemistry"||
				res.id == "madscientist"||
				res.id == "goodtaste"||
				res.id == "hardworker"||
				res.id == "boativersity"||
				res.id == "lastshot"||
				res.id == "researchers") {
				
				return 1;
			} else {
				return 2;
			}
		} else if(res.building == "laboratory") {
			if (res.id == "luckyshot" ||
				res.id == "pierce" ||
				res.id == "dejavu" ||
				res.id == "shrink" ||
				res.id == "blind" ||
				res.id == "freezezone" ||
				res.id == "twins" ||
				res.id == "shield" ||
				res.id == "oneshot" ||
				res.id == "fragmentation") {
				
				return 1;
			} else {
				return 2;
			}
		} else if(res.building == "commandCenter") {
			if (res.id == "giantcannon" ||
			    res.id == "magiccrown" ||
			    res.id == "masterofbalistic" ||
			    res.id == "whereismymana" ||
			    res.id == "ironking" ||
			    res.id == "hostthemainsail" ||
			    res.id == "teamworking" ||
			    res.id == "leadership" || 
			    res.id == "whalebars" ||
			    res.id == "allhailtheking") {
				return 0;
			} else if (res.id == "unitedwestand" ||
			           res.id == "homesweethome"||
			           res.id == "spartiatlaw"||
			           res.id == "nurse"||
			           res.id == "fearorstrategy"||
			           res.id == "flipthecoin"||
			           res.id == "specialtraining"||
			           res.id == "revenge"||
			           res.id == "domination"||
			           res.id == "isawanangel") {
				return 1;
			} else {
				return 2;
			}
		}
		return 0;
	}

}
