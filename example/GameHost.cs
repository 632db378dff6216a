// The host part: what Unity's player does before the first frame: the project's settings (layers, build scenes),
// the scenes and prefabs the game loads, and the first scene.
using UnityEngine;

public static class GameHost
{
    // The layers of the project's tag manager.
    static readonly string[] Layers = { "CAR", "OBSTACLE", "WAY", "MAP", "RAGDOLL", "ELEMENT", "DINAMIC", "WHEEL", "UI2" };

    public static void Setup(string persistentDataPath)
    {
        EngineHost.Reset(persistentDataPath);
        for (int i = 0; i < Layers.Length; i++) EngineHost.SetLayer(8 + i, Layers[i]);
        // The layer collision matrix: cars pass through the pieces' volumes (MAP, the circuit editor's) and through the
        // drivers (RAGDOLL: a driver thrown out starts inside the car).
        EngineHost.IgnoreLayerCollision("CAR", "MAP");
        EngineHost.IgnoreLayerCollision("CAR", "RAGDOLL");
        // The pieces' volumes meet only each other, and the roads of two pieces do not meet.
        foreach (var layer in Layers) if (layer != "MAP") EngineHost.IgnoreLayerCollision("MAP", layer);
        EngineHost.IgnoreLayerCollision("MAP", "Default");
        EngineHost.IgnoreLayerCollision("WAY", "WAY");
        // The gateway search and the broadcasts of the LAN lobby go to this machine only.
        UPnP.NAT.SearchAddress = System.Net.IPAddress.Loopback;
        NetworkDiscoveryMine.BroadcastAddress = System.Net.IPAddress.Loopback;
        Scenes.Register();
        ScreenPrefabs.Register();
        RaceScene.Register();
    }

    // Opens the first scene, as the player does at launch.
    public static void Launch() { EngineHost.LoadScene(Scenes.First); }

    public static bool MainMenuShown()
    {
        var menu = Object.FindObjectOfType<MainMenu>();
        return menu != null && menu.IsShown();
    }
}
