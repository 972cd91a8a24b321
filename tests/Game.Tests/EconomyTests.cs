using System;
using System.Collections.Generic;
using System.Linq;
using PlayerIOClient;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// The economy of the game client: purchases with diamonds, the real-money offers and the rescue of
// sunk boats, from their popups through Player, ShopManager, RescueManager and ServerManager.
public class EconomyTests : Scene
{
	public EconomyTests() {
		SeedGame();
		// A gunner sunk an hour ago, and one lifeguard holding one buoy.
		PlayerIO.SharedBigDB.Put("Boats", "player1", new DatabaseObject().Set("ships", new DatabaseArray()
			.Add(new DatabaseObject().Set("id", "h0").Set("type", "hero").Set("level", 1).Set("position", 4))
			.Add(new DatabaseObject().Set("id", "s1").Set("type", "gunner").Set("level", 2).Set("xp", 100).Set("alive", false)
				.Set("rezCost", 5).Set("lastFight", DateTime.UtcNow.AddHours(-1)))));
		PlayerIO.SharedBigDB.Put("Buoy", "player1", new DatabaseObject().Set("count", 1)
			.Set("lifeguards", new DatabaseArray().Add(new DatabaseObject().Set("id", 0))));
		Scenes.Game();
		EngineLoop.Frames(12);
		GUIManager.instance.uiRoot = new GameObject("UIRoot").transform;
		GUIManager.instance.uiElements.Add(EngineLoop.Prefab("ShopDiamondPopup"));
		BuildTips();
	}

	static T Open<T>(string name) where T : Component {
		T popup = GUIManager.instance.displayUIElement(name).GetComponent<T>();
		EngineLoop.Frame();
		return popup;
	}

	// Each popup shows its price from Player's rules, and sends its purchase.
	[Fact]
	public void DiamondPurchasesShowThePriceAndAskTheServer() {
		Prefab<BuyMedalPopup>("BuyMedalPopup");
		Prefab<BuyShieldPopup>("BuyShieldPopup");
		Prefab<RecruitPopup>("RecruitPopup");
		BuyResourcesPopup gold = Prefab<BuyResourcesPopup>("BuyResourcesPopup");
		gold.type = "gold";
		gold.pictoResource = gold.barResource = new Sprite[2];

		BuyMedalPopup medal = Open<BuyMedalPopup>("BuyMedalPopup");
		Assert.Equal("10", medal.diamondCost.text);
		medal.confirm();
		BuyShieldPopup shield = Open<BuyShieldPopup>("BuyShieldPopup");
		Assert.Equal("24", shield.diamondCost.text);
		shield.buyShield();
		RecruitPopup worker = Open<RecruitPopup>("RecruitPopup");
		Assert.Equal("50", worker.diamondCost.text);
		worker.confirm();
		// 500 gold of a 1000 cap: the slider asks for the rest, 5 diamonds at 100 gold each.
		BuyResourcesPopup resources = Open<BuyResourcesPopup>("BuyResourcesPopup");
		Assert.Equal(("500", "5"), (resources.priceResources.text, resources.diamondCost.text));
		resources.confirm();

		Assert.Equal(new[] { "buyMedal", "buyShield", "buyPeasant", "buyResource" }, Sent.Select(m => m.Type).Where(t => t.StartsWith("buy")));
		Assert.Equal("gold,500,5,1000", Last("buyResource"));
		Assert.False(GUIManager.instance.isUIDisplayed("BuyResourcesPopup"));
	}

	// The medal's price grows with the medals bought; without the diamonds the shop opens instead.
	[Fact]
	public void AMedalTooDearOpensTheDiamondShop() {
		Prefab<BuyMedalPopup>("BuyMedalPopup");
		Deliver("bonusMedalsChanged", 3);
		BuyMedalPopup medal = Open<BuyMedalPopup>("BuyMedalPopup");
		Assert.Equal("80", medal.diamondCost.text);
		medal.confirm();
		Assert.DoesNotContain(Sent, m => m.Type == "buyMedal");
		Assert.True(GUIManager.instance.isUIDisplayed("ShopDiamondPopup"));
	}

