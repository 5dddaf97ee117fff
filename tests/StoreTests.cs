using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The stores, the inventory, equipment, the visit counter and real-money purchases, in the example's boot scene.
public class StoreTests : GameTest
{
	const int QuickRecovery = 888789564, SecondChance = 94307361, Ron = 73439859, Goji = 337697514, MagmaRon = 6011, Slot = 6001;

	public StoreTests()
	{
		// the game's statics outlive an engine reset: the billing answers and handlers of earlier boots go with it
		foreach (Type t in new[] { typeof(IABAndroidManager), typeof(AmazonIAPManager), typeof(PurchaseManager) })
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
		PurchaseManager.checkedBillingSupport = PurchaseManager.succeededBillingSupport = PurchaseManager.reportedBillingFailure = false;
	}

	public override void Dispose()
	{
		IABAndroid.testPays = IABAndroid.testCancels = IABAndroid.testNoBilling = AmazonIAP.testPays = false;
		MasterObject.build.amazonIAP = false;
		base.Dispose();
	}

	// the example's start without the online login (OnlineTests covers it), up to the main menu; now: the visit counter's clock
	void Start(string now = null)
	{
		Boot();
		GameObject.Find("LoginMasterObject").SetActive(false);
		if (now != null) DayCounter.instance.debugOverrideNow = now;
		// without the login's wait, MasterObject's start would spawn PurchaseManager before the referencer registered it
		GameObject.Find("ResourceReferencer").SendMessage("Start");
		Assert.True(FramesUntil(() => MasterObject.initialized && GUIMainScreen.instance.gameObject.activeSelf && PurchaseManager.checkedBillingSupport, 600));
	}

	void Restart(string now = null)
	{
		Host.Reset();
		Host.persistentDataPath = saveFolder;
		MasterObject.initialized = false;
		Start(now);
	}

	static InventoryManager Inventory { get { return InventoryManager.instance; } }

	// a text under an active object of that name (a screen, a dialog or a store row's button)
	static string Text(string holder, string name)
	{
		GameObject go = GameObject.Find(holder);
		if (go == null) return null;
		Transform t = go.GetComponent<MUIButton>() != null ? go.transform.parent : go.transform;
		foreach (BitmapTextRenderer r in t.GetComponentsInChildren<BitmapTextRenderer>(true))
			if (r.name == name) return r.text;
		return null;
	}

	// whether the image of that key shows in the row of the button
	static bool Shows(string button, string image)
	{
		return GameObject.Find(button).transform.parent.Find(image).GetComponent<MeshRenderer>().enabled;
	}

	static void OpenStore()
	{
		Assert.True(Click("ButtonStore"));
		Host.Frame();
	}

	[Fact]
	public void StorePurchaseTakesThePriceWhenTheBalanceIsEnoughAndOffersDiamondsWhenShort()
	{
		Start();
		// opened over a screen, the store hides it until Back
		GameObject main = GUIMainScreen.instance.gameObject;
		GUIInGameCurrencyStoreScreen.instance.SetEnabled(true, main);
		Assert.False(main.activeSelf);
		Assert.True(Click("ButtonBack"));
		Assert.True(main.activeSelf);
		OpenStore();
		Assert.Equal("500", Text("GUIInGameCurrencyStoreScreen", "coinsText"));
		Assert.Equal("150", Text("Buy Quick Recovery", "price"));
		Assert.Equal("Owned: 2", Text("Buy Quick Recovery", "count"));

		Assert.True(Click("Buy Quick Recovery"));
		Assert.Equal(350, Inventory.baseCurrency);
		Assert.Equal("350", Text("GUIInGameCurrencyStoreScreen", "coinsText"));
		Assert.Equal("Owned: 3", Text("Buy Quick Recovery", "count"));
		Assert.Contains(QuickRecovery + ":3:", File.ReadAllText(Path.Combine(saveFolder, "savegame.json")));

		Assert.True(Click("Buy Magma Ron"));
		Assert.Equal(350, Inventory.baseCurrency);
		Assert.Equal(0, Inventory.GetItemCount(MagmaRon));
		Assert.Equal("CANNOT AFFORD", Text("TwoButtonDialog(Clone)", "title"));
		Assert.Equal("BUY DIAMONDS", Text("TwoButtonDialog(Clone)", "okbuttontext"));
		Assert.True(Click("ok_button"));
		Assert.True(GUIRealCurrencyStoreScreen.instance.gameObject.activeInHierarchy);

		Inventory.baseCurrency += 1000;
		Assert.Equal("1,350", Text("GUIInGameCurrencyStoreScreen", "coinsText"));
	}

