using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The garage screens, from the main menu: the car and driver editor (paint, repairs), the shop (items for coins),
// the coins window of the coins panel (packs for real money, the rewarded video) and the adverts.
public class GarageScreensTests : GameTest
{
    // The game content can be changed as the inspector would hold it, before the first frame.
    void Launch(System.Action<Shop> catalogue = null)
    {
        GameHost.Setup(Folder);
        GameHost.Launch();
        catalogue?.Invoke(Object.FindObjectOfType<UnityShop>().MyShopInventary);
        Assert.True(EngineHost.RunUntil(GameHost.MainMenuShown, 600));
    }

    void Relaunch()
    {
        EngineHost.Shutdown();
        Launch();
    }


    static float Coins { get { return UserInventory.Singleton.InventoryData.VirtualMoney; } }

    static readonly ShopItem Repair = new ShopItem { Name = "Repair" };

    static ShopItem Owned(ShopItem item) { return UserInventory.Singleton.InventoryData.shop.FindItem(item); }

    static T Open<T>(string menuButton) where T : UIScreen
    {
        Press(menuButton);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<T>() != null && Object.FindObjectOfType<T>().IsShown(), 600));
        return Object.FindObjectOfType<T>();
    }

    // The editor is shown with its car and driver loaded and grown to size.
    internal static EditPlayer OpenEditor()
    {
        var editor = Open<EditPlayer>("EditPlayer");
        Assert.True(EngineHost.RunUntil(() => editor.lastLoadedPlayer != null && editor.lastLoadedPlayer.transform.localScale == Vector3.one, 600));
        return editor;
    }

    static void BackToMenu()
    {
        Press("Back");
        Assert.True(EngineHost.RunUntil(GameHost.MainMenuShown, 600));
    }

    [Fact]
    public void TheEditorChangesTheDriverAndPaintsTheChassisAndBothAreKeptForTheNextRun()
    {
        // The car's saved damage names only its wrecked bumper: that part is hidden, the others, unnamed, are whole.
        Directory.CreateDirectory(Path.Combine(Folder, "CocheCaracol"));
        File.WriteAllText(Path.Combine(Folder, "CocheCaracol", "Damage.json"), "{\"Elements\":[{\"name\":\"parachoques\",\"damage\":1.0}]}");
        Launch();
        var editor = OpenEditor();
        Assert.Equal("Pato(Clone)", editor.lastLoadedPlayer.name);
        Assert.Equal(GarageScreens.Parts.Select(part => part != "Parachoques"), GarageScreens.Parts.Select(part => editor.lastLoadedCar.transform.Find(part).gameObject.activeSelf));

        // With one car only the driver can be changed.
        Assert.False(editor.EditCarButton.interactable);
        Press("Next");
        Assert.True(EngineHost.RunUntil(() => editor.lastLoadedPlayer != null && editor.lastLoadedPlayer.name == "Gato(Clone)", 600));
        Assert.Same(editor.lastLoadedCar.transform.Find("Dummy Conductor"), editor.lastLoadedPlayer.transform.parent);

        // The part dropdown is on the chassis: taking the red out of the palette paints the chassis cyan; the
        // paint map marks the skin's first pixel as chassis and leaves the second unpainted.
        EngineHost.RunFrames(30);
        GameObject.Find("R").GetComponent<Slider>().value = 0f;
        var cyan = new Color(0f, 1f, 1f);
        var chasis = editor.lastLoadedCar.transform.Find("Chasis").GetComponent<Renderer>();
        var skin = (Texture2D)chasis.material.mainTexture;
        Assert.Same(editor.lastPaintedTexture, skin);
        Assert.Equal(cyan, skin.GetPixel(0, 0));
        Assert.Equal(Color.white, skin.GetPixel(1, 0));

        BackToMenu();
        Relaunch();
        var player = GameSetup.Singleton.data.Settings.userData.PlayerData;
        Assert.Equal(1, player.PlayerID);
        Assert.Equal(cyan, player.paintData.Chasis);
        Assert.Equal(Color.white, player.paintData.Capo);

        editor = OpenEditor();
        Assert.Equal("Gato(Clone)", editor.lastLoadedPlayer.name);
        Assert.Equal(cyan, ((Texture2D)editor.lastLoadedCar.transform.Find("Chasis").GetComponent<Renderer>().material.mainTexture).GetPixel(0, 0));
    }

    [Fact]
    public void TheShopSellsRepairsForTheirCoinsOnlyWithEnoughCoinsAndKeepsThemForTheNextRun()
    {
        Launch();
        var shop = Open<NewShopScr>("Shop");
        Assert.True(EngineHost.RunUntil(() => shop.ItemName.text == "Repair" && shop.ItemPrize.text == "10X", 600));
        var panel = Object.FindObjectOfType<MoneyUpdate>();

        // Two cost 20: with 15 coins nothing is bought and the coins panel shakes.
        Press("More");
        UserInventory.Singleton.InventoryData.VirtualMoney = 15;
        Press("Buy");
        Assert.True(EngineHost.RunUntil(() => panel.anim.GetCurrentAnimatorStateInfo(0).IsName("Vibrate"), 10));
        Assert.Equal(15, Coins);
        Assert.Null(Owned(Repair));

        UserInventory.Singleton.InventoryData.VirtualMoney = 100;
        Press("Buy");
        Assert.Equal(80, Coins);
        Assert.Equal(2, Owned(Repair).Number);
        Assert.True(EngineHost.RunUntil(() => shop.ItemAvaible.text == "2", 600));
        Assert.Equal("80", panel.coins.text);
        // Another purchase adds to the ones owned.
        Press("Buy");
        Assert.Equal(60, Coins);
        Assert.Equal(4, Owned(Repair).Number);

        Relaunch();
        Assert.Equal(60, Coins);
        Assert.Equal(4, Owned(Repair).Number);
    }

    [Fact]
    public void AUniqueItemIsOwnedOnlyOncePaidAndThenCannotBeBoughtAgain()
    {
        Launch(shop => shop.Items.Find(i => i.Name == "Repair").Unique = true);
        var shop = Open<NewShopScr>("Shop");
        Assert.True(shop.BuyButton.interactable);

        Press("Buy");
        Assert.Null(Owned(Repair));

        EngineHost.PayNextPurchase();
        Press("Buy");
        Assert.Equal(1, Owned(Repair).Number);
        Assert.False(shop.BuyButton.interactable);
        Assert.Equal(100, Coins);
    }

    [Fact]
    public void ResettingTheStoryForgetsTheStarsAndGivesTheStartingInventoryBack()
    {
        Launch();
        // Stars and a best lap as races leave them (the stars' reward brings the coins to 150).
        GameDatabase.Singleton.CircuitsDictionary["Circuit01"].SetStarsInLevel(3);
        PlayerPrefs.SetFloat("Circuit02_BestLap", 41f);
        PlayerPrefs.SetInt("Other_Stars", 2);
        Open<NewShopScr>("Shop");
        Press("Buy");
        Assert.Equal(140, Coins);

        Press("ResetStory");
        Assert.Equal(0, GameDatabase.Singleton.WorldsDictionary["Forest"].GetStarsInWorld());
        Assert.False(PlayerPrefs.HasKey("Circuit02_BestLap"));
        Assert.Equal(2, PlayerPrefs.GetInt("Other_Stars"));
        Assert.Equal(100, Coins);
        Assert.Null(Owned(Repair));
        Relaunch();
        Assert.Equal(100, Coins);
        Assert.Null(Owned(Repair));
    }

    // The coins panel's button opens the coins window (hidden until then); it is shown once it is idle.
    static BuyCoins OpenCoinsWindow()
    {
        var window = Object.FindObjectOfType<BuyCoins>();
        Assert.True(EngineHost.RunUntil(() => window.animator.GetCurrentAnimatorStateInfo(0).IsName("OnHidden"), 60));
        Press("AddCoins");
        Assert.True(EngineHost.RunUntil(() => window.animator.GetCurrentAnimatorStateInfo(0).IsName("OnIddle"), 60));
        return window;
    }

    [Fact]
    public void ACoinPackFromTheCoinsPanelGivesItsCoinsOnlyWhenTheStorePaid()
    {
        Launch();
        Open<NewShopScr>("Shop");
        var window = OpenCoinsWindow();
        Assert.Equal("15", GameObject.Find("Coins15").GetComponent<Text>().text);
        var purchaser = Object.FindObjectOfType<Purchaser>();

        // The window closes on a press, paid or not.
        Press("Buy15");
        Assert.Equal(100, Coins);
        Assert.Null(purchaser.OnPurchase);
        Assert.False(window.animator.GetBool("Enter"));

        EngineHost.PayNextPurchase();
        OpenCoinsWindow();
        Press("Buy50");
        Assert.Equal(150, Coins);
        Assert.Null(purchaser.OnPurchase);
        Relaunch();
        Assert.Equal(150, Coins);
    }

    [Fact]
    public void TheVideoButtonsAreOffUntilAnAdIsReadyAndTheVideoGivesTheCataloguesCoins()
    {
        Launch();
        Assert.False(GameObject.Find("RewardedVideo").GetComponent<Button>().interactable);
        OpenEditor();
        OpenCoinsWindow();
        var video = GameObject.Find("VideoForCoins").GetComponent<Button>();
        Assert.False(video.interactable);

        EngineHost.MakeAdsReady(true);
        EngineHost.RunFrames(1);
        Assert.True(video.interactable);
        // A draw over the in-house advert's share: the ad network's video is watched, and the coins panel shakes.
        Random.InitState(1);
        Press("VideoForCoins");
        Assert.Equal(105, Coins);
        Assert.Contains("Event: UNITY ADS | Rewarded |  Completed | 0", EngineHost.AnalyticsHits);
        var panel = Object.FindObjectOfType<MoneyUpdate>();
        Assert.True(EngineHost.RunUntil(() => panel.anim.GetCurrentAnimatorStateInfo(0).IsName("Vibrate"), 10));
    }

    [Fact]
    public void TheInHouseAdvertFailsWithoutNetworkGivesNothingAndTimeRunsAgain()
    {
        Launch();
        EngineHost.MakeAdsReady(true);
        Open<NewShopScr>("Shop");
        OpenCoinsWindow();

        // A draw under its share: its list of adverts cannot be downloaded, so the advert ends at once as failed.
        Random.InitState(2);
        Press("VideoForCoins");
        Assert.NotNull(Object.FindObjectOfType<PubliPlayer>());
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<PubliPlayer>() == null, 10));
        Assert.Contains("Event: FENVILIN ADS | Rewarded | Failed | 0", EngineHost.AnalyticsHits);
        Assert.Equal(100, Coins);

        // A list served without adverts fails the same way.
        string list = Path.Combine(Folder, "Adverts.json");
        File.WriteAllText(list, "{\"AllContent\":[]}");
        UnityAdsTest.AdsInstance.FenvilinAds.GetComponent<PubliPlayer>().ServerFile = new System.Uri(list).AbsoluteUri;
        OpenCoinsWindow();
        Random.InitState(2);
        Press("VideoForCoins");
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<PubliPlayer>() == null, 10));
        Assert.Equal(2, EngineHost.AnalyticsHits.Count(h => h == "Event: FENVILIN ADS | Rewarded | Failed | 0"));
        Assert.Equal(1f, Time.timeScale);

        // With the list served from this machine its video cannot play: the end card shows and time stands
        // still until the player closes it. The list's own share of the video for the countdown is taken.
        File.WriteAllText(list, "{\"TimeForRemove\":0.5,\"AllContent\":[{\"GameTitle\":\"Other Game\",\"VideoURL\":\"http://ads.example/v.mp4\"}]}");
        OpenCoinsWindow();
        Random.InitState(2);
        Press("VideoForCoins");
        var advert = Object.FindObjectOfType<PubliPlayer>();
        Assert.True(EngineHost.RunUntil(() => advert.Status == PubliPlayer.STATUS.Failed, 10));
        Assert.Equal("Other Game", advert.publiWindow.GameTitle.text);
        Assert.Equal(0.5f, advert.dataContainer.TimeForRemove);
        Assert.True(advert.CloseButton.gameObject.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Press("CloseAdvert");
        Assert.True(EngineHost.RunUntil(() => advert == null, 120));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(100, Coins);
    }

    [Fact]
    public void PickingOnThePalettePaintsThePartItsColour()
    {
        Launch();
        var editor = OpenEditor();
        EngineHost.RunFrames(30);
        var click = new PointerEventData(EventSystem.current) { pressEventCamera = Camera.main };
        ExecuteEvents.Execute(GameObject.Find("Palette"), click, ExecuteEvents.pointerClickHandler);
        var skin = (Texture2D)editor.lastLoadedCar.transform.Find("Chasis").GetComponent<Renderer>().material.mainTexture;
        Assert.Equal(Color.green, skin.GetPixel(0, 0));
    }

    [Fact]
    public void TheCrossMarketingOfferOpensItsStorePageAndRecordsTheHit()
    {
        Launch();
        string log = CaptureLog(() => Press("CrossMarketing"));
        Assert.Contains("Application.OpenURL: market://details?id=", log);
        Assert.Contains("Event: MainMenu | CrossMarketing | Android | 1", EngineHost.AnalyticsHits);
    }
}
