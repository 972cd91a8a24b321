/*
 * Prices one more bonus medal with diamonds. The price grows geometrically with the number of
 * medals already owned. confirm either sends the purchase or shows the missing-diamonds popup, and
 * then closes the window either way.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class BuyMedalPopup : MonoBehaviour
{

    public UILabel diamondCost;

    int newMedalDiamondCost = 0;

    // Use this for initialization
    void Start()
    {
        //Display the cost of medal
        int medalCount = Player.instance.userData.bonusMedals;
        // Price is base * coef^medals, truncated to int. Example: base 100, coef 2, 3 medals gives
        // 800.
        newMedalDiamondCost = (int)(Player.instance.medalDiamondBasePrice * Mathf.Pow(Player.instance.medalDiamondCoef, medalCount));

        diamondCost.text = newMedalDiamondCost.ToString("### ### ### ### ##0").Trim(' ');
    }

    public void confirm()
    {
            //There is the enough diamonds?
        if ( TipPopupReceiver.instance.isEnoughResources(0, 0, newMedalDiamondCost ) )
        {
            ServerManager.instance.sendBuyMedal();
        }
        else
        {
            //Display a pop up not-enough diamonds
            TipPopupReceiver.instance.displayResourceMissing ( 0, 0, newMedalDiamondCost, null, null, false);
        }

        close();

    }

    public void close()
    {
        GUIManager.instance.hideUIElement(gameObject.name, false, false);
    }


}
