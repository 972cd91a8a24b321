/*
 * Fills one row of the missions popup from a Mission and turns the row's buttons into game
 * actions. init must run after mission is assigned: it reads the mission id to fetch localized
 * title, description and objective, and shows the claim or view-more button from the done and
 * rewarded flags. The mission id also drives two parallel switches: getIconForMission picks the
 * row's sprite, and showMenu opens the screen where the mission can be progressed. claimReward
 * marks the player's copy of the mission as rewarded, asks the server for the reward, plays
 * feedback and hands the row back to master. showDetails reuses this same component on a separate
 * MissionInfoPopup instance.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Random = UnityEngine.Random;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Component of the prefab Mission.
/// </summary>
public class MissionLine : MonoBehaviour
{
	/// <summary>
	/// The Mission object from which to derive information
	/// </summary>
	public Mission mission;


	/// <summary>
	/// The missionPopup the line is in.
	/// </summary>
	public MissionsPopup master;


	/// <summary>
	/// Gameobject sound that is spawned when reward recieved.
	/// </summary>
	public GameObject rewardSound;

	/// <summary>
	/// The text containing the title of the mission.
	/// </summary>
	public Text title;

	/// <summary>
	/// The text containing the RP description of the mission.
	/// </summary>
	public Text RPDesc;

	/// <summary>
	/// The text containing the objective to achieve of the mission.
	/// </summary>
	public Text objective;

	/// <summary>
	/// The text with the number of diamonds earned.
	/// </summary>
	public Text reward;

	/// <summary>
	/// The sprite of the mission.
	/// </summary>
	public Image icon;

	/// <summary>
	/// Reference to the gameobject clainButton.
	/// </summary>
	public GameObject claimButton;

	/// <summary>
	/// Reference to the gameobject viewMoreButton.
	/// </summary>
	public GameObject viewMoreButton;

	/// <summary>
	/// Reference to the gameobject infoButton.
	/// </summary>
	public GameObject infoButton;

	/// <summary>
	/// Initialize the prefab according to the given Mission.
	/// </summary>
	public	void			init()
	{
		// Localization keys follow the pattern Mission_<id>_Title, so for id "city_buyworker" the
		// key is "Mission_city_buyworker_Title".
		title.text = GameLocalization.instance.Get("Mission_" + this.mission.id + "_Title");
		// A result equal to the key itself is treated as a missing translation, and the title
		// falls back to "--".
		if (title.text == "Mission_" + this.mission.id + "_Title")
			title.text = "--";

		// RPDesc is optional; when it is unassigned the description step is skipped and the
		// objective label prefix below is also not added.
		if (this.RPDesc != null)
		{
			// The description is wrapped in quotes with a space on each side, for example Hello
			// becomes " Hello ".
			RPDesc.text = "\" " + GameLocalization.instance.Get("Mission_" + this.mission.id + "_Desc") + " \"";
			if (RPDesc.text == "\" Mission_" + this.mission.id + "_Desc \"")
			RPDesc.text = string.Empty;
		}

		// A missing objective translation is blanked rather than shown as its key.
		objective.text = GameLocalization.instance.Get("Mission_" + this.mission.id + "_Obj");
		if (objective.text == "Mission_" + this.mission.id + "_Obj")
			objective.text = string.Empty;
		

			// The localized "objective" label is prepended only when RPDesc exists. It is added
			// even when the objective is empty, which leaves the label followed by a single space.
			if (this.RPDesc != null)
			{
				objective.text = GameLocalization.instance.Get("objective") + " " + objective.text;
		}

		// This text is read back and parsed as the diamond amount in claimReward, so it must stay
		// a plain integer.
		reward.text = this.mission.reward.ToString();
		// Button state is only changed when both references are assigned; if either is missing,
		// both keep their current active state.
		if (viewMoreButton != null && claimButton != null)
		{
			// A finished but unclaimed mission shows the claim button in place of view-more.
			if (mission.isDone == true && mission.isRewarded == false)
			{
				// claimButton is presumably wired to claimReward.
				claimButton.SetActive(true);
				viewMoreButton.SetActive(false);
			}
			else if (mission.isRewarded == false)
			{
				claimButton.SetActive(false);
				viewMoreButton.SetActive(true);
			}
		}
		// Runs last so the sprite comes from the same mission id used for the texts.
		icon.sprite = this.getIconForMission();
	}


	/// <summary>
	/// Gets the sprite corresponding to the icon of the mission.
	/// </summary>
	/// <returns>The icon for mission sprite</returns>
	public	Sprite	getIconForMission()
	{
		// Maps each known mission id to a sprite from GUIContentManager, using building, research,
		// boat, spell or plain sprite lookups. Several ids share one sprite, for example all the
		// commandcenter upgrade and research missions. Any id not listed falls through to the
		// generic "iconmission" sprite after the switch.
		switch (this.mission.id)
		{
			case "city_buildwarehouse":
				return GUIContentManager.instance.getBuildingSprite("warehouse");
			case "city_researchbackpack":
				return GUIContentManager.instance.getResearchSprite("backpack");
			case "city_upgradetownhall":
				return GUIContentManager.instance.getBuildingSprite("townhall");
			case "city_buildmanamine":
				return GUIContentManager.instance.getBuildingSprite("manamine");
			case "city_buildccenter":
				return GUIContentManager.instance.getBuildingSprite("commandcenter");
			case "city_upgradeshipyard":
				return GUIContentManager.instance.getBuildingSprite("shipyard");
			case "city_buyworker":
				return GUIContentManager.instance.getSprite("iconkoalu");
			case "city_researchgiantcannon":
				return GUIContentManager.instance.getResearchSprite("masterofbalistic");
			case "city_researchlongday":
				return GUIContentManager.instance.getResearchSprite("longday");
			case "city_addfriend":
				return GUIContentManager.instance.getSprite("illuvictory");
			case "city_giveboat":
				return GUIContentManager.instance.getSprite("iconboat");
			case "city_buycan":
				return GUIContentManager.instance.getSprite("iconcanette");
			case "city_upgradegoldmine":
				return GUIContentManager.instance.getBuildingSprite("goldmine");
			case "city_upgradecc":
				return GUIContentManager.instance.getBuildingSprite("commandcenter");
			case "city_researchccthree":
				return GUIContentManager.instance.getBuildingSprite("commandcenter");
			case "city_upgradetownhallthree":
				return GUIContentManager.instance.getBuildingSprite("townhall");
			case "city_buildlabo":
				return GUIContentManager.instance.getBuildingSprite("laboratory");
			case "city_buildmarket":
				return GUIContentManager.instance.getSprite("iconalliances");
			case "city_researchpickaxe":
				return GUIContentManager.instance.getResearchSprite("pickaxe");
			case "city_upgradelabo":
				return GUIContentManager.instance.getBuildingSprite("laboratory");
			case "city_researchresearchers":
				return GUIContentManager.instance.getResearchSprite("researchers");
			case "city_upgradeccthree":
				return GUIContentManager.instance.getBuildingSprite("commandcenter");
			case "city_getalliance":
				return GUIContentManager.instance.getSprite("iconalliances");
			case "city_facebookConnect":
				return GUIContentManager.instance.getSprite("iconmission");
			case "city_researchccnine":
				return GUIContentManager.instance.getBuildingSprite("commandcenter");
			case "city_researchtownhallsix":
				return GUIContentManager.instance.getBuildingSprite("townhall");
			case "city_playerthirteen":
				return GUIContentManager.instance.getSprite("iconisland");
			case "city_restownhallten":
				return GUIContentManager.instance.getBuildingSprite("townhall");
			case "city_threerestownhallten":
				return GUIContentManager.instance.getBuildingSprite("townhall");
			case "city_upgradetownhallfive":
				return GUIContentManager.instance.getBuildingSprite("townhall");
			case "city_researchchemistry":
				return GUIContentManager.instance.getResearchSprite("chemistry");
			case "city_playertwentyfive":
				return GUIContentManager.instance.getSprite("iconisland");
			case "city_upgradetownhallsix":
				return GUIContentManager.instance.getBuildingSprite("townhall");
			case "city_playerthirty":
				return GUIContentManager.instance.getSprite("iconisland");
			case "city_upgradetownhalleight":
				return GUIContentManager.instance.getBuildingSprite("townhall");
			case "city_playerthirtyfive":
				return GUIContentManager.instance.getSprite("iconisland");

			//combat_ ones

			case "combat_buildboat":
				return GUIContentManager.instance.getBuildingSprite("harbour");
			case "combat_renameking":
				return GUIContentManager.instance.getBoatSprite("boatking");
			case "combat_herolevel":
				return GUIContentManager.instance.getSprite("iconmedal");
			case "combat_learnskill":
				return GUIContentManager.instance.getSpellSprite("deathlaser");
			case "combat_wincampaignfour":
				return GUIContentManager.instance.getSprite("world");
			case "combat_winpvp":
				return GUIContentManager.instance.getSprite("persoking");
			case "combat_rescueally":
				return GUIContentManager.instance.getSprite("iconrescue");
			case "combat_shiprankthree":
				return GUIContentManager.instance.getSprite("iconship");
			case "combat_getgunner":
				return GUIContentManager.instance.getBoatSprite("gunner");
			case "combat_wincampaignten":
				return GUIContentManager.instance.getSprite("world");
			case "combat_kingrankfive":
				return GUIContentManager.instance.getSprite("iconmedal");
			case "combat_wintenpvp":
				return GUIContentManager.instance.getSprite("persoking");
			case "combat_researchluckyshot":
				return GUIContentManager.instance.getResearchSprite("luckyshot");
			case "combat_wingiftboat":
				return GUIContentManager.instance.getSprite("iconboat");
			case "combat_researchpierce":
				return GUIContentManager.instance.getResearchSprite("pierce");
			case "combat_winfifteenpvp":
				return GUIContentManager.instance.getSprite("persoking");
			case "combat_getartillery":
				return GUIContentManager.instance.getBoatSprite("artillerie");
			case "combat_researchdejavu":
				return GUIContentManager.instance.getResearchSprite("dejavu");
			case "combat_wincampaigntwenty":
				return GUIContentManager.instance.getSprite("world");
			case "combat_winthirtypvp":
				return GUIContentManager.instance.getSprite("persoking");
			case "combat_kingrankten":
				return GUIContentManager.instance.getSprite("iconmedal");
			case "combat_researchlabonine":
				return GUIContentManager.instance.getBuildingSprite("laboratory");
			case "combat_winfiftypvp":
				return GUIContentManager.instance.getSprite("persoking");
			case "combat_researchten":
				return GUIContentManager.instance.getBuildingSprite("commandcenter");
			case "combat_gradetenboat":
				return GUIContentManager.instance.getSprite("iconship");
			case "combat_winhundredpvp":
				return GUIContentManager.instance.getSprite("persoking");
			case "combat_fiveresearchten":
				return GUIContentManager.instance.getBuildingSprite("commandcenter");
			case "combat_wincampaigntwentyseven":
				return GUIContentManager.instance.getSprite("world");
			case "combat_wincampaignthrityone":
				return GUIContentManager.instance.getSprite("world");
			case "combat_researchhealerseven":
				return GUIContentManager.instance.getResearchSprite("assist");
			case "combat_kingrankfifteen":
				return GUIContentManager.instance.getSprite("iconmedal");
			case "combat_wintwohundredpvp":
				return GUIContentManager.instance.getSprite("persoking");
			case "combat_kingranktwenty":
				return GUIContentManager.instance.getSprite("iconmedal");
			case "combat_wincampaignfortyone":
				return GUIContentManager.instance.getSprite("world");
			case "combat_winfivehundredpvp":
				return GUIContentManager.instance.getSprite("persoking");
			case "combat_wincampaignboss":
				return GUIContentManager.instance.getSprite("world");
			case "combat_kingrankthirty":
				return GUIContentManager.instance.getSprite("iconmedal");
			case "combat_winthousandpvp":
				return GUIContentManager.instance.getSprite("persoking");
			case "combat_wincampaignfinal":
				return GUIContentManager.instance.getSprite("world");
			case "combat_wintwothousandpvp":
				return GUIContentManager.instance.getSprite("persoking");

		}
		// Default for ids not matched above.
		return GUIContentManager.instance.getSprite("iconmission");
	}


	/// <summary>
	/// Indicate that the mission has been rewarded and animate the diamonds gained.
	/// </summary>
	public void claimReward()
	{
		// find mission in Player Missions.
		Player.instance.activeMission.Find(c => c.id == this.mission.id).isRewarded = true;
		// send reward request
		ServerManager.instance.sendAskRewardMission(this.mission.id);
		// Spawns a copy of the reward sound object each time a reward is claimed.
		Instantiate(rewardSound);

		// The diamond amount is parsed from the reward text written in init, so a reward of 25
		// shows "25" and animates a gain of 25.
		int diamondToAdd = 0;
		// The gain is animated only if ResourcesGUI exists and the text parses as an int;
		// otherwise the claim still goes through, just without the animation.
		if (ResourcesGUI.instance != null && int.TryParse(this.reward.text, out diamondToAdd))
			ResourcesGUI.instance.animResourceGain("diamond", diamondToAdd, 1f, false);

		// Called last, after the player's mission has been flagged rewarded and the server request
		// has been sent, so master sees the updated state when it replaces this row.
		this.master.changeMissionPrefab(this);
	}


	/// <summary>
	/// Displays the MissionInfoPopup on screen.
	/// </summary>
	public	void	showDetails()
	{
		// The displayed popup carries its own MissionLine, separate from this row.
		GameObject mip = GUIManager.instance.displayUIElement("MissionInfoPopup", false, true);
		MissionLine comp = mip.GetComponent<MissionLine>();
		// The mission must be assigned before init, because init reads mission.id and its flags.
		comp.mission = this.mission;
		comp.init();
	}

	/// <summary>
	/// Displays the upgrade menu of the corresponding building.
	/// </summary>
	/// <param name="building">String named id of the building</param>
	public void	displayUpgrade(string building)
	{
		// Expects a building with this id in affectables. The menu is opened with true, unlike
		// displayResearch, which calls displayBuildingMenu with no argument.
		BuildingsManager.instance.affectables.Find(c => c.buildingId == building).displayBuildingMenu(true);
	}

	/// <summary>
	/// Displays the research on the corresponding building.
	/// </summary>
	/// <param name="building">String named id of the building</param>
	///  <param name="research">String named id of the researched needed to upgrade the building</param>
	public void	displayResearch(string building, string research)
	{
		// Opens the building's menu first, so that BuildingInfosPopup can be in currentElements
		// when it is searched for just below.
		BuildingsManager.instance.affectables.Find(c => c.buildingId == building).displayBuildingMenu();

		// auto select a researchable item in BuildingInfosPopup.
		GameObject bip = GUIManager.instance.currentElements.Find(c => c.gameObject.name == "BuildingInfosPopup");
		// Preselecting a research needs both the popup to be found by its GameObject name and a
		// non-empty research id. Callers that pass string.Empty only open the building menu.
		if (bip != null && string.IsNullOrEmpty(research) == false)
		{
			bip.GetComponent<BuildingInfosPopup>().showResearchOnStartup(research);
		}
	}


	/// <summary>
	/// Shows the UI popup corresponding to the mission, closing the UI popups of the missions.
	/// </summary>
	public	void				showMenu()
	{
		// The missions popup is closed before the target screen opens. An id not handled below
		// therefore only closes the popup.
		this.master.close();

		// Routes each mission id to the screen where the player can progress it: a building menu,
		// a building's research list, a specific popup or a focus action. Strings passed to
		// displayUpgrade and displayResearch are building ids such as "townHall", which use a
		// different casing from the sprite names in getIconForMission.
		switch (this.mission.id)
		{
			case "city_buildwarehouse":
				this.displayUpgrade("warehouse");
					break;

			case "city_researchbackpack":
				this.displayResearch("townHall", string.Empty);
				break;

			case "city_upgradetownhall":
				this.displayResearch("townHall", string.Empty);
				break;

			case "city_buildmanamine":
				this.displayUpgrade("manaMine");
				break;

			case "city_buildccenter":
				this.displayUpgrade("commandCenter");
				break;

			case "city_upgradeshipyard":
				this.displayUpgrade("shipYard");
				break;

			case "city_buyworker":
				GUIManager.instance.displayUIElement("KoaluBoardPopup", false, true);
				break;

			case "city_researchgiantcannon":
				this.displayResearch("commandCenter", "masterofbalistic");
				break;

			case "city_researchlongday":
				this.displayResearch("townHall", "longday");
				break;

			case "city_addfriend":
				GUIManager.instance.displayUIElement("FriendListPopup", false, true);
				break;

			case "city_giveboat":
				GUIManager.instance.displayUIElement("FriendListPopup", false, true);
				break;

			case "city_buycan":
				// Picks the first koalu with a HUD whose full-energy bubble is not active in the
				// hierarchy. If no koalu matches, the case does nothing beyond closing the
				// missions popup.
				KoaluUnit badKoalu = KoaluManager.instance.koalus.Find(c => c.hud != null && c.hud.energyPanel.fullBubble.activeInHierarchy == false);
				if (badKoalu != null)
				{
					// Fires the refill request for that koalu and then focuses its HUD.
					Events.instance.FireRefillKoaluEnergyRequestEvent(badKoalu);
					badKoalu.hud.focusKoalu();
				}
				break;

			case "city_upgradegoldmine":
				this.displayUpgrade("goldMine");
				break;

			case "city_upgradecc":
				this.displayUpgrade("commandCenter");
				break;

			case "city_researchccthree":
				this.displayResearch("commandCenter", string.Empty);
				break;

			case "city_upgradetownhallthree":
				this.displayUpgrade("townHall");
				break;

			case "city_buildlabo":
				this.displayUpgrade("laboratory");
				break;

			case "city_buildmarket":
				this.displayUpgrade("market");
				break;

			case "city_researchpickaxe":
				this.displayResearch("townHall", "pickaxe");
				break;

			case "city_upgradelabo":
				this.displayUpgrade("laboratory");
				break;

			case "city_researchresearchers":
				this.displayResearch("townHall", "researchers");
				break;

			case "city_upgradeccthree":
				this.displayUpgrade("commandCenter");
				break;

			case "city_getalliance":
				this.displayUpgrade("market");
				break;

			case "city_facebookConnect":
				// Opens the options popup and switches it straight to its "Social" tab.
				GameObject optionPopup = GUIManager.instance.displayUIElement("OptionPopup", false, true);
				menuPopup menuComp = optionPopup.GetComponent<menuPopup>();
				menuComp.ongletManager.changeOngletById("Social", true);
				break;

			case "city_researchccnine":
				this.displayResearch("commandCenter", string.Empty);
				break;

			case "city_researchtownhallsix":
				this.displayResearch("townHall", string.Empty);
				break;

			case "city_playerthirteen":
				// The city_player* missions open the advice view of the missions popup itself,
				// through master, instead of a separate screen.
				this.master.showAdvice();
				break;

			case "city_restownhallten":
				this.displayResearch("townHall", string.Empty);
				break;

			case "city_threerestownhallten":
				this.displayResearch("townHall", string.Empty);
				break;

			case "city_upgradetownhallfive":
				this.displayUpgrade("townHall");
				break;

			case "city_researchchemistry":
				this.displayResearch("townHall", "chemistry");
				break;

			case "city_playertwentyfive":
				this.master.showAdvice();
				break;

			case "city_upgradetownhallsix":
				this.displayUpgrade("townHall");
				break;

			case "city_playerthirty":
				this.master.showAdvice();
				break;

			case "city_upgradetownhalleight":
				this.displayUpgrade("townHall");
				break;

			case "city_playerthirtyfive":
				this.master.showAdvice();
				break;

			case "combat_buildboat":
				this.displayResearch("harbour", string.Empty);
				break;

			case "combat_renameking":
				GameObject sbp = GUIManager.instance.displayUIElement("ShipBoardPopup", false, true);
				// Assigns the player's first ship of type hero to the ship board popup; the
				// assignment happens after the popup has been displayed.
				sbp.GetComponent<ShipBoardPopup>().ship = Player.instance.ships.Find(c => c.type == Ship.ShipType.hero);
				break;

			case "combat_herolevel":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_learnskill":
				GUIManager.instance.displayUIElement("SpellTreePopup", false, true);
				break;

			case "combat_wincampaignfour":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_winpvp":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_rescueally":
				// Focuses the harbour through the tutorial manager rather than opening a popup.
				TutorialManager.instance.setFocus("harbour");
					break;

			case "combat_shiprankthree":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_getgunner":
				this.displayResearch("harbour", "gunner");
				break;

			case "combat_wincampaignten":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_kingrankfive":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_wintenpvp":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_researchluckyshot":
				this.displayResearch("laboratory", "luckyshot");
				break;

			case "combat_wingiftboat":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_researchpierce":
				this.displayResearch("laboratory", "pierce");
				break;

			case "combat_winfifteenpvp":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_getartillery":
				this.displayResearch("harbour", "artillerie");
				break;

			case "combat_researchdejavu":
				this.displayResearch("laboratory", "dejavu");
				break;

			case "combat_wincampaigntwenty":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_winthirtypvp":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_kingrankten":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_researchlabonine":
				this.displayResearch("laboratory", string.Empty);
				break;

			case "combat_winfiftypvp":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_researchten":
				this.displayResearch("commandCenter", string.Empty);
				break;

			case "combat_gradetenboat":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_winhundredpvp":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_fiveresearchten":
				this.displayResearch("commandCenter", string.Empty);
				break;

			case "combat_wincampaigntwentyseven":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_wincampaignthrityone":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_researchhealerseven":
				this.displayResearch("laboratory", "assist");
				break;

			case "combat_kingrankfifteen":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_wintwohundredpvp":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_kingranktwenty":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_wincampaignfortyone":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_winfivehundredpvp":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_wincampaignboss":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_kingrankthirty":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_winthousandpvp":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_wincampaignfinal":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

			case "combat_wintwothousandpvp":
				GUIManager.instance.displayUIElement("FightPopup", false, true);
				break;

		}
	}

	/// <summary>
	/// Close the Mission's popup that is in.
	/// </summary>
	public void	close()
	{
		// Hides the UI element by this GameObject's name, so the object's name must match the name
		// GUIManager registered it under.
		GUIManager.instance.hideUIElement(this.gameObject.name, false, false);	
	}

}
