/*
 * Popup that offers diamonds for missing gold and mana, then buys gold, renovates the market or
 * starts a research or building upgrade. init must run first: it stores the request and prices it,
 * and when the request cannot proceed it closes the popup itself after half a second.
 * buyMissingResources sends the chosen request and then closes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CompleteResourcePopup : MonoBehaviour {

	private int actualGold;
	private int goldNeeded;
	private int manaNeeded;
	public int diamondNeeded;
	public Text multiGoldCost;
	public Text multiManaCost;
	public Text diamondCost;
	public GameObject buttonBoost;
	
	Affectable affectableOwner;
	Research researchAsked;
	
	public Image goldImage;
	public Image manaImage;
	bool addGoldOnly;
	
	public bool isMarket;
	public GameObject constructSound;
	public GameObject researchSound;
	private bool isClosing;

	public void init(Affectable affectable, Research research, int goldMissing,int manaMissing, bool addGoldOnly = false)
	{
		this.addGoldOnly = addGoldOnly;

		goldNeeded = goldMissing;
		manaNeeded = manaMissing;
		
		affectableOwner = affectable;
		researchAsked = research;
		
		// The price is the sum of the gold and mana conversions.
		diamondNeeded = Player.instance.computeDiamondCostForThisGold(goldNeeded);
		diamondNeeded += Player.instance.computeDiamondCostForThisMana(manaNeeded);

		// Closes when there is no owner outside the market, when no research is given, or when the
		// owner already has one running; isClosing then blocks buying during the delay.
		if ((!isMarket && affectableOwner == null) || researchAsked == null || ( affectableOwner != null && !affectableOwner.isCurrentResearchEmpty())) {
			isClosing = true;
			diamondCost.text = "-";
			buttonBoost.GetComponent<Button>().interactable = false;
			Invoke("closeAll", 0.5f);
			return;
		}

		multiGoldCost.text = goldNeeded.ToString("### ### ### ### ##0").Trim(' ');
		multiManaCost.text = manaNeeded.ToString("### ### ### ### ##0").Trim(' ');
		
		// A zero or negative need greys out that icon and its amount.
		if(goldNeeded <= 0 && goldImage != null)
		{
			goldImage.color = new Color(0.5f,0.5f,0.5f,1f);
			multiGoldCost.color = goldImage.color;
		}
		if(manaNeeded <= 0 && manaImage != null)
		{
			manaImage.color = new Color(0.5f,0.5f,0.5f,1f);
			multiManaCost.color = manaImage.color;
		}
		
		diamondCost.text = diamondNeeded.ToString("### ### ### ### ##0").Trim(' ');
	}
	
	public void buyMissingResources()
	{
		if (isClosing)
			return;

		if(TipPopupReceiver.instance.isEnoughResources(0,0,diamondNeeded))
		{
			if(addGoldOnly)
			{
				// The last argument is current gold minus goldGatheredAwaitingSilent plus the
				// amount bought, e.g. 500 - 100 + 300 = 700.
				ServerManager.instance.sendBuyResource("gold", goldNeeded, diamondNeeded, (int)Player.instance.getResourceById("gold").quantity - (int)Player.instance.goldGatheredAwaitingSilent + goldNeeded);
			}
			else 
			{
				if(isMarket)
				{
					ServerManager.instance.sendRenovateMarket(diamondNeeded);
				}
				else
				{
					if(researchAsked != null)
					{
						// A sound is played only for the two listed research types.
						switch(researchAsked.type)
						{
						case "buildingLevel":
							Instantiate(constructSound);
							break;
						case "research":
							Instantiate(researchSound);
							break;
						}
					}
					
					ServerManager.instance.sendStartResearchWithDiamond(researchAsked.id, affectableOwner.buildingId, diamondNeeded);
				}
			}
			
			closeAll();
		}
		else
		{
			// Without enough diamonds the missing-resource tip is shown instead, and the popup
			// stays open.
			TipPopupReceiver.instance.displayResourceMissing(0,0,diamondNeeded);
		}
	}
	
	public void closeAll()
	{
		GUIManager.instance.hideUIElement(gameObject.name);
	}
	public void close()
	{
		GUIManager.instance.hideUIElement(gameObject.name,false);
	}	
}
