/*
 * A single action marker on a session bar. init reads an ActionSession, picks its icon, short
 * label, colour and tooltip text, and registers the marker with the master display. Hovering shows
 * or hides the marker's panel through the master. Combat and campaign markers look up their
 * results in AnalyticsEngine by the id in actionValues[0]. Many other kinds read further fields
 * from actionValues by position, and item purchases are named through getIndex and getItem.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using System.Linq;
using UnityEngine.EventSystems;

public class AnalyticsTimeLinePins : MonoBehaviour , IPointerEnterHandler,  IPointerExitHandler
{
    public AnalyticsDisplayTimeLine master;

    public AnalyticsTimeLineObject clickMaster;
    public ActionSession action;
    public RectTransform rectTrans;
    public Image icon;

    public Text level;    public Text actiontext;

    public List<Color> colorForPins;
    public GameObject panel;

    /// <summary>
    /// Extra detail gathered during init and added under the action's name in the tooltip. Several
    /// cases also use it to hold the lowercased id for the icon lookup.
    /// </summary>
    private string infoSupp = string.Empty;

    public void OnPointerEnter(PointerEventData eventDatas)
    {
        master.showPanel(this.panel);
    }
    public void OnPointerExit(PointerEventData eventDatas)
    {
        master.hidePanel(this.panel);
    }


    /// <summary>
    /// Returns false for action kinds that have no case, and for kill, fisherman and boat-destroyed
    /// events whose first value is 0; in those cases the tooltip text is never set. The display
    /// entry's sprite is the default icon, and a case replaces it only when it finds an id.
    /// colorForPins is read at indexes 0 to 3, so the list needs four colours for the boat-revive
    /// case.
    /// </summary>
    public bool init(ActionSession action, Sprite baseSprite)
    {
        level.text = string.Empty;
        actiontext.text = string.Empty;
        this.icon.sprite = baseSprite;
        this.action = action;
        // Registration happens before any check, so the pin stays in master.allPins even when init
        // returns false.
        this.master.allPins.Add(this);

        switch (action.action)
        {
            case ActionSession.Actions.Combat:
                // With no values the lookup is skipped and c stays null, which leaves the label
                // empty. The label is also left empty when the combat has no outcome.
                Combat c = action.actionValues.Count > 0 ? AnalyticsEngine.instance.combats.Find(next => 
                    { return (next.combatId == action.actionValues[0]); 
                }) : null;
                if (c != null && c.outcome != null)
                {
                    if (c.outcome.win)
                    {
                        actiontext.text = "Win";
                        actiontext.color = this.colorForPins[0];
                    }
                    else
                    {
                        actiontext.text = "Lose";
                        actiontext.color = this.colorForPins[1];
                    }
                }
                break;

            case ActionSession.Actions.Campain:
                CampainResults c2 = action.actionValues.Count > 0 ? AnalyticsEngine.instance.campainResults.Find(next => 
                    { return (next.campainResultId == action.actionValues[0]); 
                }) : null;
                if (c2 != null)
                {
                    this.level.text = c2.level.ToString();
                    if (c2.win)
                    {
                        actiontext.text = "Win";
                        actiontext.color = this.colorForPins[0];
                    }
                    else
                    {
                        actiontext.text = "Lose";
                        actiontext.color = this.colorForPins[1];
                    }
                }
                break;



            case ActionSession.Actions.ResearchStart:

                // The research id is lowercased and prefixed with "icon" to name the sprite; for
                // example, "Dock" asks GUIContentManager for "icondock". That id is also shown in
                // the tooltip. With no values, the placeholder "???" skips the lookup and appears
                // in the tooltip instead.
                infoSupp = action.actionValues.Count > 0 ? action.actionValues[0].ToLower() : "???";
                if (!infoSupp.Contains("???")) icon.sprite = GUIContentManager.instance.getSprite("icon" + infoSupp);
                this.actiontext.text = "Start";
                break;
            case ActionSession.Actions.ResearchBought:

                infoSupp = action.actionValues.Count > 0 ? action.actionValues[0].ToLower() : "???";
                if (!infoSupp.Contains("???")) icon.sprite = GUIContentManager.instance.getSprite("icon" + infoSupp);
                this.actiontext.text = "Finish";
                if (action.actionValues.Count > 1)
                {
                    // actionValues[1] must parse as an int. Otherwise int.Parse throws a
                    // FormatException and init stops part way through.
                    level.text = PriceShortener.shortenPrice(int.Parse(action.actionValues[1]), true);

                }
                this.actiontext.color = this.colorForPins[0];
                break;
            case ActionSession.Actions.ResearchInstantBought:
                infoSupp = action.actionValues.Count > 0 ? action.actionValues[0].ToLower() : "???";
                if (!infoSupp.Contains("???")) icon.sprite = GUIContentManager.instance.getSprite("icon" + infoSupp);
                this.actiontext.text = "Instant";

                if (action.actionValues.Count > 1)
                {
                    level.text = PriceShortener.shortenPrice(int.Parse(action.actionValues[1]), true);
                }

                this.actiontext.color = this.colorForPins[0];
                break;
            case ActionSession.Actions.ResearchFinished:
                infoSupp = action.actionValues.Count > 0 ? action.actionValues[0].ToLower() : "???";
                if (!infoSupp.Contains("???")) icon.sprite = GUIContentManager.instance.getSprite("icon" + infoSupp);
                this.actiontext.text = "Finish";
               
                break;
            case ActionSession.Actions.WorkerBoost:
                break;
            case ActionSession.Actions.BirdKill :
                // A first value of "0" makes init return false before the tooltip is written. A
                // missing value keeps the pin, and a non-integer value throws from int.Parse.
                if (action.actionValues.Count > 0 && int.Parse(action.actionValues[0]) == 0) return false;
                break;

            case ActionSession.Actions.FishermanClicked :
                if (action.actionValues.Count > 0 && int.Parse(action.actionValues[0]) == 0) return false;
                break;
            case ActionSession.Actions.VisitorBoatDestroyed :
                if (action.actionValues.Count > 0 && int.Parse(action.actionValues[0]) == 0) return false;
                break;
            case ActionSession.Actions.missionFinished:
                break;
            case ActionSession.Actions.BoatLost:
                // Boat events carry the boat's kind at index 1 rather than 0, so fewer than two
                // values leaves the default icon.
                infoSupp = action.actionValues.Count > 1 ? action.actionValues[1].ToLower() : "???";
                if (!infoSupp.Contains("???")) icon.sprite = GUIContentManager.instance.getSprite("icon" + infoSupp);
                actiontext.text = "Lost";
                actiontext.color = this.colorForPins[1];
                break;
            case ActionSession.Actions.BoatRez:

                infoSupp = action.actionValues.Count > 1 ? action.actionValues[1].ToLower() : "???";
                if (!infoSupp.Contains("???")) icon.sprite = GUIContentManager.instance.getSprite("icon" + infoSupp);
                this.actiontext.text = "Rez";
                this.actiontext.color = this.colorForPins[0];
                // Overwriting the boat id here means the tooltip shows how the revive was paid
                // rather than which boat it was.
                infoSupp = "with diamonds";
                if (action.actionValues.Count > 2)
                {
                    level.text = PriceShortener.shortenPrice(int.Parse(action.actionValues[2]), true);
                    // actionValues[3] selects the method and colour: "0" means gold with colour 2,
                    // "2" means buoy with colour 1, and "3" means video with colour 3. Any other
                    // value, or no value, keeps diamonds with colour 0. All of this applies only
                    // when a cost is present at index 2.
                    if (action.actionValues.Count > 3 && action.actionValues[3] == "0")
                    {
                        infoSupp = "with gold";
                        actiontext.color = this.colorForPins[2];
                    }
                    if (action.actionValues.Count > 3 && action.actionValues[3] == "2")
                    {
                        infoSupp = "with buoy";
                        actiontext.color = this.colorForPins[1];
                    }
                    if (action.actionValues.Count > 3 && action.actionValues[3] == "3")
                    {
                        infoSupp = "with video";
                        actiontext.color = this.colorForPins[3];
                    }
                }
                break;
            case ActionSession.Actions.BoatNameChanged:
                // The new name is at index 1. With fewer values, the fixed "NameChange" label is
                // shown.
                this.actiontext.text = action.actionValues.Count > 1 ? action.actionValues[1] : "NameChange";
                break;
            case ActionSession.Actions.ItemBought:

                if (action.actionValues.Count > 0)
                {
                    // The product id is matched by substring to a short label; for example, a
                    // value containing "diamondpack3" shows "Pack 3".
                    this.actiontext.text = this.getItem(this.getIndex(action.actionValues[0]));
                }

                break;
            case ActionSession.Actions.MedalsBought:
                break;
            case ActionSession.Actions.WorkerBought:
                break;
            case ActionSession.Actions.WorkerRename:
                this.actiontext.text = action.actionValues.Count > 1 ? action.actionValues[1] : "NameChange";
                break;
            case ActionSession.Actions.VisitFriend:
                break;
            case ActionSession.Actions.AddFriend:
                break;
            case ActionSession.Actions.ResearchResourcesBought:
                infoSupp = action.actionValues.Count > 0 ? action.actionValues[0].ToLower() : "???";
                if (!infoSupp.Contains("???")) icon.sprite = GUIContentManager.instance.getSprite("icon" + infoSupp);
                this.actiontext.text = "Ress.";
                this.actiontext.color = this.colorForPins[0];
                if (action.actionValues.Count > 1)
                {
                    level.text = PriceShortener.shortenPrice(int.Parse(action.actionValues[1]), true);
                }
                break;
            case ActionSession.Actions.LifeguardBought:
                break;
            case ActionSession.Actions.ShieldBought:
                break;
            case ActionSession.Actions.facebookConnection:
                this.actiontext.text = "Connect";
                break;
            case ActionSession.Actions.facebookShare:
                this.actiontext.text = "Share";
                break;
            case ActionSession.Actions.hasBeenAttacked:
                // Needs at least three values. The tooltip lists them in plain text, while the
                // label wraps each one in a rich-text colour tag taken from colorForPins 0, 1 and
                // 2. For example, values 3, 1 and 2 show as three coloured numbers separated by
                // slashes.
                if (action.actionValues.Count > 2) infoSupp = "Vict : " + action.actionValues[0] + " / Lost : " + action.actionValues[1] + " / Covered : " + action.actionValues[2];
                if (action.actionValues.Count > 2) this.actiontext.text = "<color=#" + ColorUtility.ToHtmlStringRGB(this.colorForPins[0]) + ">" + action.actionValues[0] + "</color>/<color=#" + ColorUtility.ToHtmlStringRGB(this.colorForPins[1]) + ">" + action.actionValues[1] + "</color>/<color=#" + ColorUtility.ToHtmlStringRGB(this.colorForPins[2]) + ">" + action.actionValues[2] + "</color>";
                break;
            case ActionSession.Actions.bundleDisplayed:
                this.actiontext.text = "Displayed";
                break;
            case ActionSession.Actions.bundleBought:
                this.actiontext.text = "Bought";
                this.actiontext.color = this.colorForPins[0];
                break;
            case ActionSession.Actions.WarehouseIsFull:
                this.actiontext.text = "Full";
                this.actiontext.color = this.colorForPins[1];
                break;
            case ActionSession.Actions.Duel:
                if (action.actionValues.Count > 1)
                {
                    // Only "1" at index 1 counts as a win; any other value shows a loss.
                    if (action.actionValues[1] == "1")
                    {
                        this.actiontext.text = "Win";
                        this.actiontext.color = this.colorForPins[0];
                    }
                    else
                    {
                        this.actiontext.text = "Lose";
                        this.actiontext.color = this.colorForPins[1];
                    }
                }
                break;
            case ActionSession.Actions.boatGifted:
                break;
            case ActionSession.Actions.giftRequested:
                break;
            case ActionSession.Actions.KingLevelUp:
                // Level-up markers show the first value, lowercased, as their label, or "?" when
                // there is no value.
                infoSupp = action.actionValues.Count > 0 ? action.actionValues[0].ToLower() : "?";
                this.actiontext.text = infoSupp;
                break;
            case ActionSession.Actions.IslandLevelUp:
                infoSupp = action.actionValues.Count > 0 ? action.actionValues[0].ToLower() : "?";
                this.actiontext.text = infoSupp;
                break;

            // Action kinds without a case get no label and return false.
            default:
                return false;
        }
        // The tooltip is the panel's first child: the display name from master.allActionAllowed,
        // plus infoSupp on a second line when it is set. Find returns null if the action has no
        // entry there, so this line depends on the caller having checked first, as
        // AnalyticsTimeLine.setNewPins does.
        this.panel.transform.GetChild(0).GetComponent<Text>().text = this.master.allActionAllowed.Find(c => c.action == action.action).name+(!string.IsNullOrEmpty(infoSupp)?"\n"+infoSupp:string.Empty);

        return true;
    }


    /// <summary>
    /// The checks run in order and use Contains, so the first matching name decides the result. For
    /// example, an id containing "diamondpack2" returns 2, and an id containing none of the names
    /// returns 0.
    /// </summary>
    public int getIndex(string item)
    {
        if (item.Contains("diamondpack1"))
        {
            return 1;
        }
        else if (item.Contains("diamondpack2"))
        {
            return 2;
        }
        else if (item.Contains("diamondpack3"))
        {
            return 3;
        }
        else if (item.Contains("diamondpack4"))
        {
            return 4;
        }
        else if (item.Contains("diamondpack5"))
        {
            return 5;
        }
        else if (item.Contains("bundlepack1a"))
        {
            return 6;
        }
        else
        {
            return 0;
        }

    }
    /// <summary>
    /// Maps getIndex results to labels. getIndex only returns 0 to 6, so the "unknown" arm is
    /// reached only when another index is passed in.
    /// </summary>
    public string getItem(int index)
    {
        switch (index)
        {
            case 0:
                return "Unk.";
            case 1:
                return "Pack 1";
            case 2:
                return "Pack 2";
            case 3:
                return "Pack 3";
            case 4:
                return "Pack 4";
            case 5:
                return "Pack 5";
            case 6:
                return "Bundle";
            default:
                return "unknown";
        }
    }

}
