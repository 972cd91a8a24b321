using System;
using PlayerIOClient;

/// <summary>
/// An entry of the shop's catalogue (the "items" of References/Shop): a diamond pack sold for real
/// money (realMoney, its itemId is the store's product id), an item bought with diamonds, or a
/// menu of the shop (filteringKey, the key of the items it lists).
/// </summary>
public class ShopItem
{
	public string itemId;
	// The key of the shop menu that lists this item ("main" for the first page).
	public string menuKey;
	// The menu this item opens; empty for an item that is bought.
	public string filteringKey;
	public bool realMoney;
	public string sprite;
	// Diamonds the item costs, or, for a diamond pack, the diamonds it gives.
	public float diamondPrice;
	public int diamondQuantity;
	// Texts of the promotion shown on the pack ("-20%"), usual and on sale.
	public string discount;
	public string saleDiscount;
	// Place of the pack in the diamond shop, as a number.
	public string position;
	public bool topSeller;
	// Diamonds added for a player in an alliance, with their icon.
	public int allianceBonus;
	public string allianceSprite;

	public ShopItem(DatabaseObject dbo)
	{
		itemId = dbo.GetString("itemId", dbo.Key);
		menuKey = dbo.GetString("menuKey", string.Empty);
		filteringKey = dbo.GetString("filteringKey", string.Empty);
		realMoney = dbo.GetBool("realMoney", false);
		sprite = dbo.GetString("sprite", string.Empty);
		diamondPrice = dbo.GetFloat("diamondPrice", 0f);
		diamondQuantity = dbo.GetInt("diamondQuantity", 0);
		discount = dbo.GetString("discount", string.Empty);
		saleDiscount = dbo.GetString("saleDiscount", string.Empty);
		position = dbo.GetString("position", "0");
		topSeller = dbo.GetBool("topSeller", false);
		allianceBonus = dbo.GetInt("allianceBonus", 0);
		allianceSprite = dbo.GetString("allianceSprite", string.Empty);
	}
}
