/*
 * Sells gold or mana for diamonds. A minimum gauge shows the current stock and a second slider
 * picks the target fill, both as fractions of the maximum storage. OnSliderChange turns the gap
 * between the two into an amount and a diamond price. confirm sends a purchase for that amount or
 * shows the missing-diamonds popup, and closes the window either way.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class BuyResourcesPopup : MonoBehaviour
{
    public Text diamondCost;

    public Slider minJauge;
    public Slider completeJauge;

    public Text priceResources;

	/// <summary>
	/// Compared with "gold". Any other value is handled as mana.
	/// </summary>
	public string type; //Gold OR Mana

    public Sprite[] pictoResource;
    public Sprite[] barResource;

    public Image pictoResourceImage;
    public Image barResourceImage;

    private int ressourcesInPossession ;
    private int maxRessources;
    private int ressourcesAsked; //How many res ; the input of players
    private int cost ;

    // Use this for initialization
    void Start()
    {
		// Example: max 1000 with 400 held gives minJauge 0.4, and the full slider asks for 600.
		maxRessources = (int) ( type == "gold" ? Player.instance.getCurrentMaxGold () : Player.instance.getCurrentMaxMana () );
        ressourcesInPossession = (int)Player.instance.getResourceById( type ).quantity;
        ressourcesAsked = maxRessources - ressourcesInPossession;
        minJauge.value = (float)ressourcesInPossession / (float)maxRessources;
        completeJauge.value = 1f;

        // Sprite arrays are indexed 0 for gold and 1 for anything else, so each array needs at
        // least two entries.
        pictoResourceImage.sprite = this.pictoResource[type == "gold" ? 0 : 1];
        barResourceImage.sprite = this.barResource[type == "gold" ? 0 : 1];

        OnSliderChange();
    }

    public void OnSliderChange()
    {

        // The target can never go below the current stock, so the amount asked is never negative.
        if (completeJauge.value < minJauge.value)
        {
            completeJauge.value = minJauge.value;
        }

        ressourcesAsked = (int)(completeJauge.value * maxRessources - ressourcesInPossession);
        priceResources.text = ressourcesAsked.ToString("### ### ### ##0").Trim(' ');

		cost = type == "gold" ? Player.instance.computeDiamondCostForThisGold(ressourcesAsked) : Player.instance.computeDiamondCostForThisMana(ressourcesAsked);
        diamondCost.text = cost.ToString("### ### ### ##0").Trim(' ');
    }

    public void confirm()
    {
        if (TipPopupReceiver.instance.isEnoughResources(0, 0, cost))
        {
			// The last argument is the total expected after the purchase.
			ServerManager.instance.sendBuyResource(type, ressourcesAsked, cost, ressourcesInPossession + ressourcesAsked);
        }
        else
        {
            TipPopupReceiver.instance.displayResourceMissing(0, 0, cost, null, null, false);
        }

        close();
    }

    public void close()
    {
        GUIManager.instance.hideUIElement(gameObject.name, false, false);
    }
}
