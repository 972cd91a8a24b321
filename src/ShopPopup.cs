/*
 * Builds the diamond shop list when the popup starts. Start walks every consumable Unibiller item
 * whose id contains "diamond". It keeps a sale variant only when its base id is listed as on sale,
 * and skips a base item that has a sale running. addItemLine clones either the normal or the
 * alliance row template and fills it from the matching ShopItem. Start then orders the rows by
 * their position value. The filled list later answers whether a purchased id came from an alliance
 * row.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopPopup : MonoBehaviour {
    
    public ShopLine shopLine;
	public ShopLine shopLineAlliance;
	public GameObject lineRoot;
    
    
    /// <summary>
    /// Holds every row created by addItemLine. Start empties it while sorting and then refills it,
    /// so isPurchasedAnAllianceItem can still find rows by id afterwards.
    /// </summary>
    private List<ShopLine> sortShopLineList= new List<ShopLine>();
    
	// Use this for initialization
	void Start () {
		GUIManager.instance.hideUIElement("ActionsUIElement");
		
		foreach(PurchasableItem itm in Unibiller.AllConsumablePurchasableItems){
			if (itm.Id.Contains("diamond")) {
				
				//The items on sale
				if(itm.Id.Contains("sale")){
					//We only add items for which a base item can be purchased
					if(ShopManager.instance.itemsIdOnSale.Contains(itm.Id.Replace("sale",string.Empty))){
						addItemLine(itm);
					}
				}else{
					//If the item is already on sale, it shouldn't be added
					if(!ShopManager.instance.itemsIdOnSale.Contains(itm.Id)){
						addItemLine(itm);
					}
				}
				
			}
		}
	    // Selection sort on the hierarchy. Each pass takes the remaining row with the smallest
	    // position and gives it the next sibling index, so rows end up in ascending position
	    // order.
	    int i = 0;
	    List<ShopLine> allLines = new List<ShopLine>(sortShopLineList);
	    while(sortShopLineList.Count>0)
	    {
	        // Starting sentinel for the minimum. Only a strictly smaller position replaces the
	        // pick, so ties keep list order. A row at or above 999999 falls back to the first
	        // remaining row.
	        int v = 999999;
	        ShopLine best= sortShopLineList[0];
	        foreach(ShopLine sl in sortShopLineList)
	        {
	            if(v > sl.position)
	            {
	                v = sl.position;
	                best = sl;
	            }
	        }
	        best.transform.SetSiblingIndex(i);
	        sortShopLineList.Remove(best);
	        i++;
	    }
	    // The sort loop emptied the list, so every row is put back for later id lookups.
	    sortShopLineList.AddRange(allLines);
	}

	public void addItemLine(PurchasableItem item){
		// Sale ids share the base item's data: removing "sale" from the id gives the ShopItem key.
		ShopItem shopItem = ShopManager.instance.getItem(item.Id.Replace("sale",string.Empty));

		//Adding the item
		GameObject obj;
		bool allianceIncentive =false;
		// The alliance template is used only when the pack grants an alliance bonus and the player
		// belongs to an alliance.
		if(shopItem.allianceBonus>0 && AllianceManager.instance.playerHasAnAlliance()){
			obj = Instantiate(shopLineAlliance.gameObject,shopLineAlliance.transform.position,shopLineAlliance.transform.rotation) as GameObject;
			allianceIncentive = true;
		}else{
			obj = Instantiate(shopLine.gameObject,shopLine.transform.position,shopLine.transform.rotation) as GameObject;
		}
        // After reparenting, scale and local position are reset so the clone sits at the parent's
        // origin at unit scale.
        obj.transform.SetParent(lineRoot.transform);
        obj.transform.localScale = Vector3.one;
		obj.transform.localPosition = Vector3.zero;

		ShopLine script = obj.GetComponent<ShopLine>();
		script.id = item.Id;
		script.icon.sprite = GUIContentManager.instance.getSprite(shopItem.sprite);
		// Keeps only the store title text before the first '(', so "Gems (Game)" becomes "Gems ".
		script.title.text = item.localizedTitle.Split('(')[0];
		script.subTitle.text = shopItem.diamondPrice.ToString();
		script.price.text = item.localizedPriceString;
        // The ShopItem position is a string and is parsed here. Text that is not an integer
        // throws.
        script.position = int.Parse(shopItem.position);

		if(allianceIncentive){
			script.allianceItemActivated = true;
			script.fanion.sprite = AllianceManager.instance.getSpriteAvailableFlag(AllianceManager.instance.alliance.pictoIndex);
			script.fanion.color = AllianceManager.instance.getColorFromHexCode(AllianceManager.instance.alliance.colorHexa);
			script.allianceIcon.sprite = GUIContentManager.instance.getSprite(shopItem.allianceSprite);
			script.allianceSubtitle.text = shopItem.allianceBonus.ToString();
		}
		
		
		//Special handle the sales
        if(item.Id.Contains("sale")){
            script.saleBanner.SetActive(true);
            // Removes '-', '!' and spaces from the configured discount and puts it in place of
            // _PERCENT in the localized "SaleFree" text, so "-20 %!" is inserted as "20%".
            if(!string.IsNullOrEmpty(shopItem.saleDiscount))
                script.discount.text = GameLocalization.instance.Get("SaleFree").Replace("_PERCENT",shopItem.saleDiscount.Replace("-",string.Empty).Replace("!",string.Empty).Replace(" ",string.Empty));
            else
                script.discount.text = string.Empty;
        }else{
            // Non-sale rows hide the banner but can still show the base item's own discount text.
            script.saleBanner.SetActive(false);
            if(!string.IsNullOrEmpty(shopItem.discount))
                script.discount.text = GameLocalization.instance.Get("SaleFree").Replace("_PERCENT",shopItem.discount.Replace("-",string.Empty).Replace("!",string.Empty).Replace(" ",string.Empty));
            else
                script.discount.text = string.Empty;
        }
        script.subTitle.text = "+"+shopItem.diamondQuantity;
		if(allianceIncentive){
			script.allianceSubtitle.text = "+"+shopItem.allianceBonus.ToString();
		}
        script.topSeller.SetActive(shopItem.topSeller);
		sortShopLineList.Add(script);
	}


	/// <summary>
	/// Returns the flag of the first row whose id matches, or false when no row matches or the list
	/// is empty.
	/// </summary>
	public bool isPurchasedAnAllianceItem(string id){
		if(sortShopLineList!=null && sortShopLineList.Count>0){
			foreach(ShopLine shopline in sortShopLineList){
				if(shopline.id==id){
					return shopline.allianceItemActivated;
				}
			}
		}
		return false;
	}

    public void close(){
        GUIManager.instance.hideUIElement("ShopDiamondPopup");
    }
}
