using System.Collections.Generic;
using PlayerIOClient;
using UnityEngine;

/// <summary>
/// The shop: its catalogue (References/Shop: "items", read by ShopItem, and "bundles", read by
/// ShopBundle), the player's packs on sale and bundle on offer (the user record's "itemsOnSale" and
/// "currentBundle"), purchases with diamonds (sent to the server, which takes the diamonds) and
/// purchases with real money, asked of the store (Unibill). Only the store's answer that a purchase
/// is paid goes to the server, which credits it; an unpaid answer changes nothing.
/// </summary>
public class ShopManager : MonoBehaviour
{
	public static ShopManager instance;

	public List<ShopItem> items = new List<ShopItem>();
	public List<ShopBundle> bundles = new List<ShopBundle>();
	// Ids of the packs on sale for the player, without the "sale" of the sale product's id.
	public List<string> itemsIdOnSale = new List<string>();

	void Awake()
	{
		if (instance == null) {
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
	}

	void Start()
	{
		if (instance != this) {
			return;
		}
		Unibiller.onPurchaseComplete += onPurchaseComplete;
		Unibiller.onPurchaseFailed += onPurchaseFailed;
		if (ServerManager.instance.islandReady) {
			loadShop();
		} else {
			Events.instance.IslandReadyEvent += loadShop;
		}
	}

	void OnDestroy()
	{
		if (instance != this) {
			return;
		}
		Unibiller.onPurchaseComplete -= onPurchaseComplete;
		Unibiller.onPurchaseFailed -= onPurchaseFailed;
		if (Events.instance != null) {
			Events.instance.IslandReadyEvent -= loadShop;
		}
	}

	// The island is loaded once the user record is in Player, so the player's offers can be read.
	void loadShop()
	{
		Events.instance.IslandReadyEvent -= loadShop;
		ServerManager.instance.pioclient.BigDB.Load("References", "Shop", dbo => {
			items.Clear();
			bundles.Clear();
			if (dbo == null) {
				Debug.LogWarning("No shop catalogue");
			} else {
				DatabaseArray itemArray = dbo.GetArray("items");
				for (int i = 0; itemArray != null && i < itemArray.Count; i++) {
					items.Add(new ShopItem(itemArray.GetObject(i)));
				}
				DatabaseArray bundleArray = dbo.GetArray("bundles");
				for (int i = 0; bundleArray != null && i < bundleArray.Count; i++) {
					bundles.Add(new ShopBundle(bundleArray.GetObject(i)));
				}
			}
			User user = Player.instance.userData;
			itemsIdOnSale = new List<string>(user.itemsOnSale);
			user.currentShopBundle = string.IsNullOrEmpty(user.currentBundle) ? null : bundles.Find(b => b.bundleId == user.currentBundle);
			if (GameBottomUI.instance != null) {
				GameBottomUI.instance.refreshCurrentBundle();
			}
		}, error => Debug.LogWarning(error.Message));
	}

	/// <summary>
	/// Null when the catalogue has no such item.
	/// </summary>
	public ShopItem getItem(string itemId)
	{
		return items.Find(i => i.itemId == itemId);
	}

	/// <summary>
	/// The items the shop menu of this key lists, in catalogue order.
	/// </summary>
	public List<ShopItem> getItemsWithKey(string filteringKey)
	{
		return items.FindAll(i => i.menuKey == filteringKey);
	}

	/// <summary>
	/// One of the item, for its price in diamonds; the server takes the diamonds and gives the item.
	/// Without the diamonds, the shop of diamonds is offered instead.
	/// </summary>
	public void buyShopItem(string itemId)
	{
		ShopItem item = getItem(itemId);
		int cost = (int)item.diamondPrice;
		if (TipPopupReceiver.instance.isEnoughResources(0, 0, cost)) {
			ServerManager.instance.sendBuyShopItem(itemId, 1);
		} else {
			TipPopupReceiver.instance.displayResourceMissing(0, 0, cost);
		}
	}

	/// <summary>
	/// Asks the store to sell this product for real money; the store answers later.
	/// </summary>
	public void initiatePurchase(string productId)
	{
		PurchasableItem product = Unibiller.GetPurchasableItemById(productId);
		if (product == null) {
			Debug.LogWarning("No store product " + productId);
			return;
		}
		Unibiller.initiatePurchase(product);
	}

	// Paid: the server credits the product, with the alliance's bonus when the diamond shop showed
	// it on that pack.
	void onPurchaseComplete(PurchasableItem product)
	{
		bool allianceBonus = false;
		GameObject shop = GUIManager.instance.currentElements.Find(e => e != null && e.name == "ShopDiamondPopup");
		if (shop != null && shop.GetComponent<ShopPopup>() != null) {
			allianceBonus = shop.GetComponent<ShopPopup>().isPurchasedAnAllianceItem(product.Id);
		}
		ServerManager.instance.sendPurchaseCompleted(product.Id, allianceBonus);
	}

	void onPurchaseFailed(PurchasableItem product)
	{
		Debug.Log("Purchase not completed: " + product.Id);
	}
}
