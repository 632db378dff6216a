using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Mode = UnityEngine.EngineHost.AnimatorConditionMode;

public class ShopTests : GameTest
{
    static ShopItem Turbo() { return new ShopItem("Turbo", "GADGET", 10f, "TurboDesc", "", 2, false); }
    static ShopItem NoAds() { return new ShopItem("NoAds", "SETTING", 0f, "NoAdsDesc", "", 1, true); }

    static ShopItem Owned(string name)
    {
        return UserInventory.Singleton.InventoryData.shop.HasSomeOne(new ShopItem { Name = name });
    }

    // The shop screen with one element per catalogue item, built as its prefab holds it.
    static NewShopScr ShopScreen(params string[] items)
    {
        var shop = EngineHost.Build(() =>
        {
            var go = new GameObject("Shop", typeof(Animator));
            var scr = go.AddComponent<NewShopScr>();
            System.Func<string, Text> text = n => Obj(n, Vector3.zero, go.transform, typeof(Text)).GetComponent<Text>();
            scr.ItemName = text("Name");
            scr.ItemDescription = text("Description");
            scr.ItemPrize = text("Prize");
            scr.ItemPrize2 = text("Prize2");
            scr.ItemAvaible = text("Available");
            scr.Quantity = text("Quantity");
            scr.ItemPhoto = Obj("Photo", Vector3.zero, go.transform, typeof(Image)).GetComponent<Image>();
            scr.Selection = Obj("Selection", Vector3.zero, go.transform, typeof(Image)).transform;
            scr.BuyButton = Obj("Buy", Vector3.zero, go.transform, typeof(Button)).GetComponent<Button>();
            foreach (var name in items)
                Obj(name, Vector3.zero, go.transform, typeof(Button), typeof(Image), typeof(OnHighLighted))
                    .AddComponent<ShopElement>().item = new ShopItem { Name = name };
            return scr;
        });
        EngineHost.RunFrames(1);
        return shop;
    }

    static void Pick(NewShopScr shop, string item)
    {
        ExecuteEvents.Execute(shop.transform.Find(item).gameObject, new BaseEventData(null), ExecuteEvents.selectHandler);
    }

    [Fact]
    public void BoughtPacksAddUpAndCoinsAndItemsAreKeptBetweenRuns()
    {
        Menu.Core(100f, Turbo(), NoAds());
        var shop = ShopScreen("Turbo", "NoAds");
        shop.OnPressMore();
        shop.OnPressMore();
        shop.OnPressBuy();
        Assert.Equal(70f, UserInventory.Singleton.InventoryData.VirtualMoney);
        Assert.Equal(6, Owned("Turbo").Number);

        // Another item and back: the quantity is one again, and the pack joins the owned ones.
        Pick(shop, "NoAds");
        Pick(shop, "Turbo");
        shop.OnPressBuy();
        Assert.Equal(60f, UserInventory.Singleton.InventoryData.VirtualMoney);
        Assert.Equal(8, Owned("Turbo").Number);
        Assert.Single(UserInventory.Singleton.InventoryData.shop.Items);

        EngineHost.Reset(Folder);
        Menu.Core(100f, Turbo());
        Assert.Equal(60f, UserInventory.Singleton.InventoryData.VirtualMoney);
        Assert.Equal(8, Owned("Turbo").Number);
    }

    [Fact]
    public void TooFewCoinsBuyNothingAndShakeTheCoinPanel()
    {
        var scene = Menu.Core(15f, Turbo());
        var seen = Menu.Listen(scene);
        var money = EngineHost.Build(() =>
        {
            var c = EngineHost.Controller("Coins");
            EngineHost.AddParameter(c, "Enter", AnimatorControllerParameterType.Bool);
            EngineHost.AddParameter(c, "Vibrate", AnimatorControllerParameterType.Trigger);
            EngineHost.AddState(c, "Still", 1f);
            EngineHost.AddState(c, "Shake", 1f);
            EngineHost.AddTransition(c, null, "Shake", false, ("Vibrate", Mode.If, 0f));
            var go = new GameObject("Money", typeof(Animator));
            go.GetComponent<Animator>().runtimeAnimatorController = c;
            var m = go.AddComponent<MoneyUpdate>();
            m.coins = Obj("Coins", Vector3.zero, go.transform, typeof(Text)).GetComponent<Text>();
            return m;
        });
        var shop = ShopScreen("Turbo");
        MoneyUpdate.Singleton.Show(true);
        Assert.Equal("15", money.coins.text);

        shop.OnPressMore();
        shop.OnPressBuy();
        EngineHost.RunFrames(1);
        Assert.Equal(new[] { ENUMSMS_TYPE.VIBRATE_COINS }, seen);
        Assert.True(money.anim.GetCurrentAnimatorStateInfo(0).IsName("Shake"));
        Assert.Null(Owned("Turbo"));

        // The panel follows the coins while shown.
        shop.OnPressLess();
        shop.OnPressBuy();
        EngineHost.RunFrames(1);
        Assert.Equal("5", money.coins.text);
    }

    [Fact]
    public void AUniqueItemIsOwnedOnlyOncePaidAndThenCannotBeBoughtAgain()
    {
        Menu.Core(0f, Turbo(), NoAds());
        var shop = ShopScreen("NoAds", "Turbo");
        Assert.True(shop.BuyButton.interactable);

        shop.OnPressBuy();
        Assert.Null(Owned("NoAds"));

        EngineHost.PayNextPurchase();
        shop.OnPressBuy();
        Assert.Equal(1, Owned("NoAds").Number);
        Assert.False(shop.BuyButton.interactable);
        Assert.Equal(0f, UserInventory.Singleton.InventoryData.VirtualMoney);
    }