	[Fact]
	public void UpgradeRowsPriceEachLevelShowItsPipsAndEndFullyUpgraded()
	{
		Start();
		Inventory.baseCurrency = 5000;
		OpenStore();
		Assert.Equal("250", Text("Buy Iron Skin", "price"));
		Assert.Equal(250, Inventory.GetNextUpgradeCost(861820905));
		Assert.False(Shows("Buy Iron Skin", "upgrade0"));

		Assert.True(Click("Buy Iron Skin"));
		Assert.Equal(1, Inventory.GetUpgradableItemLevel(861820905));
		Assert.Equal(750, Inventory.GetNextUpgradeCost(861820905));
		Assert.Equal("750", Text("Buy Iron Skin", "price"));
		Assert.Equal("Tougher still.", Text("Buy Iron Skin", "description"));
		Assert.True(Shows("Buy Iron Skin", "upgrade0"));
		Assert.False(Shows("Buy Iron Skin", "upgrade1"));

		Click("Buy Iron Skin");
		Click("Buy Iron Skin");
		Assert.Equal(2000, Inventory.baseCurrency);
		Assert.Equal("", Text("Buy Iron Skin", "price"));
		Assert.Equal("This item is fully upgraded.", Text("Buy Iron Skin", "description"));
		Assert.True(Shows("Buy Iron Skin", "upgrade2"));
		Assert.False(Shows("Buy Iron Skin", "money_icon"));
		Click("Buy Iron Skin");
		Assert.Equal(2000, Inventory.baseCurrency);

		Assert.True(Click("Buy Score Multiplier"));
		Assert.Equal("purchased", Text("Buy Score Multiplier", "purchasedText"));
		Assert.Equal(1000, Inventory.baseCurrency);
	}

	[Fact]
	public void FreeCurrencyRowsShowWhetherCompleteAndTheirClickDoesNothing()
	{
		Start();
		SaveDataInterface.Set("HasLikedApp", true);
		OpenStore();
		Assert.True(GameObject.Find("Get Facebook Like").transform.parent.Find("Complete").gameObject.activeSelf);
		Assert.False(GameObject.Find("Get Facebook Share").transform.parent.Find("Complete").gameObject.activeSelf);
		Assert.True(Click("Get Facebook Share"));
		Assert.Equal(500, Inventory.baseCurrency);
	}

	[Fact]
	public void EquipmentHoldsTheDefaultUntilASkinIsSelectedAndTheSelectionIsKeptAndSpawned()
	{
		Start();
		Assert.Equal(Ron, EquipmentManager.instance.equipmentSlots[Slot]);
		OpenStore();
		Assert.Equal("SELECTED", Text("Buy Ron", "selected"));

		Inventory.baseCurrency = 3000;
		Assert.True(Click("Buy Magma Ron"));
		Assert.Equal(500, Inventory.baseCurrency);
		Assert.Equal(1, Inventory.GetItemCount(MagmaRon));
		Assert.Equal(MagmaRon, EquipmentManager.instance.equipmentSlots[Slot]);
		Assert.Equal("SELECTED", Text("Buy Magma Ron", "selected"));
		Assert.False(Shows("Buy Magma Ron", "locked"));

		Assert.True(Click("Buy Goji"));
		Assert.Equal(500, Inventory.baseCurrency);
		Assert.Equal("SELECTED", Text("Buy Goji", "selected"));
		Assert.Equal("", Text("Buy Magma Ron", "selected"));

		Restart();
		Assert.Equal(Goji, EquipmentManager.instance.equipmentSlots[Slot]);
		GameData.instance.LoadLevel("Level1");
		Assert.True(FramesUntil(() => SplineRock.instance != null && SplineRock.instance.name == "GojiRock(Clone)", 600));
	}

	// the real-money store's first pack, bought with a click
	static void BuyHandful()
	{
		OpenStore();
		Assert.True(Click("ButtonCoins"));
		Host.Frame();
		Assert.Equal("1,000 Diamonds", Text("Buy Handful of Diamonds", "description"));
		Assert.True(Click("Buy Handful of Diamonds"));
	}

	[Fact]
	public void RealMoneyPurchaseAnsweredUnpaidOffersRetryAndCancel()
	{
		Start();
		bool failed = false;
		PurchaseManager.purchaseFailed += () => failed = true;
		BuyHandful();
		Assert.Equal(PurchaseState.PurchasingItem, PurchaseManager.instance.state);
		Assert.True(FramesUntil(() => Text("StatusDialog(Clone)", "message") == "Purchasing. . "));
		Assert.True(FramesUntil(() => GameObject.Find("TwoButtonDialog(Clone)") != null));
		Assert.Equal("Purchase Failed", Text("TwoButtonDialog(Clone)", "title"));
		Assert.Equal("Retry", Text("TwoButtonDialog(Clone)", "okbuttontext"));
		Assert.Equal("Cancel", Text("TwoButtonDialog(Clone)", "cancelbuttontext"));

		Assert.True(Click("ok_button"));
		Assert.Equal(PurchaseState.PurchasingItem, PurchaseManager.instance.state);
		Assert.True(FramesUntil(() => GameObject.Find("TwoButtonDialog(Clone)") != null));
		Assert.True(Click("cancel_button"));
		Assert.Equal(PurchaseState.Idle, PurchaseManager.instance.state);
		Assert.True(failed);

		IABAndroid.testCancels = true;
		Assert.True(Click("Buy Handful of Diamonds"));
		Assert.True(FramesUntil(() => Text("OneButtonDialog(Clone)", "title") == "Purchase Cancelled"));
		Assert.True(Click("ok_button"));
		Assert.Equal(PurchaseState.Idle, PurchaseManager.instance.state);
		Assert.Equal(500, Inventory.baseCurrency);
	}