	// The slider never asks for less than the stock, and a part of a diamond costs a whole one.
	[Fact]
	public void TheResourceSliderStopsAtTheStockAndRoundsTheCostUp() {
		BuyResourcesPopup prefab = Prefab<BuyResourcesPopup>("BuyResourcesPopup");
		prefab.type = "mana";
		prefab.pictoResource = prefab.barResource = new Sprite[2];
		BuyResourcesPopup mana = Open<BuyResourcesPopup>("BuyResourcesPopup");
		mana.completeJauge.value = 0.1f;
		mana.OnSliderChange();
		Assert.Equal((0.2f, "0", "0"), (mana.completeJauge.value, mana.priceResources.text, mana.diamondCost.text));
		mana.completeJauge.value = 0.301f;
		mana.OnSliderChange();
		Assert.Equal(("101", "2"), (mana.priceResources.text, mana.diamondCost.text));
	}

	// Missing gold is bought with diamonds and the research starts; with a research running the
	// popup sells nothing and closes.
	[Fact]
	public void MissingGoldIsBoughtAndTheResearchStarts() {
		CompleteResourcePopup prefab = Prefab<CompleteResourcePopup>("CompleteResourcePopup");
		prefab.buttonBoost.AddComponent<Button>();
		prefab.constructSound = EngineLoop.Prefab("ConstructSound");
		Affectable warehouse = IslandTests.Building("warehouse", Affectable.taskType.None);
		EngineLoop.Frame();
		Deliver("ressourceChanged", 40f, 200f, 50f);

		TipPopupReceiver.instance.displayResourceMissing(100, 0, 0, warehouse, Player.instance.getResearch("warehouse"));
		CompleteResourcePopup popup = GUIManager.instance.currentElements.Last().GetComponent<CompleteResourcePopup>();
		Assert.Equal(("60", "1"), (popup.multiGoldCost.text, popup.diamondCost.text));
		popup.buyMissingResources();
		Assert.Equal("warehouse,warehouse,1", Last("startResearchWithDiamond"));
		Assert.False(GUIManager.instance.isUIDisplayed("CompleteResourcePopup"));

		warehouse.currentResearch = Player.instance.getResearch("warehouse");
		TipPopupReceiver.instance.displayResourceMissing(100, 0, 0, warehouse, warehouse.currentResearch);
		popup = GUIManager.instance.currentElements.Last().GetComponent<CompleteResourcePopup>();
		popup.buyMissingResources();
		EngineLoop.Seconds(0.6f);
		Assert.Single(Sent, m => m.Type == "startResearchWithDiamond");
		Assert.False(GUIManager.instance.isUIDisplayed("CompleteResourcePopup"));
	}

	// A lifeguard costs the price of the count held; he is added at once and starts on a free
	// buoy; at the cap the popup closes.
	[Fact]
	public void ALifeguardIsRecruitedUpToTheCap() {
		Prefab<RecruitLifeguardPopup>("RecruitLifeguardPopup");
		RecruitLifeguardPopup popup = Open<RecruitLifeguardPopup>("RecruitLifeguardPopup");
		Assert.Equal("40", popup.diamondCost.text);
		popup.confirm();
		List<Lifeguard> guards = Player.instance.buoysManager.lifeguards;
		Assert.Equal(2, guards.Count);
		Assert.Equal(new[] { true, false }, guards.Select(g => g.isWorking));
		Assert.Single(Sent, m => m.Type == "recruitLifeguard");

		guards.Add(new Lifeguard(2));
		Open<RecruitLifeguardPopup>("RecruitLifeguardPopup");
		Assert.False(GUIManager.instance.isUIDisplayed("RecruitLifeguardPopup"));
	}