    static BuyCoins CoinsWindow()
    {
        var window = EngineHost.Build(() =>
        {
            var go = new GameObject("BuyCoins", typeof(Animator));
            var w = go.AddComponent<BuyCoins>();
            w.NCoins1 = Obj("15", Vector3.zero, go.transform, typeof(Text)).GetComponent<Text>();
            w.NCoins2 = Obj("25", Vector3.zero, go.transform, typeof(Text)).GetComponent<Text>();
            w.NCoins3 = Obj("50", Vector3.zero, go.transform, typeof(Text)).GetComponent<Text>();
            w.NCoins1.text = "150";
            w.NCoins2.text = "300";
            w.NCoins3.text = "700";
            return w;
        });
        EngineHost.RunFrames(1);
        return window;
    }

    [Fact]
    public void PurchaserGivesTheCoinPackOnlyWhenThePurchaseIsPaid()
    {
        Menu.Core(5f);
        var window = CoinsWindow();

        window.OnPressBuy(25);
        Assert.Equal(5f, UserInventory.Singleton.InventoryData.VirtualMoney);
        Assert.Null(window.purchaser.OnPurchase);

        EngineHost.PayNextPurchase();
        window.OnPressBuy(25);
        Assert.Equal(305f, UserInventory.Singleton.InventoryData.VirtualMoney);
        Assert.Null(window.purchaser.OnPurchase);

        // A pack the store does not sell fails at once, without taking the next payment.
        EngineHost.PayNextPurchase();
        window.OnPressBuy(30);
        window.OnPressBuy(50);
        Assert.Equal(1005f, UserInventory.Singleton.InventoryData.VirtualMoney);
    }

    [Fact]
    public void ResettingTheStoryForgetsTheStarsAndGivesTheStartingInventoryBack()
    {
        Menu.Core(50f, Turbo());
        var db = EngineHost.Build(() =>
        {
            var d = new GameObject("Database").AddComponent<GameDatabase>();
            var world = new WorldData { Name = "Snow", pWorld = "" };
            world.levels.Add(new CircuitsData { Name = "Snow1" });
            world.levels.Add(new CircuitsData { Name = "Snow2" });
            d.WorldData.Add(world);
            return d;
        });
        PlayerPrefs.SetInt("Snow1_Stars", 3);
        PlayerPrefs.SetFloat("Snow2_BestLap", 41f);
        PlayerPrefs.SetInt("Other_Stars", 2);
        var shop = ShopScreen("Turbo");
        shop.OnPressBuy();
        Assert.Equal(40f, UserInventory.Singleton.InventoryData.VirtualMoney);

        shop.ResetStory();
        Assert.Equal(0, db.WorldData[0].GetStarsInWorld());
        Assert.False(PlayerPrefs.HasKey("Snow2_BestLap"));
        Assert.Equal(2, PlayerPrefs.GetInt("Other_Stars"));
        Assert.Equal(50f, UserInventory.Singleton.InventoryData.VirtualMoney);
        Assert.Null(Owned("Turbo"));
        EngineHost.Reset(Folder);
        Menu.Core(50f, Turbo());
        Assert.Null(Owned("Turbo"));
    }

    [Fact]
    public void ALanguageFileSavedAsJsonLoadsBackIntoTheLocalization()
    {
        var lang = new LanguageBase { LanguageStr = "Italian" };
        lang.AddKey("Play", "Gioca");
        lang.AddKey("Tip1", "Frena\\nin curva");
        lang.AddKey("Play", "Giocare");
        // The Resources folder beside the program, where the game's language files live.
        string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", "Localization", "Italian.json");
        Assert.False(File.Exists(file));
        try
        {
            LanguageBase.SaveToFile(file, lang);
            Menu.Core();
            var mgr = LocalizationMgr.Singleton;
            mgr.SetLanguage(SystemLanguage.Italian);
            Assert.Equal("Giocare", mgr.GetLocalizatedKey("Play"));
            Assert.Equal("Frena" + System.Environment.NewLine + "in curva", mgr.GetLocalizatedKey("Tip1"));
            Assert.Equal(new[] { "Play", "Tip1" }, mgr.stringDictionary.Keys);

            // A language with no file leaves nothing of the last one.
            mgr.SetLanguage(SystemLanguage.French);
            Assert.Empty(mgr.stringDictionary);
            Assert.Equal("Not exist in Localization", mgr.GetLocalizatedKey("Play"));
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void TheLobbyPlayerListCrossesTheNetworkAsJsonInOrder()
    {
        var sent = new ListOfFullPlayerData();
        for (int i = 0; i < 2; i++)
        {
            var info = new PlayerInfo { PlayerID = i, CarID = 3 - i };
            info.paintData.Chasis = new Color(0.5f, i, 0f);
            sent.list.Add(new FullPlayerData { id = "conn" + i, playerID = (i + 1).ToString(), ip = "10.0.0." + i, data = info });
        }

        var got = JsonUtility.FromJson<ListOfFullPlayerData>(JsonUtility.ToJson(sent));

        Assert.Equal(new[] { "conn0", "conn1" }, got.list.ConvertAll(p => p.id));
        Assert.Equal("2", got.list[1].playerID);
        Assert.Equal("10.0.0.1", got.list[1].ip);
        Assert.Equal(2, got.list[1].data.CarID);
        Assert.Equal(new Color(0.5f, 1f, 0f), got.list[1].data.paintData.Chasis);
    }
}
