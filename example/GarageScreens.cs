// The host part: the garage screens' prefabs (see ScreenPrefabs): "EditPlayer" (the car and driver editor with
// paint and repairs) and "Shop" (items for coins), the coins window that the coins panel opens (packs for real
// money and the rewarded video), and the assets the editor loads: the cars' and drivers' menu prefabs, each car's
// paint map and the driver-and-car animator controllers.
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public static class GarageScreens
{
    // The car parts that have a damage bar and a repair button: the object name in the car prefab, the name
    // EditPlayer knows it by (the lower-cased object name) and the prefix of its bar and button.
    public static readonly string[] Parts = { "Chasis", "Capo", "Parachoques", "Tubos de escape", "Cristal" };

    // The dropdown of CarPicker in its order: chassis, bonnet, bumper, exhaust, glass, wheels (localization keys).
    static readonly string[] PaintParts = { "PaintChasis", "PaintCapo", "PaintParachoques", "PaintTuboDeEscape", "PaintCristal", "PaintRuedas" };

    public static void Register()
    {
        foreach (var car in Content.Cars()) RegisterCar(car);
        foreach (var driver in Content.Drivers())
        {
            EngineHost.RegisterPrefab(driver.MenuPrefabPath, () => MenuDriver(driver));
            foreach (var car in Content.Cars())
                EngineHost.RegisterAsset("Prefabs/Animations/" + Path.GetFileNameWithoutExtension(driver.PrefabPath) + "_"
                    + Path.GetFileNameWithoutExtension(car.PrefabPath), DriverController());
        }

        ScreenPrefabs.Screen<EditPlayer>("EditPlayer", BuildEditPlayer);
        ScreenPrefabs.Screen<NewShopScr>("Shop", BuildShop);
    }

    static void BuildEditPlayer(GameObject go, EditPlayer screen)
    {
        var t = go.transform;
        screen.CarTransform = Build.Obj("CarNode", t).transform;
        screen.CarPaintingMaterial = new Material(Shader.Find("Custom/CarPainting")) { name = "CarPainting" };

        var bars = new Image[Parts.Length];
        var prices = new Text[Parts.Length];
        var repairs = new Button[Parts.Length];
        for (int i = 0; i < Parts.Length; i++)
        {
            bars[i] = Build.Image(Parts[i] + "Damage", t);
            prices[i] = Build.Text(Parts[i] + "Price", t);
            repairs[i] = Build.Button(Parts[i] + "Repair", t, null, null, "Repair");
            EngineHost.AddPersistentListener(repairs[i].onClick, screen, "OnFixItem", Parts[i].ToLower());
        }
        screen.ChasisSliderEx = bars[0]; screen.CapoSliderEx = bars[1]; screen.ParachoquesSliderEx = bars[2];
        screen.EscapeSliderEx = bars[3]; screen.CristalSliderEx = bars[4];
        screen.ChasisP = prices[0]; screen.CapoP = prices[1]; screen.ParachoquesP = prices[2];
        screen.EscapeP = prices[3]; screen.CristalP = prices[4];
        screen.ChassisRepairButton = repairs[0]; screen.CapoRepairButton = repairs[1]; screen.ParachoquesRepairButton = repairs[2];
        screen.EscapeRepairButton = repairs[3]; screen.CristalRepairButton = repairs[4];

        screen.EditPlayerButton = Build.Button("EditPlayer", t, screen, "OnPressEditPlayer", "Driver");
        screen.EditCarButton = Build.Button("EditCar", t, screen, "OnPressEditCar", "Car");
        screen.StartOption = Build.Button("Next", t, screen, "OnPressNext", "Next").gameObject;
        Build.Button("Prev", t, screen, "OnPressPrev", "Prev");
        Build.Button("Back", t, screen, "OnPressBack", "Back");

        // The paint: the part dropdown (CarPicker) and the palette with its R, G, B sliders (PalettePicker).
        var picker = Build.Add<CarPicker>("CarPicker", t);
        picker.dropdown = Build.Add<Dropdown>("Part", picker.transform);
        foreach (var key in PaintParts) picker.dropdown.options.Add(new Dropdown.OptionData(key));

        var palette = Build.Image("Palette", t).gameObject.AddComponent<PalettePicker>();
        palette.image = palette.GetComponent<Image>();
        // The palette's picture: one colour.
        palette.sprite = Resources.Load<Sprite>("UI/Palette");
        palette.sprite.texture.SetPixel(0, 0, Color.green);
        palette.MySelectedColor = Build.Image("SelectedColor", palette.transform);
        palette.R = Build.Add<Slider>("R", palette.transform);
        palette.G = Build.Add<Slider>("G", palette.transform);
        palette.B = Build.Add<Slider>("B", palette.transform);
    }

    static void BuildShop(GameObject go, NewShopScr shop)
    {
        var t = go.transform;
        var list = Build.Obj("Items", t, typeof(RectTransform)).transform;
        var first = ShopElement("Repair", list);
        shop.StartOption = first.gameObject;

        shop.Selection = Build.Image("Selection", list).transform;
        shop.ItemName = Build.Text("ItemName", t);
        shop.ItemDescription = Build.Text("ItemDescription", t);
        shop.ItemPrize = Build.Text("ItemPrize", t);
        shop.ItemPrize2 = Build.Text("ItemPrize2", t);
        shop.ItemAvaible = Build.Text("ItemAvaible", t);
        shop.ItemPhoto = Build.Image("ItemPhoto", t);
        shop.Quantity = Build.Text("Quantity", t);
        shop.NonUniqueButtons.Add(Build.Button("More", t, shop, "OnPressMore", "More"));
        shop.NonUniqueButtons.Add(Build.Button("Less", t, shop, "OnPressLess", "Less"));
        shop.BuyButton = Build.Button("Buy", t, shop, "OnPressBuy", "Buy");
        Build.Button("Back", t, shop, "OnPressBack", "Back");
        Build.Button("ResetStory", t, shop, "ResetStory", "ResetStory");
    }

    // One item of the shop's list: the catalogue item it sells (ShopElement takes the catalogue's entry of that
    // name), selected through its OnHighLighted; its Button's sprite is the item's photo.
    static ShopElement ShopElement(string item, Transform parent)
    {
        var button = Build.Button(item, parent);
        button.GetComponent<Image>().sprite = Resources.Load<Sprite>("UI/Shop/" + item);
        button.gameObject.AddComponent<OnHighLighted>();
        var element = button.gameObject.AddComponent<ShopElement>();
        element.item = new ShopItem { Name = item };
        return element;
    }

    // The coins window, beside the coins panel in the main menu scene: the coin packs for real money ("elmetra" + coins; the coins of a pack are its label,
    // from the catalogue) and the rewarded video (its coins, from the catalogue's "onShowVideo").
    public static BuyCoins BuildBuyCoins(Transform parent)
    {
        var go = Build.Obj("BuyCoins", parent, typeof(RectTransform));
        Build.Animator(go, Controllers.Window());
        var window = go.AddComponent<BuyCoins>();
        window.NCoins1 = PackLabel("Coins15", go.transform, Purchaser.elmetra15, "15");
        window.NCoins2 = PackLabel("Coins25", go.transform, Purchaser.elmetra25, "25");
        window.NCoins3 = PackLabel("Coins50", go.transform, Purchaser.elmetra50, "50");
        window.NCoinsAds = PackLabel("CoinsAds", go.transform, "onShowVideo", "1");
        var priceText = Build.Text("Price15", go.transform);
        var price = priceText.gameObject.AddComponent<GetShopValue>();
        price.text = priceText;
        price.item = new ShopItem { Name = Purchaser.elmetra15 };

        foreach (var coins in new[] { 15, 25, 50 })
        {
            var buy = Build.Button("Buy" + coins, go.transform, null, null, "Buy");
            EngineHost.AddPersistentListener(buy.onClick, window, "OnPressBuy", coins);
        }
        Build.Button("VideoForCoins", go.transform, window, "OnShowRewardedVideo", "FreeCoins").gameObject.AddComponent<InactivateButton>();
        window.OnStartSelectedButton = Build.Button("Close", go.transform, window, "OnPressClose", "Close").gameObject;
        return window;
    }

    static Text PackLabel(string name, Transform parent, string item, string coins)
    {
        var text = Build.Text(name, parent);
        text.text = coins;
        var value = text.gameObject.AddComponent<GetShopNumItemsValue>();
        value.text = text;
        value.item = new ShopItem { Name = item };
        return value.text;
    }

    // A car's menu prefab: its animator, its parts (mesh, skin, saved damage and morph back), the seat of the
    // driver ("Dummy Conductor") and LoadSaveCar; the skin and the paint map it is painted through.
    static void RegisterCar(CarData car)
    {
        string name = Path.GetFileNameWithoutExtension(car.PrefabPath);
        var skin = new Texture2D(2, 1) { name = name };
        skin.SetPixels(new[] { Color.white, Color.white });
        var map = new Texture2D(2, 1) { name = Path.GetFileName(car.MapPath) };
        map.SetPixels(new[] { Color.red, Color.black });
        EngineHost.RegisterAsset(car.MapPath, map);

        EngineHost.RegisterPrefab(car.MenuPrefabPath, () =>
        {
            var go = Build.Obj(name, null);
            Build.Animator(go, CarController());
            var material = new Material(Shader.Find("Standard")) { name = name, mainTexture = skin };
            foreach (var part in Parts)
            {
                var piece = Build.Obj(part, go.transform, typeof(MeshFilter), typeof(MeshRenderer));
                piece.GetComponent<MeshFilter>().sharedMesh = RaceParts.PartMesh(part);
                piece.GetComponent<MeshRenderer>().material = material;
                piece.AddComponent<LoadSaveMeshItem>().SaveOriginal = true;
                piece.AddComponent<Deformable>();
            }
            // The wheels, drawn with the body's skin; no race damages them.
            Build.Obj("Ruedas", go.transform, typeof(MeshFilter), typeof(MeshRenderer)).GetComponent<MeshRenderer>().material = material;
            Build.Obj("Dummy Conductor", go.transform);
            go.AddComponent<LoadSaveCar>().CarName = name;
            return go;
        });
    }

    // A driver's menu prefab: the animator that EditPlayer gives the driver-and-car controller.
    static GameObject MenuDriver(PlayerData driver)
    {
        var go = Build.Obj(driver.Name, null);
        go.AddComponent<Animator>();
        return go;
    }

    static RuntimeAnimatorController CarController()
    {
        var c = EngineHost.Controller("MenuCar");
        EngineHost.AddParameter(c, "Turn", AnimatorControllerParameterType.Float);
        EngineHost.AddParameter(c, "UsingTurbo", AnimatorControllerParameterType.Bool);
        EngineHost.AddParameter(c, "Jumping", AnimatorControllerParameterType.Bool);
        EngineHost.AddState(c, "Drive", 1f);
        return c;
    }

    static RuntimeAnimatorController DriverController()
    {
        var c = CarController();
        c.name = "MenuDriver";
        EngineHost.AddParameter(c, "BreakCristal", AnimatorControllerParameterType.Trigger);
        return c;
    }
}
