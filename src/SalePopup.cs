/*
 * Shows the first on-sale shop item with its normal and sale store prices and its diamond amount,
 * and starts the purchase of the sale product when bought.
 */
using UnityEngine;
using UnityEngine.UI;

public class SalePopup : UnityEngine.MonoBehaviour
{
	public ShopItem soldItem = null;
	public Text oldPrice;
	public Text newPrice;
	public Text diamonds;

	public PurchasableItem uniSaleItem;
	public PurchasableItem uniItem;

	void Start()
	{
		//find the item sold
		uniSaleItem = Unibiller.GetPurchasableItemById(ShopManager.instance.itemsIdOnSale[0] + "sale");
		// The sale product's id is the first listed id plus "sale"; the base product and the shop
		// item use that id with "sale" removed.
		uniItem = Unibiller.GetPurchasableItemById(ShopManager.instance.itemsIdOnSale[0].Replace("sale", string.Empty));
		soldItem = ShopManager.instance.getItem(uniSaleItem.Id.Replace("sale",string.Empty));
		
		oldPrice.text = uniItem.localizedPriceString;
		newPrice.text = uniSaleItem.localizedPriceString;
		diamonds.text = soldItem.diamondPrice.ToString();
	}

	public void buyItem()
	{
		ShopManager.instance.initiatePurchase(uniSaleItem.Id);
	}

	public void close()
	{
		GUIManager.instance.hideUIElement("SalePopup",false,false);
	}
}
