/*
 * Drives the booted game through GameHost commands and direct calls to check the wallet, the coin
 * shop, the in-app store with its discounts, trader grades, ads and pets. Do runs command lines,
 * ToGame boots and starts a new game, and ToGameAgain restarts the engine on the same data folder
 * so tests can check what survives a relaunch. Text and PathOf find a UI label by its hierarchy
 * path, and Count reads an item count from the inventory table. ForgetShopBalance resets static
 * state in BalanceManager through reflection, so a later boot in the same process reads the shop
 * balance again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Advertise;
using Core;
using GameItems;
using Newtonsoft.Json;
using Shop;
using Shop.Data;
using Survival.Minions;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

// The wallet, the coin shop, the in-app store and its sales, trader grades, ads and pets, run through the scenes the host builds.
public class EconomyTests
{
    /// <summary>
    /// Runs each command in order against one writer and returns their combined output.
    /// </summary>
    static string Do(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string c in commands) GameHost.Execute(c, output);
        return output.ToString();
    }

    // The host's boot, then New Game into the island (the trader grades settle one second after the scene starts).
    static List<string> ToGame()
    {
        var exceptions = StartTests.Boot();
        // Twenty frames pass after boot before New Game is clicked, and 100 frames after the click
        // cover the grades' one-second delay.
        Do("frames 20", "click LevelLoader.NewGame GameScene", "frames 100");
        return exceptions;
    }

    // A later run on the same device: the engine starts again on the data folder the game left.
    static List<string> ToGameAgain(List<string> exceptions)
    {
        // Resets the engine and drops the handlers left by the earlier run, then boots again
        // without clearing the data folder.
        EngineHost.Reset();
        StartTests.DropDeadHandlers();
        // Exceptions from the second run are appended to the caller's existing list, so a single
        // Assert.Empty covers both runs.
        Application.logMessageReceived += (text, stack, type) => { if (type == LogType.Exception) exceptions.Add(text); };
        GameHost.Boot();
        Do("frames 20", "click LevelLoader.NewGame GameScene", "frames 100");
        return exceptions;
    }

    static string Text(string path)
    {
        // First throws when no object has that path, so a wrong path fails the test right here.
        return EngineHost.Objects.First(g => PathOf(g.transform) == path).GetComponent<Text>().text;
    }

    /// <summary>
    /// Builds a path such as "SaleBanner/_timer" by joining the names from the root down to the
    /// given transform.
    /// </summary>
    static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

    static int Count(int itemId)
    {
        // An item with no inventory record counts as 0, so "before" works for items the player has
        // never owned.
        InventoryDB_Record r = InventoryDB.inventoryDB.GetTableData().FirstOrDefault(x => x.id == itemId);
        return r == null ? 0 : r.count;
    }

    [Fact]
    public void BuyingACoinShopItemLowersTheGoldAndAddsTheItem()
    {
        var exceptions = ToGame();
        Wallet.Instance.AddGold(100);
        var slot = UnityEngine.Object.FindObjectOfType<ShopSlot>();
        // The cost comes from the slot's displayed text, so the test follows whatever price the
        // balance gives the first slot.
        int cost = int.Parse(slot.costText.text), item = slot.items[0].id, before = Count(item);

        // The action button confirms the purchase dialog that BuyThis opens.
        Do("click ShopSlot.BuyThis", "press ErrorDialog/panel/ActionButton");

        // With a cost of 40, for example, the gold drops from 100 to 60 and the gold label reads
        // "60".
        Assert.Equal(100 - cost, Wallet.Instance.Gold);
        Assert.Equal(before + slot.items[0].count, Count(item));
        Assert.Equal((100 - cost).ToString(), Text("GoldUIView/_label"));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void WithoutEnoughGoldTheShopAndThePetsShowTheNotEnoughMoneyDialog()
    {
        // No gold is added here, so the wallet starts at 0.
        var exceptions = ToGame();
        var slot = UnityEngine.Object.FindObjectOfType<ShopSlot>();
        int item = slot.items[0].id, before = Count(item);

        Do("click ShopSlot.BuyThis");
        Assert.Contains("text: Not enough money!", GameHost.State());
        Assert.Contains("ErrorDialog/panel/StoreButton [Button]", GameHost.State());
        Assert.DoesNotContain("GameShopUIController/CoinsTab", GameHost.State());
        Do("click ErrorDialog.Btn_visitStore", "click MinionsManager.UpdateSlots");   // the dialog's store button: the coin shop
        Assert.Contains("GameShopUIController/CoinsTab []", GameHost.State());
        Assert.DoesNotContain("ErrorDialog/panel", GameHost.State());

        // Buying the lion pet directly, again with 0 gold, shows the same dialog.
        UnityEngine.Object.FindObjectsOfType<CreepSlot>().First(s => s.saveKey == "LionCompanion").BuyThis();
        Assert.Contains("text: Not enough money!", GameHost.State());
        Assert.Equal(0, Wallet.Instance.Gold);
        Assert.Equal(before, Count(item));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void ARealMoneyPurchaseIsRefusedUnpaidAndCreditsTheCoinsOncePaid()
    {
        var exceptions = ToGame();
        var logs = new List<string>();
        Application.logMessageReceived += (text, stack, type) => logs.Add(text);

        // Payment is unset, so the store answers unpaid and the purchase fails.
        Do("click ShopItem.Purchase");
        Assert.Contains("[UM_InApp] purchase of coins_small failed: store answers unpaid", logs);
        Assert.Contains("text: Something is wrong. Payment canceled.", GameHost.State());
        Assert.Equal(0, Wallet.Instance.Gold);

        // Every product counts as paid until the finally block resets Payment for the later tests.
        UM_InAppPurchaseManager.Client.Payment = id => true;
        try { Do("click ShopItem.Purchase"); }
        finally { UM_InAppPurchaseManager.Client.Payment = null; }
        // The coins are credited once: 0 before, 500 after.
        Assert.Equal(500, Wallet.Instance.Gold);
        Assert.Contains("text: Success! Coins bought", GameHost.State());

        // the store's list shows the regular products; a manual refresh reaches every view it made
        IProductModel small = InAppController.Instance.ShopManager.Products.First(p => p.ID == "coins_small");
        // The view shows the new price after a refresh, so it reads the product model at refresh
        // time.
        small.Value = "$5.00";
        UnityEngine.Object.FindObjectOfType<ShopManager>().UpdateItems();
        Assert.Contains("text: $5.00", GameHost.State());
        Assert.Empty(exceptions);
    }

    [Fact]
    public void ProductsThatNoStrategySellsAreRefusedWithoutReachingTheStore()
    {
        StartTests.Boot();
        Do("frames 20");
        ShopController shop = InAppController.Instance.ShopManager;
        // Both items are built from JSON: one of type Coins, and one of type Real whose id is not
        // in the store.
        var coins = JsonConvert.DeserializeObject<ItemModel>("{ \"_id\": \"gems\", \"_type\": \"Coins\", \"_isAvailable\": true }");
        var unlisted = JsonConvert.DeserializeObject<ItemModel>("{ \"_id\": \"not_in_store\", \"_type\": \"Real\", \"_isAvailable\": true }");
        var results = new List<ResultType>();
        var logs = new List<string>();
        Application.logMessageReceived += (text, stack, type) => logs.Add(text);

        shop.Buy(coins, r => results.Add(r.Result));
        shop.Buy(unlisted, r => results.Add(r.Result));

        // No strategy handles the Coins item.
        Assert.Null(shop.GetStrategy(coins));
        Assert.Equal(new[] { ResultType.Error, ResultType.Error }, results);
        // Neither refusal logged an in-app store message, so the store was never reached.
        Assert.DoesNotContain(logs, l => l.Contains("[UM_InApp]"));
        Assert.Equal(0, Wallet.Instance.Gold);
    }

    [Fact]
    public void AnActiveDiscountShowsItsTimerAndHidesTheOfferOnceItExpires()
    {
        var exceptions = StartTests.Boot();
        Do("frames 20");
        var products = InAppController.Instance.ShopManager.Products;
        DateTime now = DateTime.Now;
        // The discount started an hour ago and ends 2.5 s after now.
        var discount = JsonConvert.DeserializeObject<DiscountData>(string.Format(
            "{{ \"_discountProductId\": \"coins_big_sale\", \"_discountedProductId\": \"coins_big\", \"_discountPercent\": 30, \"_startTime\": \"{0:o}\", \"_endTime\": \"{1:o}\" }}",
            now.AddHours(-1), now.AddSeconds(2.5)));
        discount.Bind(products);
        var offer = EngineHost.Objects.First(g => g.name == "SaleBanner").GetComponent<OfferBillingItem>();

        offer.gameObject.SetActive(true);
        offer.Init(discount);
        Do("frames 5");
        // About 2.5 s remain, so depending on elapsed time the timer reads 00:00:02 or 00:00:01.
        Assert.Matches("^00:00:0[12]$", Text("SaleBanner/_timer"));
        Assert.Equal("30%\nOff", Text("SaleBanner/_saleLabel"));

        // Sleeps until 0.1 s past the end, then 55 frames let the banner notice the expiry.
        Thread.Sleep(now.AddSeconds(2.6) - DateTime.Now);
        Do("frames 55");
        Assert.False(discount.IsAvailable());
        Assert.False(offer.gameObject.activeSelf);
        // Time left after the end formats as all zeros.
        Assert.Equal("00:00:00", DiscountData.GetFormattedTimer(discount.GetTimeToEnd()));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void TheStoreSkipsTheExpiredSaleAndSellsTheRunningOneInPlaceOfTheRegularProduct()
    {
        var exceptions = ToGame();
        ShopController shop = InAppController.Instance.ShopManager;

        // The actual discount is the running sale, still available with time left.
        DiscountData sale = shop.GetActualDiscount();
        Assert.True(sale.IsAvailable());
        Assert.True(sale.GetTimeToEnd() > TimeSpan.Zero);
        Assert.True(shop.IsDiscountActive("coins_big"));
        string[] listed = UnityEngine.Object.FindObjectsOfType<ShopItem>().Select(i => i.GetComponentsInChildren<Text>()[0].text).ToArray();
        // Only coins_small is listed, because coins_big is sold through the running sale.
        Assert.Equal(new[] { "coins_small" }, listed);

        Do("click SimpleBanner.Show", "frames 2");
        // The banner shows the sale product's price as the current cost and the regular product's
        // price as the old one.
        Assert.Equal(sale.DiscountProductModel.Value, Text("SaleBanner/_currentCost"));
        Assert.Equal(sale.DiscountedProductModel.Value, Text("SaleBanner/_oldCost"));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void ARewardedVideoGivesItsRewardOnlyWhenWatchedAndInterstitialsWaitForTheAgreement()
    {
        var exceptions = StartTests.Boot();
        var logs = new List<string>();
        Application.logMessageReceived += (text, stack, type) => logs.Add(text);
        Do("frames 20");

        // A finished rewarded video adds 100 gold.
        Do("click AdButton.ShowRewarded 1");
        Assert.Equal(100, Wallet.Instance.Gold);
        // A skipped video gives nothing; Finished is restored before the check so later shows
        // finish again.
        Advertisement.NextResult = ShowResult.Skipped;
        Do("click AdButton.ShowRewarded 1");
        Advertisement.NextResult = ShowResult.Finished;
        Assert.Equal(100, Wallet.Instance.Gold);

        logs.Clear();
        // The interstitial is not shown before the privacy agreement, and it is shown once the
        // agreement is given.
        Do("click AdButton.ShowSkipableAds");
        Assert.DoesNotContain(logs, l => l.StartsWith("Advertisement.Show"));
        Do("click PrivacyPolicyController.Agree", "click AdButton.ShowSkipableAds");
        Assert.Contains(logs, l => l.StartsWith("Advertisement.Show"));

        logs.Clear();
        UM_InAppPurchaseManager.Client.Payment = id => true;
        // The BillingItem purchase, paid through the same Payment delegate, disables ads, so the
        // next interstitial is refused with the product's name in the log.
        try { Do("click BillingItem.Purchase"); }
        finally { UM_InAppPurchaseManager.Client.Payment = null; }
        Do("click AdButton.ShowSkipableAds");
        Assert.Contains("No ads because purchased: disable_ads", logs);
        Assert.DoesNotContain(logs, l => l.StartsWith("Advertisement.Show"));
        Assert.Empty(exceptions);
    }

    [Fact]
    public void RewardedVideosHealAndRespawnThePlayer()
    {
        var exceptions = ToGame();
        Do("click LevelLoader.LoadLevelUnstatic GameScene", "frames 30");   // continued: the new game's cutscene hides the player
        PlayerStats player = PlayerStats.instance;
        // Health is set to 100, and the heal reward raises it to 400.
        player.Health.CurrentValue = 100;

        Do("click AdButton.ShowRewarded " + (int)RewardType.HEAL_UP);
        Assert.Equal(400, player.Health.CurrentValue);

        player.transform.position = new Vector3(5f, 11.5f, -8f);
        // 500 damage away from the spawn point ends the game; the respawn reward then brings the
        // player back at full 400.
        Do("frames 5", "click PlayerStats.GetDamage 500", "frames 5");   // game over away from the spawn point
        Do("click AdButton.ShowRewarded " + (int)RewardType.PLAYER_RESPAWN, "frames 5");
        Assert.Equal(400, player.Health.CurrentValue);   // nothing at the spawn point hurts him
        Assert.Empty(exceptions);
    }

    [Fact]
    public void APetBoughtWithCoinsIsSummonedKeepsItsCooldownAndIsStillOwnedAfterAReload()
    {
        // the persistent copy of the shop balance (as the content download leaves it) is the one read
        var exceptions = StartTests.Boot();
        Do("frames 20");
        // Copies the shipped shop balance into the persistent folder, and ForgetShopBalance makes
        // the relaunch read that copy.
        File.Copy(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "_shop.xml"), Path.Combine(Application.persistentDataPath, "_shop.xml"));
        ForgetShopBalance();
        ToGameAgain(exceptions);
        // 200 gold minus the lion's cost of 150 leaves 50.
        Wallet.Instance.AddGold(200);
        Do("click MinionsManager.UpdateSlots");
        CreepSlot lion = UnityEngine.Object.FindObjectsOfType<CreepSlot>().First(s => s.saveKey == "LionCompanion");
        Assert.Equal("150", lion.costText.text);

        Do("click MinionsManager/slotsRoot/CreepSlot(Clone)#2:CreepSlot.BuyThis", "press ErrorDialog/panel/ActionButton");   // the list's second slot
        // The slot is looked up again after the purchase instead of reusing the earlier reference.
        lion = UnityEngine.Object.FindObjectsOfType<CreepSlot>().First(s => s.saveKey == "LionCompanion");
        Assert.Equal(50, Wallet.Instance.Gold);
        Assert.False(lion.buyThisPanel.activeSelf);

        // The second SetActive comes 10 frames after the first, while the pet's cooldown is
        // running.
        lion.SetActive();
        Do("frames 10");
        lion.SetActive();
        Do("frames 10");
        GameObject pet = Assert.Single(EngineHost.Objects, g => g.name == "LionCompanion(Clone)" && g.activeSelf);
        Assert.True(pet.GetComponent<AI.SmartAI>().enabled && pet.transform.position.y > 10f);   // placed on the land behind the player
        Assert.Equal(30, pet.GetComponent<AI.SmartAI>().damageScores);   // its bite from the animal data
        Assert.Contains(pet.GetComponentsInChildren<Transform>(), t => t.name == "FriendlyArrow(Clone)");
        // The cooldown fill has started but is not yet full.
        Assert.InRange(lion.filledPlace.fillAmount, 0.99f, 1f - 1e-6f);

        // After the relaunch the lion is still owned and the gold is still 50.
        ToGameAgain(exceptions);
        Do("click MinionsManager.UpdateSlots");
        lion = UnityEngine.Object.FindObjectsOfType<CreepSlot>().First(s => s.saveKey == "LionCompanion");
        Assert.False(lion.buyThisPanel.activeSelf);
        Assert.Equal(50, Wallet.Instance.Gold);
        Assert.Empty(exceptions);
        // Clears the balance again so later tests in the process do not read the one loaded from
        // the copied file.
        ForgetShopBalance();
    }

    [Fact]
    public void AFreePetComesWithARewardedVideoAndIsKept()
    {
        var exceptions = ToGame();
        Do("click MinionsManager.UpdateSlots");
        CreepSlot fox = UnityEngine.Object.FindObjectsOfType<CreepSlot>().First(s => s.saveKey == "FoxCompanion");
        Assert.True(fox.buyThisPanel.activeSelf);

        // With 0 gold, the free fox comes from a rewarded video, which finishes by default, and
        // the gold stays at 0.
        fox.BuyThis();
        Do("click MinionsManager.UpdateSlots");

        fox = UnityEngine.Object.FindObjectsOfType<CreepSlot>().First(s => s.saveKey == "FoxCompanion");
        Assert.False(fox.buyThisPanel.activeSelf);
        Assert.Equal(0, Wallet.Instance.Gold);

        ToGameAgain(exceptions);   // a pet added before the panel loaded the cloud's data saves no bits over it
        // Adding the lion before the slots refresh must not clear the fox's ownership.
        GALMEZA.Patterns.Singleton<MinionsManager>.Instance.AddCreep(Creeps.LionCompanion);
        Do("click MinionsManager.UpdateSlots");
        Assert.False(UnityEngine.Object.FindObjectsOfType<CreepSlot>().First(s => s.saveKey == "FoxCompanion").buyThisPanel.activeSelf);
        Assert.Empty(exceptions);
    }

    [Fact]
    public void TraderGradesTakeTheirPlacesLevelUpAndResetTheirLimitsAndMarkups()
    {
        var exceptions = ToGame();
        var manager = UnityEngine.Object.FindObjectOfType<ShopManager>();
        Func<string, RectTransform> rect = n => (RectTransform)EngineHost.Objects.First(g => g.name == n).transform;

        // Each grade is sized like its slot.
        Assert.Equal(rect("Slot1").sizeDelta, rect("Grade1").sizeDelta);
        Assert.Equal(rect("Slot2").sizeDelta, rect("Grade2").sizeDelta);

        // At level 2 grade 1 hides and grade 2 shows at its full 100 by 100 size.
        manager.ShopLevelUp(2);
        Assert.False(rect("Grade1").gameObject.activeSelf);
        Assert.True(rect("Grade2").gameObject.activeSelf);
        Assert.Equal(new Vector2(100f, 100f), rect("Grade2").sizeDelta);   // the unlocked grade pops up

        List<ShopTradeItem> trades = manager.FindTradesByGrade(2);
        // FindTradesByGrade returns the grade's own list, so the changes below act on the shop's
        // real trades.
        Assert.Same(rect("Grade2").GetComponent<ShopManager.Shop>().Trades, trades);
        trades[0].bought = trades[0].limit;
        trades[0].markup = 3;
        // Reset clears the bought counts but keeps the markups; ResetAllMarkups clears the
        // markups.
        manager.Reset();
        Assert.Equal(0, trades[0].bought);
        Assert.Equal(3, trades[0].markup);
        manager.ResetAllMarkups();
        Assert.Equal(0, trades[0].markup);
        // A grade that does not exist gives null, not an empty list.
        Assert.Null(manager.FindTradesByGrade(9));
        Assert.Empty(exceptions);
    }

    // BalanceManager keeps the shop balance for the life of the process: make the next boot read it again.
    static void ForgetShopBalance()
    {
        typeof(BalanceManager).GetField("_shopBalance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // The loading flag is reset together with the cached balance, so the next load starts from
        // a clean state.
        typeof(BalanceManager).GetField("_shopBalanceLoading", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
    }
}