	// The diamond shop lists the store's packs from the catalogue; the store answers unpaid,
	// which changes nothing; only a purchase a test marks paid goes to the server.
	[Fact]
	public void TheDiamondShopAsksTheStoreAndAnUnpaidAnswerChangesNothing() {
		ShopPopup prefab = Prefab<ShopPopup>("ShopDiamondPopup");
		prefab.shopLine = Scenes.Panel<ShopLine>("ShopLine", true);
		prefab.shopLineAlliance = Scenes.Panel<ShopLine>("ShopLineAlliance", true);
		GUIManager.instance.uiElements.RemoveAll(e => e.name == "ShopDiamondPopup" && e.GetComponent<ShopPopup>() == null);
		ShopPopup shop = Open<ShopPopup>("ShopDiamondPopup");
		ShopLine[] lines = shop.lineRoot.GetComponentsInChildren<ShopLine>();
		Assert.Equal(new[] { "diamondpack1", "diamondpack2" }, lines.Select(l => l.id));
		Assert.Equal(("Bag of diamonds ", "+100", "2.99 EUR"), (lines[0].title.text, lines[0].subTitle.text, lines[0].price.text));
		Assert.True(lines[1].topSeller.activeSelf);

		lines[1].buy();
		EngineLoop.Frames(2);
		Assert.DoesNotContain(Sent, m => m.Type == "purchaseCompleted");
		Assert.Equal(50f, Player.instance.getResourceQuantity("diamond"));

		Unibiller.MarkNextPurchasePaidForTest("diamondpack2");
		lines[1].buy();
		EngineLoop.Frames(2);
		Assert.Equal("diamondpack2,False", Last("purchaseCompleted"));

		// In an alliance, the pack that carries its bonus tells the server so.
		shop.close();
		AllianceManager.instance.availableFlags = new Sprite[1];
		AllianceManager.instance.alliance = new Alliance(new DatabaseObject().Set("name", "Sharks").Set("colorHexa", "0000FF").Set("pictoIndex", 0));
		lines = Open<ShopPopup>("ShopDiamondPopup").lineRoot.GetComponentsInChildren<ShopLine>();
		Unibiller.MarkNextPurchasePaidForTest("diamondpack2");
		lines[1].buy();
		EngineLoop.Frames(2);
		Assert.Equal("diamondpack2,True", Last("purchaseCompleted"));
	}

	// A pack on sale is listed by its sale product instead of its usual one, and the sale popup
	// shows both prices and buys the sale product.
	[Fact]
	public void APackOnSaleReplacesItsUsualProduct() {
		ShopManager.instance.itemsIdOnSale.Add("diamondpack1");
		ShopPopup prefab = Prefab<ShopPopup>("ShopDiamondPopup");
		prefab.shopLine = Scenes.Panel<ShopLine>("ShopLine", true);
		prefab.shopLineAlliance = prefab.shopLine;
		GUIManager.instance.uiElements.RemoveAll(e => e.name == "ShopDiamondPopup" && e.GetComponent<ShopPopup>() == null);
		ShopPopup shop = Open<ShopPopup>("ShopDiamondPopup");
		ShopLine[] lines = shop.lineRoot.GetComponentsInChildren<ShopLine>();
		Assert.Equal(new[] { "diamondpack1sale", "diamondpack2" }, lines.Select(l => l.id));
		Assert.True(lines[0].saleBanner.activeSelf);
		Assert.Equal("20% off", lines[0].discount.text);

		Prefab<SalePopup>("SalePopup");
		SalePopup sale = Open<SalePopup>("SalePopup");
		Assert.Equal(("2.99 EUR", "1.99 EUR", "100"), (sale.oldPrice.text, sale.newPrice.text, sale.diamonds.text));
		Unibiller.MarkNextPurchasePaidForTest("diamondpack1sale");
		sale.buyItem();
		EngineLoop.Frame();
		Assert.Equal("diamondpack1sale,False", Last("purchaseCompleted"));
	}

