/*
 * Shows one combat entry in an alliance list, using its combat field: the names, the hero level,
 * the ships used, the stolen resources scaled by the revenge ratio, the star rating and the
 * elapsed time. When the local player was the defender, the line offers asking for help instead of
 * revenge. A chat action keyed by player, defender and attacker records a help request, and both
 * init and askHelpAction check for it. revenge leads to opponent selection once the fleet checks
 * pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AllianceCombatLine : MonoBehaviour
{
  public Combat combat;
  public Text playerAttacked;
  public Text herolvl;
  public Text playerAttacker;
  public Text date;
  public GameObject shipObject;
  public GameObject rootGrid;
  public Text goldVal;
  public Text manaVal;
  public Image star1;
  public Image star2;
  public Image star3;
  public GameObject titleCost;
  public GameObject warningCost;
  public GameObject costRoot;
  public GameObject revengeButton;
  public GameObject askHelp;
  public GameObject helpAsked;

  private void Start()
  {
    this.init();
  }

  public void init()
  {
    // Without a combat, the line destroys itself, since everything below reads from it.
    if (this.combat == null)
    {
      UnityEngine.Object.Destroy(this.gameObject);
    }
    else
    {
      this.playerAttacked.text = GameLocalization.instance.Get("attackedSomeone").Replace("_NAME", this.combat.defenderName);
      this.playerAttacker.text = this.combat.attackerName;
      if (this.combat.defenderName.Equals(Player.instance.userData.userDisplayName))
      {
        this.revengeButton.SetActive(false);
        this.askHelp.SetActive(true);
        this.titleCost.SetActive(false);
        this.warningCost.SetActive(true);
        this.costRoot.SetActive(false);
      }
      Ship ship = this.combat.attackerShips.Find(s => s.type == Ship.ShipType.hero);
      if (ship != null)
        this.herolvl.text = "(" + GameLocalization.instance.Get("lvl") + " " + ship.level + ")";
      if (this.combat.outcome != null)
      {
        this.refreshGrid(this.combat.outcome.shipsUsed);
        if (this.combat.goldSteal != 0f || this.combat.manaSteal != 0f)
        {
          // The scaled values are truncated to int. The format puts literal spaces between the
          // digit groups and Trim drops the leading ones, so 1234567 shows as "1 234 567" and 0
          // shows as "0".
          this.goldVal.text = ((int) (this.combat.goldSteal * Player.instance.allianceRevengeRatio)).ToString("### ### ### ### ##0").Trim(' ');
          this.manaVal.text = ((int) (this.combat.manaSteal * Player.instance.allianceRevengeRatio)).ToString("### ### ### ### ##0").Trim(' ');
        }
        // Stars are only switched on here: a rating of 0.7 lights stars 1 and 2, and 1.0 lights
        // all three.
        if (this.combat.outcome.rating >= 1f)
          this.star3.gameObject.SetActive(true);
        if (this.combat.outcome.rating >= 0.66)
          this.star2.gameObject.SetActive(true);
        if (this.combat.outcome.rating >= 0.33)
          this.star1.gameObject.SetActive(true);
      }
      // The stored date's ticks are taken as UTC before they are subtracted from the server time.
      TimeSpan timeSpan = Player.instance.getServerTime() - new DateTime(this.combat.combatDate.Ticks, DateTimeKind.Utc);
      string str = TimeFormatter.formatTimeTruncated(timeSpan.TotalSeconds, true, true, false, false);
      // An empty formatted span falls back to a fixed "less than one hour" text.
      if (string.IsNullOrEmpty(str))
        this.date.text = GameLocalization.instance.Get("timeAgo").Replace("_TIME", "< 01" + GameLocalization.instance.Get("hourShort"));
      else
        this.date.text = GameLocalization.instance.Get("timeAgo").Replace("_TIME", str);
      if (!ChatReceiver.instance.isActionExisting(ChatReceiver.ChatActions.AskRevenge, Player.instance.userData.userDisplayName + "|" + this.combat.defenderName + "|" + this.combat.attackerName))
        return;
      this.askHelp.SetActive(false);
      this.helpAsked.SetActive(true);
    }
  }

  public void refreshGrid(List<Ship> ships)
  {
    foreach (Ship ship in ships)
    {
      // Only ships whose id contains "s" or "a" get an icon. The copy is named after the numeric
      // ship type, and Cross marks ships that are no longer alive.
      if (ship.id.Contains("s") || ship.id.Contains("a"))
      {
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.shipObject);
        gameObject.transform.SetParent(this.rootGrid.transform);
        gameObject.transform.localScale = Vector3.one;
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.name = string.Empty + (int) ship.type;
        Transform transform = gameObject.transform.Find("BoatImage");
        transform.GetComponent<Image>().sprite = GUIContentManager.instance.getBoatSprite(ship.type.ToString());
        transform.Find("Decoration").GetComponent<DecorationController46>().updateDecoration(ship.level);
        transform.Find("Cross").gameObject.SetActive(!ship.alive);
        gameObject.SetActive(true);
      }
    }
  }

  public void askHelpAction()
  {
    // The UI shows help-asked even when the action already exists. The check key starts with the
    // local display name, while the sent payload is only defender|attacker.
    this.askHelp.SetActive(false);
    this.helpAsked.SetActive(true);
    if (ChatReceiver.instance.isActionExisting(ChatReceiver.ChatActions.AskRevenge, Player.instance.userData.userDisplayName + "|" + this.combat.defenderName + "|" + this.combat.attackerName))
      return;
    ChatReceiver.instance.sendAction(ChatReceiver.ChatActions.AskRevenge, this.combat.defenderName + "|" + this.combat.attackerName);
  }

  public void revenge()
  {
    // Checks run in order and the first failure shows its tip; only when both pass are the loading
    // and alliance-revenge flags set before opponent selection.
    if (Player.instance.heroIsParked())
    {
      TipPopupManager.instance.callTip(TipPopupManager.TypeTip.HELP, "CantParkHero");
    }
    else if (!Player.instance.fleetIsOrganizedCorrectly())
    {
      TipPopupManager.instance.callTip(TipPopupManager.TypeTip.HELP, "GridIsFull");
    }
    else
    {
      GameManager.instance.showLoading = true;
      GameManager.instance.isAllianceRevenge = true;
      GameManager.instance.goToSelectOpponent(this.combat.attacker, this.combat.combatId);
    }
  }
}
