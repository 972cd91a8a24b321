/*
 * Fills one row of a combat history list from a Combat record and handles the row's buttons. Start
 * runs init, which destroys the row when no combat is set. Otherwise init writes the opponent
 * name, hero level, result, resources, stars and elapsed time, calling refreshGrid for ship tiles
 * and the two roulette methods to scale the attacker's gains. After init, Start hooks WasClosed to
 * the video closed event, so the video button that viewVideo hides during playback is shown again
 * under the same rule init uses. openNotif opens the detailed report and revenge starts a
 * counterattack against the attacker.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class CombatLine : MonoBehaviour
{

    /// <summary>
    /// Record shown by this row; init destroys the row if it is still null when Start runs.
    /// </summary>
    public Combat combat;
    /// <summary>
    /// Selects the point of view: true shows the defender as opponent and the attacker's gains,
    /// false shows the attacker and the amounts stolen from the player.
    /// </summary>
    public bool playerIsAttacker;

    public Text herolvl;

    public Text playerAttacker;
    public Text date;
    public Text result;
    public GameObject shipObject;
    public GameObject rootGrid;

    public Text goldVal;
    public Text manaVal;

    public Image star1;
    public Image star2;
    public Image star3;

    public GameObject costRoot;
    public GameObject noLostResourceRoot;
    public GameObject wasDuelRoot;
    public GameObject revengeButton;
    public GameObject noRevengeButton;

    public GameObject videoButton;

    public Color victoryColor;
    public Color defeatColor;

    void Start() {
        init();
        // Subscribed after init so the video button can be restored when the player closes a
        // replay; see WasClosed.
        Everyplay.WasClosed += WasClosed;
    }

    public void init()
    {
        if (combat == null)
        {
            Destroy(gameObject);
            return;
        }

        if (playerIsAttacker)
        {
            // The player attacked, so the opponent shown is the defender.
            playerAttacker.text = combat.defenderName;
        }
        else
        {
            playerAttacker.text = combat.attackerName;
            // Revenge is offered only on defences; once it has been used, the disabled variant
            // replaces the button.
            if (combat.revengeDone) {
                revengeButton.SetActive(false);
                noRevengeButton.SetActive(true);
            }
        }

        // The level always comes from the attacker's hero ship, whichever side the player was on.
        herolvl.text = "(" + GameLocalization.instance.Get("lvl") + " " + combat.attackerShips.Find(s=>s.type == Ship.ShipType.hero).level.ToString() + ")";

        if (combat.outcome != null)
        {
            refreshGrid(combat.outcome.shipsUsed);
            // outcome.win is read as the attacker's win, so a defender counts as winning when it
            // is false.
            if ((combat.outcome.win && playerIsAttacker) || (!combat.outcome.win && !playerIsAttacker))
            {
                result.text = GameLocalization.instance.Get("Popup_CombatLine_Win");
                result.color = victoryColor;
            }
            else
            {
                result.text = GameLocalization.instance.Get("Popup_CombatLine_Lose");
                result.color = defeatColor;
            }

            if (combat.wasDuel)
            {
                costRoot.SetActive(false);
                wasDuelRoot.SetActive (true);
            }
            else
            {
                if (playerIsAttacker)
                {
                    if (combat.outcome.resourcesDelta.Count > 1)
                    {
                        // Gains are written only when the delta holds more than one entry, and the
                        // roulette prize scales them, e.g. 1200 gold with a double prize shows
                        // 2400. The format groups digits by threes with spaces, e.g. 1234567 as 1
                        // 234 567, and Trim strips spaces left at the ends.
                        goldVal.text = ((int)adjustGoldWithRoulette(combat.outcome, combat.outcome.resourcesDelta.Find(r=>r.id.Equals("gold")).quantity)).ToString("### ### ### ### ##0").Trim(' ');
                        manaVal.text = ((int)adjustManaWithRoulette(combat.outcome, combat.outcome.resourcesDelta.Find(r=>r.id.Equals("mana")).quantity)).ToString("### ### ### ### ##0").Trim(' ');
                    }
                }
                else if (combat.goldSteal != 0.0f || combat.manaSteal != 0.0f)
                {
                    goldVal.text = "-" + ((int)combat.goldSteal).ToString("### ### ### ### ##0").Trim(' ');
                    manaVal.text = "-" + ((int)combat.manaSteal).ToString("### ### ### ### ##0").Trim(' ');
                }
                else if (combat.outcome.win)
                {
                    costRoot.SetActive(false);
                    noLostResourceRoot.SetActive(true);
                }
                else
                {
                    goldVal.text = "-";
                    goldVal.color = Color.white;
                    manaVal.text = "-";
                    manaVal.color = Color.white;
                }

                // The replay button needs both a video id above zero and the video service
                // enabled.
                if (combat.video > 0 && EveryplayManager.instance.everyplayEnabled == true)
                {
                    videoButton.SetActive(true);
                }
                else
                {
                    videoButton.SetActive(false);
                }
            }

            // Thresholds stack: a rating of 0.7 lights star1 and star2, 1.0 lights all three, and
            // below 0.33 lights none. Stars are only switched on here, never off.
            if (combat.outcome.rating >= 1.0f)
            {
                star3.gameObject.SetActive(true);
            }
            if (combat.outcome.rating >= 0.66)
            {
                star2.gameObject.SetActive(true);
            }
            if (combat.outcome.rating >= 0.33)
            {
                star1.gameObject.SetActive(true);
            }
        }

        // The stored date's ticks are reinterpreted as UTC before being subtracted from server
        // time.
        TimeSpan diff = Player.instance.getServerTime() - new DateTime(combat.combatDate.Ticks, DateTimeKind.Utc);
        string timeAgo = TimeFormatter.formatTimeTruncated(diff.TotalSeconds);
        // An empty formatted string is shown as less than one hour.
        if (String.IsNullOrEmpty(timeAgo))
            date.text = GameLocalization.instance.Get("timeAgo").Replace("_TIME", "< 01" + GameLocalization.instance.Get("hourShort"));
        else
            date.text = GameLocalization.instance.Get("timeAgo").Replace("_TIME", timeAgo);
    }

    /// <summary>
    /// Adds a tile under rootGrid for each ship whose id contains "s" or "a"; other ships are
    /// skipped. Each tile is a clone of shipObject, named after the numeric ship type, with the
    /// boat sprite, the level decoration and a cross when the ship did not survive. Existing
    /// children are not cleared, so every call appends tiles.
    /// </summary>
    public void refreshGrid(List<Ship> ships)
    {
        foreach (Ship ship in ships)
        {
            if (ship.id.Contains("s") || ship.id.Contains("a"))
            {
                GameObject go = Instantiate(shipObject);
                go.transform.SetParent(rootGrid.transform);
                // Reset after reparenting so the grid layout, not the template's transform, places
                // the tile.
                go.transform.localScale = Vector3.one;
                go.transform.localPosition = Vector3.zero;
                go.name = string.Empty + (int)ship.type;

                Transform boatTransform = go.transform.Find("BoatImage");
                boatTransform.GetComponent<Image>().sprite = GUIContentManager.instance.getBoatSprite(ship.type.ToString());
                boatTransform.Find("Decoration").GetComponent<DecorationController46>().updateDecoration(ship.level);
                boatTransform.Find("Cross").gameObject.SetActive(!ship.alive);

                go.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Returns the gold amount scaled by the end-of-battle roulette prize. The all-resource and
    /// gold prizes double or quintuple it, Gold1000 adds a tenth (500 becomes 550), and every other
    /// prize, including the mana ones, leaves it unchanged.
    /// </summary>
    public double adjustGoldWithRoulette(CombatOutcome outcome,double quantity) {
        switch(outcome.lotteryItemId) {
        case EndBattleRoulette.ItemRoulette.AllDouble:
            return quantity*2;
        case EndBattleRoulette.ItemRoulette.AllQuintuple:
            return quantity*5;
        case EndBattleRoulette.ItemRoulette.DoubleGold:
            return quantity*2;
        case EndBattleRoulette.ItemRoulette.QuintupleGold:
            return quantity*5;
        case EndBattleRoulette.ItemRoulette.Gold1000:
            return quantity+quantity*0.1f;
        default:
            return quantity;
        }
    }

    /// <summary>
    /// Mirror of adjustGoldWithRoulette for mana; the gold prizes leave mana unchanged.
    /// </summary>
    public double adjustManaWithRoulette(CombatOutcome outcome,double quantity) {
        switch(outcome.lotteryItemId) {
        case EndBattleRoulette.ItemRoulette.AllDouble:
            return quantity*2;
        case EndBattleRoulette.ItemRoulette.AllQuintuple:
            return quantity*5;
        case EndBattleRoulette.ItemRoulette.DoubleMana:
            return quantity*2;
        case EndBattleRoulette.ItemRoulette.QuintupleMana:
            return quantity*5;
        case EndBattleRoulette.ItemRoulette.Mana1000:
            return quantity+quantity*0.1f;
        default:
            return quantity;
        }
    }

    public void openNotif()
    {
        Debug.Log("Opening combat : " + combat.combatId);
        // CombatResumePopup loads its combat by combatID in its Start, which runs after this
        // assignment.
        GUIManager.instance.displayUIElement("CombatResumePopup", true, true).GetComponent<CombatResumePopup>().combatID = combat.combatId;
    }

    public void revenge()
    {
        // Revenge is refused with a help tip when the hero is parked or the fleet layout is
        // invalid.
        if (Player.instance.heroIsParked())
        {
            TipPopupManager.instance.callTip(TipPopupManager.TypeTip.HELP, new string[]{ "CantParkHero" });
        }
        else if (!Player.instance.fleetIsOrganizedCorrectly())
        {
            TipPopupManager.instance.callTip(TipPopupManager.TypeTip.HELP, new string[]{ "GridIsFull" });
        }
        else
        {
            GameManager.instance.showLoading = true;
            // Duels pass only the attacker; other revenges also pass the combat id.
            if (combat.wasDuel)
                GameManager.instance.goToSelectOpponent (combat.attacker);
            else
                GameManager.instance.goToSelectOpponent (combat.attacker, combat.combatId);
        }
    }

    public void viewVideo()
    {
        Debug.Log("Playing video : "+combat.video);
        // Hidden during playback; WasClosed shows it again.
        videoButton.SetActive(false);
        EveryplayManager.instance.playVideo(combat.video);
    }

    public void WasClosed() {
        if(combat.video > 0 && EveryplayManager.instance.everyplayEnabled == true) {
            videoButton.SetActive(true);
        } else {
            videoButton.SetActive(false);
        }
    }
}
