/*
 * Confirmation popup that also shows a cost with the resource's icon and color.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmPricePopup : ConfirmMessagePopup {

    public int cost;
    public string resource;
    public Text price;
    public Image priceIcon;

    /// <summary>
    /// Hides the base Start but calls it first to fill the shared labels. The format groups
    /// thousands, e.g. 12500 shows as 12 500. A resource other than the three listed keeps the
    /// label's color.
    /// </summary>
    void Start ()
    {
        base.Start ();
        price.text = cost.ToString ("### ### ##0");

        priceIcon.sprite = GUIContentManager.instance.getRewardSprite ("icon" + resource + "64");

        switch (resource) {
        case "diamond":
            price.color = GameManager.instance.diamondColor;
            break;
        case "gold":
            price.color = GameManager.instance.goldColor;
            break;
        case "mana":
            price.color = GameManager.instance.manaColor;
            break;
        }
    }

}
