/*
 * Offers a single shield of a fixed length for diamonds. Start shows the duration and the cost,
 * which is the per-minute price multiplied by the base duration in minutes. It also triggers the
 * one-time help message. buyShield checks the diamond balance on that same product, then either
 * sends the purchase or shows the missing-diamonds popup, and closes in both cases.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuyShieldPopup : MonoBehaviour
{
    public Text shieldBonusTime;
    public Text diamondCost;

    // Use this for initialization
    void Start()
    {
        // Minutes are turned into seconds before formatting.
        string shieldBonusTimeString = TimeFormatter.formatTimeTruncatedLongString(Player.instance.shieldBaseDurationInMinutes * 60, true, true, true, false, true);
        shieldBonusTime.text = "+" + shieldBonusTimeString;

        diamondCost.text = (Player.instance.shieldBasePricePerMinute * Player.instance.shieldBaseDurationInMinutes).ToString("### ### ### ### ##0").Trim(' ');

        //1 time Tuto
        TipPopupReceiver.instance.helpPapyIfFirstTime(TutorialManager.NPCDisplay.OLD_MESSAGE, "InsuranceHelp", 5, true, false);
    }

    public void buyShield()
    {

        // The cost is recomputed here and truncated to int before the balance check.
        if( TipPopupReceiver.instance.isEnoughResources( 0, 0, (int) ( Player.instance.shieldBasePricePerMinute * Player.instance.shieldBaseDurationInMinutes ) ) )
        {
            ServerManager.instance.sendBuyShield();
        }
        else
        {
            TipPopupReceiver.instance.displayResourceMissing ( 0, 0, (int) (Player.instance.shieldBasePricePerMinute * Player.instance.shieldBaseDurationInMinutes), null, null, false );
        }

        close();
    }

    public void close()
    {
        GUIManager.instance.hideUIElement(gameObject.name, false, false);
    }

}
