/*
 * Builds the offer popup for the player's current shop bundle. It shows one row per reward with a
 * positive amount, joined by copies of a plus sign, along with the time left, the discount and the
 * store price. buy then starts a purchase of the matching store item.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BundlePopup : MonoBehaviour {
    public GameObject plusElement;

    public GameObject worker;
    public Text workerText;

    public GameObject lifeguard;
    public Text lifeguardText;

    public GameObject diamond;
    public Text diamondText;

    public GameObject can;
    public Text canText;

    public GameObject medals;
    public Text medalText;

    public Text timeLeft;

    public Text discount;
    public Text price;

    public string realId;

    public bool invokeShopPopupAfter = false;
    /*

	 * Use this for initialization
	 */

    void Start() {
        init(Player.instance.userData.currentShopBundle);
        if (GameBottomUI.instance != null) {
            GameBottomUI.instance.refreshCurrentBundle();
        }
    }
    public void init(ShopBundle sb) {
        List<Transform> allElements = new List<Transform>();
        if (sb.medals > 0) {
            medals.SetActive(true);
            medalText.text = "+" + sb.medals.ToString();
            allElements.Add(medals.transform);
        }

        if (sb.diamonds > 0) {
            diamond.SetActive(true);
            diamondText.text = "+" + sb.diamonds.ToString();
            allElements.Add(diamond.transform);
        }

        // Workers are capped at the free room, so 8 peasants, a bundle of 5 and a maximum of 10
        // give 2. With no room the count drops to zero or below and the row stays hidden; the cap
        // is written back into the ShopBundle itself.
        if (sb.workerNumber > 0 && Player.instance.peasants.Count + sb.workerNumber > Player.instance.maxWorkersCount) {
            sb.workerNumber = Player.instance.maxWorkersCount - Player.instance.peasants.Count;
        }
        if (sb.workerNumber > 0) {
            worker.SetActive(true);
            workerText.text = "+" + sb.workerNumber.ToString();
            allElements.Add(worker.transform);
        }

        // Lifeguards are capped the same way against maxLifeguard.
        if (sb.lifeguards > 0 && Player.instance.buoysManager.lifeguards.Count + sb.lifeguards > Player.instance.maxLifeguard) {
            sb.lifeguards = Player.instance.maxLifeguard - Player.instance.buoysManager.lifeguards.Count;
        }
        if (sb.lifeguards > 0) {
            lifeguard.SetActive(true);
            lifeguardText.text = "+" + sb.lifeguards.ToString();
            allElements.Add(lifeguard.transform);
        }

        if (sb.canNumber > 0) {
            can.SetActive(true);
            canText.text = "+" + sb.canNumber.ToString();
            allElements.Add(can.transform);
        }

        // Each pass moves a fresh plus copy and then the element to the end, with no plus on the
        // last pass: for A, B, C the order becomes plus, A, plus, B, C.
        for (int i = 0; i < allElements.Count; i++) {
            if (i < allElements.Count - 1) {
                GameObject goPlus = ((GameObject)Instantiate(plusElement, plusElement.transform.position, plusElement.transform.rotation));
                goPlus.transform.parent = plusElement.transform.parent;
                goPlus.transform.localScale = Vector3.one;
                goPlus.SetActive(true);
                goPlus.transform.SetAsLastSibling();
            }
            allElements[i].SetAsLastSibling();
        }

        DateTime endDate = Player.instance.userData.currentBundleStarted.AddSeconds(sb.duration);
        double timeLeftPopup = (endDate - Player.instance.getServerTime()).TotalSeconds;
        // Mathf.Abs shows the size of the difference even after the end time has passed.
        timeLeft.text = TimeFormatter.formatTimeTruncated(Mathf.Abs((float)timeLeftPopup), true, true, true, false);

        // A discount of 0.25 becomes 25%; the int cast cuts toward zero.
        discount.text = GameLocalization.instance.Get("Popup_BundlePopup_Promo").Replace("_PERCENT", ((int)(sb.discount * 100)).ToString() + "%");
        // Every consumable whose id contains the current bundle string sets realId and the price,
        // so the last match wins; with no match, realId keeps its earlier value.
        foreach (PurchasableItem pi in Unibiller.AllConsumablePurchasableItems) {
            Debug.Log(pi.Id);
            if (pi.Id.Contains(Player.instance.userData.currentBundle)) {
                realId = pi.Id;
                price.text = pi.localizedPriceString;
            }
        }
    }

    public void buy() {
        // buy and close both record the same key for the bundle.
        Player.instance.properties.setPinsKey("BP-" + Player.instance.userData.currentShopBundle.bundleId);
        invokeShopPopupAfter = false;
        ShopManager.instance.initiatePurchase(realId);
    }

    public void close() {
        Player.instance.properties.setPinsKey("BP-" + Player.instance.userData.currentShopBundle.bundleId);
        // buy clears this flag, so only a close without buying leads on to the diamond shop.
        if (invokeShopPopupAfter) {
            GUIManager.instance.deleteUIElement(this.gameObject.name);
            GUIManager.instance.displayUIElement("ShopDiamondPopup");
        } else {
            GUIManager.instance.hideUIElement(this.gameObject.name);
        }
    }
}