	[Fact]
	public void PaidPurchaseAddsThePacksDiamondsAndItemsAndSaves()
	{
		IABAndroid.testPays = true;
		Start();
		bool succeeded = false;
		PurchaseManager.purchaseSuceeded += () => succeeded = true;
		PurchaseManager.Purchase(6603);
		Assert.True(FramesUntil(() => succeeded));
		Assert.Equal(15500, Inventory.baseCurrency);
		Assert.Equal(5, Inventory.GetItemCount(QuickRecovery));
		Assert.Equal(4, Inventory.GetItemCount(SecondChance));
		Assert.Contains("15500", File.ReadAllText(Path.Combine(saveFolder, "savegame.json")));
		Assert.Contains("IAP {data=Chest of Diamonds}", log.ToString());
		Assert.Equal("Purchase Complete", Text("OneButtonDialog(Clone)", "title"));
		Assert.Equal("Thank you for buying the Chest of Diamonds!", Text("OneButtonDialog(Clone)", "message"));
	}

	[Fact]
	public void BillingNotSupportedWarnsOnceAndEachTryIsUnavailable()
	{
		IABAndroid.testNoBilling = true;
		Start();
		Assert.True(FramesUntil(() => Text("OneButtonDialog(Clone)", "title") == "Purchasing Not Available"));
		Assert.True(Click("ok_button"));
		for (int i = 0; i < 2; i++) {
			PurchaseManager.Purchase(6601);
			Host.Frame();
			Assert.Equal("Purchases Unavailable", Text("OneButtonDialog(Clone)", "title"));
			Assert.True(Click("ok_button"));
			Host.Frames(30);
			Assert.Null(GameObject.Find("OneButtonDialog(Clone)"));
		}
		Assert.DoesNotContain("IABAndroid stand-in: purchase", log.ToString());
	}

	[Fact]
	public void AmazonBuildAsksForItemDataFirstThenBuysThroughAmazon()
	{
		MasterObject.build.amazonIAP = true;
		Start();
		PurchaseManager.Purchase(6601);
		Assert.True(FramesUntil(() => Text("TwoButtonDialog(Clone)", "title") == "Purchase Failed"));
		string s = log.ToString();
		int request = s.IndexOf("AmazonIAP stand-in: item data request for amazon.diamonds_1000, amazon.diamonds_6000, amazon.diamonds_15000");
		Assert.InRange(request, 0, s.IndexOf("AmazonIAP stand-in: purchase amazon.diamonds_1000 (unpaid)"));
		Assert.DoesNotContain("IABAndroid", s);
	}

	[Fact]
	public void InventoryStartsFromTheDefaultsRefusesWhatItCannotPayAndIsKeptAcrossARestart()
	{
		Start();
		Assert.Equal(500, Inventory.baseCurrency);
		Assert.Equal(2, Inventory.GetItemCount(QuickRecovery));
		foreach (int item in new[] { SecondChance, 1360054354, 2102093352, Ron, Goji }) Assert.Equal(1, Inventory.GetItemCount(item));
		Assert.False(Inventory.AttemptPurchase(600, 0, SecondChance));
		Assert.Equal(500, Inventory.baseCurrency);
		Assert.True(Inventory.AttemptPurchase(200, 0, SecondChance));

		Restart();
		Assert.Equal(300, Inventory.baseCurrency);
		Assert.Equal(2, Inventory.GetItemCount(SecondChance));
		Assert.Equal(2, Inventory.GetItemCount(QuickRecovery));
	}

	[Fact]
	public void SavedInventoryStringIsReadBackAsItemCounts()
	{
		Start();
		SaveDataInterface.Set("SimpleInventoryManager_inventory", SecondChance + ":5:6101:1:6102:1:");
		Inventory.Load();
		Assert.Equal(5, Inventory.GetItemCount(SecondChance));
		Assert.Equal(0, Inventory.GetItemCount(QuickRecovery));
		Assert.Equal(2, Inventory.GetUpgradableItemLevel(861820905));
	}

	[Fact]
	public void VisitCounterReportsTheFirstLaunchAndCountsConsecutiveDays()
	{
		Start("2024-03-01 09:00");
		DayCounter days = DayCounter.instance;
		Assert.True(days.firstTime);
		Assert.Contains("tagEvent Launch_1", log.ToString());
		SaveDataInterface.Save();

		// (now, first visit that day, consecutive days)
		foreach (var visit in new[] { ("2024-03-01 18:00", false, 0), ("2024-03-02 08:00", true, 1), ("2024-03-03 23:00", true, 2), ("2024-03-05 10:00", true, 0) }) {
			Restart(visit.Item1);
			days = DayCounter.instance;
			Assert.False(days.firstTime);
			Assert.Equal(visit.Item2, days.firstTimeToday);
			Assert.Equal(visit.Item3, days.consecutiveDays);
			SaveDataInterface.Save();
		}
		Assert.Single(Regex.Matches(log.ToString(), "Launch_1"));
	}
}