	// The bundle offered to the player: its rows within the free worker places, the store's price,
	// and its countdown, which hides the offer once it is over.
	[Fact]
	public void TheBundleShowsWhatFitsAndCountsDown() {
		User user = Player.instance.userData;
		user.currentBundle = "bundle1";
		user.currentBundleStarted = Player.instance.getServerTime().AddHours(-19.5);
		user.currentShopBundle = ShopManager.instance.bundles.Single();
		user.currentShopBundle.workerNumber = 5;
		BundlePopup prefab = Prefab<BundlePopup>("BundlePopup");
		foreach (GameObject row in new[] { prefab.plusElement, prefab.worker, prefab.lifeguard, prefab.diamond, prefab.can, prefab.medals }) {
			row.SetActive(false);
		}
		BundlePopup bundle = Open<BundlePopup>("BundlePopup");
		Assert.Equal(("+3", "+300", "4.99 EUR", "bundle1"), (bundle.workerText.text, bundle.diamondText.text, bundle.price.text, bundle.realId));
		Assert.False(bundle.lifeguard.activeSelf);
		Assert.Equal("4h 29m", bundle.timeLeft.text);
		bundle.buy();
		EngineLoop.Frame();
		Assert.DoesNotContain(Sent, m => m.Type == "purchaseCompleted");
		Assert.True(Player.instance.properties.playerPrefsHasPinsKey("BP-bundle1"));

		// Seconds before the end the countdown shows a minute, then the offer hides.
		user.currentBundleStarted = Player.instance.getServerTime().AddSeconds(5 - 86400);
		BundleController countdown = Scenes.Panel<BundleController>("BundleLabel");
		Assert.Equal("1min", countdown.label.text);
		EngineLoop.Seconds(10.1f);
		Assert.False(countdown.gameObject.activeSelf);
	}

	// The menu shop: a menu item opens its menu, an item is bought for diamonds, back returns.
	[Fact]
	public void TheMenuShopOpensMenusAndBuysItemsWithDiamonds() {
		ShopUI shop = Scenes.Panel<ShopUI>("ShopUI");
		shop.gridParent = new GameObject("Grid").AddComponent<UIGrid>();
		GameObject cell = EngineLoop.Prefab("Cell");
		foreach (string child in new[] { "icon", "Label", "price", "diamondIcon" }) {
			GameObject go = new GameObject(child);
			go.transform.SetParent(cell.transform);
			if (child == "icon") go.AddComponent<UISprite>(); else if (child != "diamondIcon") go.AddComponent<UILabel>();
		}
		cell.AddComponent<ButtonMessageParam>();
		shop.exempleCell = cell;
		EngineLoop.Frames(2);
		Assert.Equal(new[] { "resources" }, shop.gridParent.transform.Cast<Transform>().Select(t => t.name));
		Assert.Equal("50", shop.diamonds.text);

		shop.selectCell("resources");
		EngineLoop.Frame();
		Transform can = shop.gridParent.transform.Cast<Transform>().Single();
		Assert.Equal(("koaluitem1", "2"), (can.name, can.Find("price").GetComponent<UILabel>().text));
		shop.selectCell("koaluitem1");
		Assert.Equal("koaluitem1,1", Last("buyShopItem"));
		shop.back();
		EngineLoop.Frame();
		Assert.Equal(("main", false), (shop.currentFilteringKey, shop.backButton.activeSelf));
	}

	static RezBoatPopup RezPrefab() {
		RezBoatPopup prefab = Prefab<RezBoatPopup>("RezBoatPopup");
		prefab.button = prefab.gameObject.AddComponent<ResearchButton>();
		prefab.deco = prefab.gameObject.AddComponent<DecorationController46>();
		prefab.gameObject.AddComponent<UIAnimationController>();
		return prefab;
	}

	// A sunk boat is rescued for diamonds: the server is asked, and with no other boat to
	// rescue the popup closes.
	[Fact]
	public void ASunkBoatIsRescuedForDiamonds() {
		RezPrefab();
		Deliver("researchCompleted", "shipYard", 2);
		GameObject go = GUIManager.instance.displayUIElement("RezBoatPopup");
		RezBoatPopup popup = go.GetComponent<RezBoatPopup>();
		popup.ship = RescueManager.instance.deadBoatsToCheck.Single();
		EngineLoop.Frame();
		Assert.Equal(("Gunner", "5", "1", "25%"), (popup.boatName.text, popup.diamondPrice.text, popup.buoyLeft.text, popup.xpLeft.text));
		Assert.Equal((true, false, true), (popup.buoyButton.activeSelf, popup.diamButton.activeSelf, popup.buttonPanel.activeSelf));

		popup.payDiamond();
		Assert.Equal("s1,5", Last("rescueShip"));
		Assert.Empty(RescueManager.instance.deadBoatsToCheck);
		Assert.False(GUIManager.instance.isUIDisplayed("RezBoatPopup"));
		Deliver("shipRescued", "s1");
		Assert.Empty(RescueManager.instance.deadBoats);
	}

