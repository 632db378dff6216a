// The host part: the game content that the inspector holds in Unity (worlds and circuits, cars, drivers, the shop
// catalogue), kept small.
using System.Collections.Generic;

public static class Content
{
    public static List<WorldData> Worlds()
    {
        var world = new WorldData { Name = "Forest", Description = "ForestDescription", IconPath = "UI/Worlds/Forest", IsBlockable = true, pWorld = "" };
        world.levels.Add(new CircuitsData
        {
            Name = "Circuit01",
            CircuitPath = GameDatabase.StreamingAssetsID + "Circuit01.circuit",
            IconPath = "UI/Circuits/Circuit01",
            Reward = new RewardData { Type = RewardData.TYPE.COINS, ExtraValue = "50", PrefabPath = "Prefabs/Rewards/Coins" },
            GameMode = GameInfo.GAMEMODE.MODE_NORMAL,
        });
        // Opens with 3 stars in the world; its track is Circuit01's.
        world.levels.Add(new CircuitsData
        {
            Name = "Circuit02",
            CircuitPath = GameDatabase.StreamingAssetsID + "Circuit01.circuit",
            StarsToUnblock = 3,
            Reward = new RewardData { Type = RewardData.TYPE.COINS, ExtraValue = "100", PrefabPath = "Prefabs/Rewards/Coins" },
            GameMode = GameInfo.GAMEMODE.MODE_TIME_TRIAL,
            // The lap times (in seconds) under which the time trial lights three, two and one stars.
            GameModeExtraParam1 = "5",
            GameModeExtraParam2 = "20",
            GameModeExtraParam3 = "30",
        });
        // Open from the start; stars for the snowmen knocked down, at three, two and one. Its track has three short
        // straights, each with a snowman.
        world.levels.Add(new CircuitsData
        {
            Name = "Circuit03",
            CircuitPath = GameDatabase.StreamingAssetsID + "Circuit03.circuit",
            Reward = new RewardData { Type = RewardData.TYPE.COINS, ExtraValue = "100", PrefabPath = "Prefabs/Rewards/Coins" },
            GameMode = GameInfo.GAMEMODE.MODE_KILL_TO_SNOWMAN,
            GameModeExtraParam1 = "3",
            GameModeExtraParam2 = "2",
            GameModeExtraParam3 = "1",
        });
        var user = new WorldData { Name = "User Circuits", Description = "UserCircuitsDescription", IconPath = "UI/Worlds/User", IsLastWorld = true };
        // The lobby screens look up "Random Circuits" by name; its one level is generated when the race runs.
        var random = new WorldData { Name = "Random Circuits", Description = "RandomCircuitsDescription", IconPath = "UI/Worlds/Random" };
        random.levels.Add(new CircuitsData
        {
            Name = "RandomCircuit",
            // The car's menu model is the reward's prefab.
            Reward = new RewardData { Type = RewardData.TYPE.CAR, ExtraValue = "CocheTortuga", PrefabPath = "Prefabs/Menu/CocheTortuga" },
            GameMode = GameInfo.GAMEMODE.MODE_NORMAL,
        });
        return new List<WorldData> { world, user, random };
    }

    public static List<CarData> Cars()
    {
        // Only the first is open at the start; the random circuit's reward gives the second.
        var cars = new List<CarData>();
        foreach (var name in new[] { "CocheCaracol", "CocheTortuga" })
            cars.Add(new CarData { Name = name, MenuPrefabPath = "Prefabs/Menu/" + name, PrefabPath = "Prefabs/Cars/" + name, MapPath = "Textures/" + name + "Map" });
        return cars;
    }

    public static List<PlayerData> Drivers()
    {
        var drivers = new List<PlayerData>();
        foreach (var name in new[] { "Pato", "Gato", "Perro", "Oso" })
            drivers.Add(new PlayerData { Name = name, MenuPrefabPath = "Prefabs/Menu/" + name, PrefabPath = "Prefabs/Drivers/" + name, sprite = name });
        return drivers;
    }

    public static Shop Catalogue()
    {
        var shop = new Shop();
        shop.Items.Add(new ShopItem { Name = "elmetra15", Type = "COINS", Prize = 0.99f, Description = "Coins15Description", Number = 15, Unique = false });
        shop.Items.Add(new ShopItem { Name = "Repair", Type = "REPAIR", Prize = 10, Description = "RepairDescription", Number = 1 });
        shop.Items.Add(new ShopItem { Name = "onShowVideo", Type = "APPLICATION_SETTING", Prize = 0, Description = "", Number = 5 });
        // The in-house advert's share of the adverts shown: a half (a draw under it shows the in-house advert, the
        // others go to the ad networks).
        shop.Items.Add(new ShopItem { Name = "FenvilinAdPriority", Type = "APPLICATION_SETTING", Prize = 0.5f });
        return shop;
    }
}
