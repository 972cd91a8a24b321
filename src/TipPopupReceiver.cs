using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Answers the game's questions about what the player can pay, and turns what happens to him into
/// help: the popups that make up for missing resources, the Papy (old NPC) explanations and the
/// tips shown the first time something happens. "First time" is kept as a pins key of the player's
/// properties, named by the help's id.
/// </summary>
public class TipPopupReceiver : MonoBehaviour
{
	public static TipPopupReceiver instance;

	// The sounds played when a boat or a research is ordered, named by research id.
	public List<GameObject> newSounds = new List<GameObject>();

	void Awake()
	{
		if (instance == null) {
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
	}

	public bool isEnoughResources(int gold, int mana, int diamond = 0)
	{
		return Player.instance.getResourceQuantity("gold") >= gold
			&& Player.instance.getResourceQuantity("mana") >= mana
			&& Player.instance.getResourceQuantity("diamond") >= diamond;
	}

	/// <summary>
	/// Offers what the player lacks for a price. Missing diamonds open the diamond shop; missing gold
	/// or mana open CompleteResourcePopup, which buys the missing amounts with diamonds and then
	/// starts the research of the building (addGoldOnly is handed to it as is).
	/// </summary>
	public void displayResourceMissing(int gold, int mana, int diamond, Affectable affectable = null, Research research = null, bool addGoldOnly = false)
	{
		int goldMissing = Mathf.Max(0, gold - (int)Player.instance.getResourceQuantity("gold"));
		int manaMissing = Mathf.Max(0, mana - (int)Player.instance.getResourceQuantity("mana"));
		int diamondMissing = Mathf.Max(0, diamond - (int)Player.instance.getResourceQuantity("diamond"));

		if (diamondMissing > 0) {
			GUIManager.instance.displayUIElement("ShopDiamondPopup", true, true);
		} else if (goldMissing > 0 || manaMissing > 0) {
			GameObject popup = GUIManager.instance.displayUIElement("CompleteResourcePopup", true, true);
			if (popup != null) {
				popup.GetComponent<CompleteResourcePopup>().init(affectable, research, goldMissing, manaMissing, addGoldOnly);
			}
		}
	}

	/// <summary>
	/// Papy explains something once: pageCount lines, keys "Papy_[id]_1" to "Papy_[id]_[pageCount]",
	/// one after the other. Nothing while visiting a friend. modal and stockElement are those of
	/// GUIManager.displayNPCDialogUILocalized.
	/// </summary>
	public void helpPapyIfFirstTime(TutorialManager.NPCDisplay npc, string id, int pageCount, bool modal = true, bool stockElement = false)
	{
		helpPapyIfFirstTime(npc, id, "Papy_" + id + "_", pageCount, modal, stockElement);
	}

	/// <summary>
	/// The same with the lines' keys given by their prefix: keyPrefix + "1" and so on.
	/// </summary>
	public void helpPapyIfFirstTime(TutorialManager.NPCDisplay npc, string id, string keyPrefix, int pageCount)
	{
		helpPapyIfFirstTime(npc, id, keyPrefix, pageCount, true, false);
	}

	/// <summary>
	/// Plays the order sound of the research (a boat's voice), when there is one.
	/// </summary>
	public void playSoundOnNew(string researchId)
	{
		GameObject sound = newSounds.Find(s => s != null && string.Equals(s.name, researchId, System.StringComparison.OrdinalIgnoreCase));
		if (sound != null) {
			Instantiate(sound);
		}
	}

	/// <summary>
	/// The hero gained a level in battle, so a medal waits for his spells: the first time, Papy says
	/// where to spend it.
	/// </summary>
	public void notifyHeroLevelUp()
	{
		helpPapyIfFirstTime(TutorialManager.NPCDisplay.OLD_DOIGT, "HeroLevelUp", 1);
	}

	/// <summary>
	/// A sunk boat is given up. The first time, a tip tells how boats can be rescued.
	/// </summary>
	public void onDeadBoat(string shipId)
	{
		helpTipIfFirstTime("RescueBoats");
	}

	/// <summary>
	/// Thanks the player for naming a sponsor, who shares in his progress.
	/// </summary>
	public void onSponsorAdded(string sponsorName)
	{
		TipPopupManager.instance.callCustomTip(TipPopupManager.TypeTip.NOTIFICATION, "iconboativersity",
			GameLocalization.instance.Get("Tips_SponsorShare_Title"),
			GameLocalization.instance.Get("Tips_SponsorShare_Desc").Replace("_NAME", StringUtils.UppercaseFirst(sponsorName)));
	}

	/// <summary>
	/// An ally came online: a notification names him.
	/// </summary>
	public void onFriendJoin(string name)
	{
		TipPopupManager.instance.callCustomTip(TipPopupManager.TypeTip.NOTIFICATION, "iconfriendlytrade",
			GameLocalization.instance.Get("UserConnected").Replace("_USERNAME", StringUtils.UppercaseFirst(name)), string.Empty);
	}

	private void helpPapyIfFirstTime(TutorialManager.NPCDisplay npc, string id, string keyPrefix, int pageCount, bool modal, bool stockElement)
	{
		if (SocialManager.instance.isVisitingFriend || Player.instance.properties.playerPrefsHasPinsKey(id)) {
			return;
		}
		Player.instance.properties.setPinsKey(id);
		TutorialManager.instance.showPapyHelp(npc, keyPrefix, pageCount, modal, stockElement);
	}

	/// <summary>
	/// Shows the help tip the first time and tells whether it showed. While visiting a friend it is
	/// shown only when ownIslandOnly is false (and TipPopupManager lets a popup through).
	/// </summary>
	public bool helpPopupIfFirstTime(bool ownIslandOnly, string tipId)
	{
		if ((ownIslandOnly && SocialManager.instance.isVisitingFriend) || Player.instance.properties.playerPrefsHasPinsKey(tipId)) {
			return false;
		}
		Player.instance.properties.setPinsKey(tipId);
		TipPopupManager.instance.callTip(TipPopupManager.TypeTip.HELP, tipId);
		return true;
	}

	private void helpTipIfFirstTime(string tipId)
	{
		if (SocialManager.instance.isVisitingFriend || Player.instance.properties.playerPrefsHasPinsKey(tipId)) {
			return;
		}
		Player.instance.properties.setPinsKey(tipId);
		TipPopupManager.instance.callTip(TipPopupManager.TypeTip.HELP, tipId);
	}
}