	// The video rescue: a skipped video rescues nothing; a finished one asks the server and counts
	// the view; the next video waits for its cooldown.
	[Fact]
	public void OnlyAWatchedVideoRescuesTheBoat() {
		RezPrefab();
		Deliver("researchCompleted", "shipYard", 2);
		RezBoatPopup popup = GUIManager.instance.displayUIElement("RezBoatPopup").GetComponent<RezBoatPopup>();
		popup.ship = RescueManager.instance.deadBoatsToCheck.Single();
		EngineLoop.Frame();
		popup.payVideo();
		EngineLoop.Frames(2);
		Assert.DoesNotContain(Sent, m => m.Type == "rescueWithVideo");
		Assert.True(GUIManager.instance.isUIDisplayed("RezBoatPopup"));

		int views = Apsalar.events.Count;
		Advertisement.SetNextResultForTest(ShowResult.Finished);
		popup.payVideo();
		EngineLoop.Frames(2);
		Assert.Equal("s1", Last("rescueWithVideo"));
		Assert.Equal(new[] { "AdView" }, Apsalar.events.Skip(views));

		Player.instance.userData.lastVideoUsed = Player.instance.getServerTime();
		RescueManager.instance.deadBoatsToCheck.Add(RescueManager.instance.deadBoats.Single());
		popup = GUIManager.instance.displayUIElement("RezBoatPopup").GetComponent<RezBoatPopup>();
		popup.ship = RescueManager.instance.deadBoatsToCheck.Single();
		EngineLoop.Frame();
		Assert.Equal((false, true), (popup.videoButton.activeSelf, popup.videoOffButton.activeSelf));
	}

	// A buoy rescues for free and sets an idle lifeguard to work; a full fleet offers no rescue;
	// giving the boat up asks for a confirmation first.
	[Fact]
	public void ABuoyRescuesAndAFullFleetCannot() {
		RezPrefab();
		Prefab<ConfirmMessagePopup>("ConfirmPopup");
		RezBoatPopup popup = GUIManager.instance.displayUIElement("RezBoatPopup").GetComponent<RezBoatPopup>();
		popup.ship = RescueManager.instance.deadBoatsToCheck.Single();
		EngineLoop.Frame();
		Assert.Equal((false, true), (popup.buttonPanel.activeSelf, popup.fleetFullPanel.activeSelf));

		popup.delete();
		EngineLoop.Frame();
		GUIManager.instance.currentElements.Last().GetComponent<ConfirmMessagePopup>().confirm();
		Assert.Equal("s1", Last("abandonShip"));
		EngineLoop.Seconds(1f);
		Assert.False(GUIManager.instance.isUIDisplayed("RezBoatPopup"));

		// The beach's lifeguards, as the island holds them.
		GameObject beach = new GameObject("Swimmers");
		beach.SetActive(false);
		beach.AddComponent<SwimmerManager>().transformAvailable = beach.transform;
		beach.SetActive(true);

		RescueManager.instance.deadBoatsToCheck.Add(RescueManager.instance.deadBoats.Single());
		Deliver("researchCompleted", "shipYard", 2);
		popup = GUIManager.instance.displayUIElement("RezBoatPopup").GetComponent<RezBoatPopup>();
		popup.ship = RescueManager.instance.deadBoatsToCheck.Single();
		EngineLoop.Frame();
		popup.payBuoy();
		Assert.Equal("s1", Last("rescueWithBuoy"));
		Assert.Equal((0, true), (Player.instance.buoysManager.count, Player.instance.buoysManager.lifeguards[0].isWorking));
	}

