using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The island tutorial and the guidance around it: whether the player is still in the tutorial
/// (his tutoStep below tutorialMaxStep), Papy's (the old NPC's) explanations shown one after the
/// other, the mission arrows standing over buildings, the tap arrow pointing at a button of a popup,
/// and the highlight of the buildings still to build.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	public enum NPCDisplay { OLD_NORMAL, OLD_ANGRY, OLD_DOIGT, OLD_LOOK, OLD_MESSAGE, OLD_MESSAGEDOIGT }

	public static TutorialManager instance;

	// The tutorial ends when the player's tutoStep reaches it.
	public int tutorialMaxStep = 18;

	// Holds the TutoIslandRoutine that runs the tutorial's steps.
	public GameObject tutoIslandRoutine;

	// Set by the bottom bar while a mission waits for its reward.
	public bool notificationMission;
	// The finger pointing at the missions' button is shown; the mission board takes it away.
	public bool missionFingerActivated;

	// Papy's pictures, one for each NPCDisplay, in the enum's order.
	public List<Sprite> npcSprites = new List<Sprite>();

	// Tap arrows, by name ("ArrowTapTuto46"), and the arrow that stands over a building.
	public List<GameObject> arrowPrefabs = new List<GameObject>();
	public string tapArrowName = "ArrowTapTuto46";
	public string swipeArrowName = "ArrowSwipeTuto46";
	public GameObject missionArrowPrefab;
	public Vector3 missionArrowOffset = new Vector3(0f, 3f, 0f);

	private GameObject currentArrow;
	private GameObject lastInfoPopup;
	private Dictionary<string, GameObject> missionArrows = new Dictionary<string, GameObject>();

	private class PapyHelp
	{
		public NPCDisplay npc;
		public string keyPrefix;
		public int pageCount;
		public bool modal;
		public bool stockElement;
	}

	private Queue<PapyHelp> papyQueue = new Queue<PapyHelp>();
	private bool papyRunning;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
	}

	public bool isInTutorial()
	{
		return Player.instance.userData.tutoStep < tutorialMaxStep;
	}

	/// <summary>
	/// True while Papy explains something, or has explanations waiting.
	/// </summary>
	public bool isPapyHelpRunning()
	{
		return papyRunning || papyQueue.Count > 0;
	}

	public Sprite getNPC(NPCDisplay npc)
	{
		int index = (int)npc;
		if (index < npcSprites.Count && npcSprites[index] != null) {
			return npcSprites[index];
		}
		return new Sprite { name = npc.ToString() };
	}

	/// <summary>
	/// Papy says the lines keyPrefix + "1" to keyPrefix + pageCount, each in its dialog, the next
	/// one when the player has closed the previous. An explanation asked while another runs waits
	/// for it.
	/// </summary>
	public void showPapyHelp(NPCDisplay npc, string keyPrefix, int pageCount, bool modal, bool stockElement)
	{
		papyQueue.Enqueue(new PapyHelp { npc = npc, keyPrefix = keyPrefix, pageCount = pageCount, modal = modal, stockElement = stockElement });
		if (!papyRunning) {
			StartCoroutine(papyHelpRoutine());
		}
	}

	private IEnumerator papyHelpRoutine()
	{
		papyRunning = true;
		while (papyQueue.Count > 0) {
			PapyHelp help = papyQueue.Dequeue();
			for (int page = 1; page <= help.pageCount; page++) {
				GameObject dialog = GUIManager.instance.displayNPCDialogUILocalized(getNPC(help.npc), GameLocalization.instance.Get(help.keyPrefix + page), help.modal, help.stockElement, true);
				if (dialog == null) {
					break;
				}
				while (dialog != null && GUIManager.instance.currentElements.Contains(dialog)) {
					yield return null;
				}
			}
		}
		papyRunning = false;
	}

	// Mission arrows

	/// <summary>
	/// Puts the mission arrow over the building, once.
	/// </summary>
	public void setMissionArrow(string buildingId)
	{
		if (missionArrows.ContainsKey(buildingId)) {
			return;
		}
		GameObject arrow = null;
		Affectable building = BuildingsManager.instance.getBuildingById(buildingId);
		if (building != null && missionArrowPrefab != null) {
			arrow = Instantiate(missionArrowPrefab);
			arrow.transform.SetParent(building.transform, false);
			arrow.transform.localPosition = missionArrowOffset;
		}
		missionArrows[buildingId] = arrow;
	}

	public void closeMissionArrow(string buildingId)
	{
		GameObject arrow;
		if (missionArrows.TryGetValue(buildingId, out arrow)) {
			missionArrows.Remove(buildingId);
			if (arrow != null) {
				Destroy(arrow);
			}
		}
	}

	public bool containsArrowMission(string buildingId)
	{
		return missionArrows.ContainsKey(buildingId);
	}

	// Highlight of the buildings to build

	/// <summary>
	/// Highlights every building not built yet that the town hall's level allows, and only those.
	/// </summary>
	public void checkSurbrillance()
	{
		if (SocialManager.instance.isVisitingFriend) {
			return;
		}
		int townHallLevel = Player.instance.getBuilding("townHall").level;
		foreach (Affectable affectable in BuildingsManager.instance.affectables) {
			Building building = Player.instance.getBuilding(affectable.buildingId);
			bool toBuild = building != null && building.level <= 0 && townHallLevel >= affectable.requiredTownhallLevel;
			BuildingsManager.instance.activeSurbrillance(affectable.buildingId, toBuild);
		}
	}

	public void offSurbrillance(string buildingId)
	{
		BuildingsManager.instance.activeSurbrillance(buildingId, false);
	}

	// What Papy asks the player

	/// <summary>
	/// The town hall must be upgraded before the other buildings: Papy says so and the arrow shows
	/// the town hall until its upgrade starts.
	/// </summary>
	public void askForTownHall()
	{
		showPapyHelp(NPCDisplay.OLD_DOIGT, "Papy_AskTownHall_", 1, true, false);
		setMissionArrow("townHall");
	}

	/// <summary>
	/// Papy scolds a player who chose a name with a bad word in it, each time.
	/// </summary>
	public void askProfanity()
	{
		showPapyHelp(NPCDisplay.OLD_ANGRY, "Papy_AskProfanity_", 1, true, false);
	}

	/// <summary>
	/// Once the backpack is ordered, Papy explains the workers.
	/// </summary>
	public void askForWorkers()
	{
		TipPopupReceiver.instance.helpPapyIfFirstTime(NPCDisplay.OLD_MESSAGEDOIGT, "AskWorkers", 1, true, false);
	}

	/// <summary>
	/// With a first boat ordered, Papy explains that a fleet is built at the harbour.
	/// </summary>
	public void askForTutoHarbor()
	{
		TipPopupReceiver.instance.helpPapyIfFirstTime(NPCDisplay.OLD_DOIGT, "AskTutoHarbor", 1, true, false);
	}

	/// <summary>
	/// With the market renovated, Papy tells about alliances, which the market opens.
	/// </summary>
	public void askForAllianceBuild()
	{
		TipPopupReceiver.instance.helpPapyIfFirstTime(NPCDisplay.OLD_MESSAGE, "AskAllianceBuild", 1, true, false);
	}

	// Tap arrow

	public void setArrowTuto(string arrowName, Transform target, Transform parent)
	{
		setArrowTuto(arrowName, target, parent, Vector2.zero, 0);
	}

	/// <summary>
	/// Shows the arrow named arrowName over target (moved by offset, turned by angle degrees), as a
	/// child of parent so that it goes with the popup. Only one tap arrow is shown at a time.
	/// </summary>
	public void setArrowTuto(string arrowName, Transform target, Transform parent, Vector2 offset, int angle)
	{
		closeArrowTuto();
		GameObject prefab = arrowPrefabs.Find(a => a != null && a.name == arrowName);
		if (prefab == null || target == null) {
			return;
		}
		currentArrow = Instantiate(prefab, parent, false);
		currentArrow.transform.position = target.position + new Vector3(offset.x, offset.y, 0f);
		currentArrow.transform.localEulerAngles = new Vector3(0f, 0f, angle);
		currentArrow.transform.SetAsLastSibling();
	}

	/// <summary>
	/// The swipe arrow of a battle's tutorial: from a boat towards where to send it, turned by angle
	/// degrees. It goes with closeArrowTuto.
	/// </summary>
	public void setArrowSwipeTuto(Transform from, Transform to, int angle)
	{
		closeArrowTuto();
		GameObject prefab = arrowPrefabs.Find(a => a != null && a.name == swipeArrowName);
		if (prefab == null || from == null || to == null) {
			return;
		}
		currentArrow = Instantiate(prefab, from.position, Quaternion.identity) as GameObject;
		currentArrow.transform.LookAt(to.position);
		currentArrow.transform.Rotate(Vector3.up * angle);
	}

	/// <summary>
	/// Papy's dialog of a battle's tutorial (the text of key), waited for until the player closes it.
	/// </summary>
	public IEnumerator showIntroDialog(NPCDisplay npc, string key, bool modal, bool stockElement = false)
	{
		GameObject dialog = GUIManager.instance.displayNPCDialogUILocalized(getNPC(npc), GameLocalization.instance.Get(key), modal, stockElement, true);
		while (dialog != null && GUIManager.instance.currentElements.Contains(dialog)) {
			yield return null;
		}
	}

	/// <summary>
	/// An already localized tip shown during a battle, until closeLastInfoPopup; a new one replaces it.
	/// </summary>
	public void displayInfoTuto(string text, bool modal, bool stockElement)
	{
		closeLastInfoPopup();
		lastInfoPopup = GUIManager.instance.displayNPCDialogUILocalized(getNPC(NPCDisplay.OLD_MESSAGE), text, modal, stockElement, true);
	}

	public void closeLastInfoPopup()
	{
		if (lastInfoPopup != null) {
			GUIManager.instance.hideUIElement(lastInfoPopup.name, false, true);
		}
		lastInfoPopup = null;
	}

	/// <summary>
	/// Takes the camera to the building, centred on it.
	/// </summary>
	public void setFocus(string buildingId)
	{
		Affectable building = BuildingsManager.instance.getBuildingById(buildingId);
		if (building != null) {
			Events.instance.FireFocusCameraOnPointEvent(building.transform.position, true);
		}
	}

	public void closeArrowTuto()
	{
		if (currentArrow != null) {
			Destroy(currentArrow);
		}
		currentArrow = null;
	}

	/// <summary>
	/// Points at the upgrade button of the popup once the popup has built itself.
	/// </summary>
	public IEnumerator showUpgradeButton(GameObject upgradeButton, GameObject popup)
	{
		yield return null;
		if (upgradeButton != null && popup != null) {
			setArrowTuto(tapArrowName, upgradeButton.transform, popup.transform);
		}
	}

	/// <summary>
	/// Points at the backpack research in the town hall's popup.
	/// </summary>
	public IEnumerator showBackpackButton()
	{
		return pointResearchButton(b => b.research.id == "backpack");
	}

	/// <summary>
	/// Points at the light ship in the harbour's popup.
	/// </summary>
	public IEnumerator showLightshipButton()
	{
		return pointResearchButton(b => b.research.type == Research.researchType.boatProduction.ToString() && b.research.buildingLevel == (int)Ship.ShipType.light);
	}

	// BuildingInfosPopup makes its research buttons in its Start: this waits for them while the
	// popup is open.
	private IEnumerator pointResearchButton(System.Predicate<ResearchButton> match)
	{
		while (true) {
			GameObject popup = GUIManager.instance.currentElements.Find(c => c != null && c.name == "BuildingInfosPopup");
			if (popup == null) {
				yield break;
			}
			foreach (ResearchButton button in popup.GetComponentsInChildren<ResearchButton>()) {
				if (button.research != null && match(button)) {
					setArrowTuto(tapArrowName, button.transform, popup.transform);
					yield break;
				}
			}
			yield return null;
		}
	}

	/// <summary>
	/// Called when something the tutorial may wait for happens; valid says whether it concerns the
	/// right building. The tutorial's routine takes it when its current step waits for it.
	/// </summary>
	public void validActionTuto(bool valid, TutoIslandRoutine.ValidStepAction action)
	{
		if (!valid || tutoIslandRoutine == null) {
			return;
		}
		TutoIslandRoutine routine = tutoIslandRoutine.GetComponent<TutoIslandRoutine>();
		if (routine != null) {
			routine.validAction(action);
		}
	}
}