	// Rescuing all the sunk boats: the total costs, one rescue asked a boat; when they do not fit
	// beside the fleet, no rescue is offered.
	[Fact]
	public void AllSunkBoatsAreRescuedWhenTheyFit() {
		RescueAllBoatsPopup prefab = Prefab<RescueAllBoatsPopup>("RescueAllBoatsPopup");
		prefab.shipGrid = new GameObject("Grid").AddComponent<UIGrid>();
		prefab.shipGrid.transform.SetParent(prefab.transform);
		prefab.shipObject = EngineLoop.Prefab("DeadShip");
		new GameObject("XpSection").AddComponent<DecorationController>().transform.SetParent(prefab.shipObject.transform);
		RescueAllBoatsPopup popup = Open<RescueAllBoatsPopup>("RescueAllBoatsPopup");
		Assert.Equal((false, true), (popup.okButton.activeSelf, popup.errorMessage.activeSelf));
		popup.close();

		Deliver("researchCompleted", "shipYard", 2);
		popup = Open<RescueAllBoatsPopup>("RescueAllBoatsPopup");
		Assert.Equal(("5", "500"), (popup.diamondCost.text, popup.goldCostLabel.text));
		popup.SendMessage("rescueAllGold");
		Assert.Equal("s1,500", Last("rescueShipGold"));
	}

	// The harbour lists the boats lost in the last day; one is rescued back into the harbour when
	// the player has the diamonds.
	[Fact]
	public void TheHarbourRescuesABoatLostToday() {
		HarbourInfosPopup prefab = Prefab<HarbourInfosPopup>("HarbourInfosPopup");
		prefab.shipListRoot.AddComponent<UITable>();
		prefab.defaultShipObject = Scenes.Panel<DeadShipButton>("DeadShipButton", true).gameObject;
		BoatsManager.instance.gameBoats.Add(Scenes.Panel<ShipData>("gunner", true).gameObject);
		BoatsManager.instance.gameBoats.Last().GetComponent<ShipData>().ship = Player.instance.ships.Last();
		BoatsManager.instance.gameBoats.Last().GetComponent<ShipData>().shipIcon = GUIContentManager.instance.getSprite("icongunner");
		Affectable harbour = IslandTests.Building("harbour", Affectable.taskType.None);
		EngineLoop.Frame();
		harbour.displayHarbourInfos();
		EngineLoop.Frame();
		HarbourInfosPopup popup = GUIManager.instance.currentElements.Last().GetComponent<HarbourInfosPopup>();
		DeadShipButton row = popup.shipListRoot.GetComponentInChildren<DeadShipButton>();
		Assert.Equal("5", row.gemCost.text);

		popup.showShipDetails(row.ship);
		Assert.True(popup.rescueButton.activeSelf);
		popup.rescue();
		Assert.Equal("s1,5", Last("rescueShip"));
		Assert.Contains(BoatGridManager.instance.getAllBoatsInHarbour(false), b => b.ship.id == "s1");
		Assert.False(GUIManager.instance.isUIDisplayed("HarbourInfosPopup"));
	}

	// Cans are bought by steps of the slider, from the first step above the stock; only the added
	// part is paid, at the catalogue's price of a can.
	[Fact]
	public void CansAreBoughtByStepsAboveTheStock() {
		BuyCansPopup prefab = Prefab<BuyCansPopup>("BuyCansPopup");
		prefab.boostSlider = new GameObject("Slider").AddComponent<UISlider>();
		prefab.boostSlider.transform.SetParent(prefab.transform);
		prefab.boostSlider.foreground = new GameObject("Foreground").transform;
		prefab.boostSlider.foreground.SetParent(prefab.boostSlider.transform);
		prefab.cansMax = 100;
		prefab.numberOfSteps = 5;
		BuyCansPopup cans = Open<BuyCansPopup>("BuyCansPopup");
		Assert.Equal(("/ 100", 1), (cans.cansMaxCount.text, cans.minStep));
		cans.boostSlider.sliderValue = 0f;
		cans.SendMessage("OnSliderChange");
		Assert.Equal((0.25f, "25", "50"), (cans.boostSlider.sliderValue, cans.cansCount.text, cans.diamondCost.text));
		cans.boostSlider.sliderValue = 0.5f;
		cans.SendMessage("OnSliderChange");
		Assert.Equal("100", cans.diamondCost.text);
		cans.confirm();
		Assert.DoesNotContain(Sent, m => m.Type == "buyShopItem");
		Assert.True(GUIManager.instance.isUIDisplayed("ShopDiamondPopup"));

		cans = Open<BuyCansPopup>("BuyCansPopup");
		cans.boostSlider.sliderValue = 0.25f;
		cans.SendMessage("OnSliderChange");
		cans.confirm();
		Assert.Equal("koaluitem1,25", Last("buyShopItem"));
	}
}
