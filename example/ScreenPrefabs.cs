// The host part: the screen prefabs that ScreenManager loads from Resources ("Screens/<key>"), each with the
// animator controller its screen class waits on and the children its code looks up.
using System;
using UnityEngine;

/// <summary>
/// Of the Build.Button results only two are kept: the QuickRace one's GameObject becomes
/// menu.StartOption, and the RewardedVideo one gets an InactivateButton component.
/// </summary>
public static class ScreenPrefabs
{
    public static void Register()
    {
        WorldScreens.Register();
        GarageScreens.Register();
        OptionScreens.Register();
        Screen<MainMenu>("MainMenu", (go, menu) =>
        {
            menu.StartOption = Build.Button("QuickRace", go.transform, menu, "OnPressQuickMatch", "QuickRace").gameObject;
            Build.Button("StoryMode", go.transform, menu, "OnPressStoryMode", "StoryMode");
            Build.Button("Multiplayer", go.transform, menu, "OnPressMultiplayerMatch", "Multiplayer");
            Build.Button("TrackEditor", go.transform, menu, "OnPressTrackEditor", "TrackEditor");
            Build.Button("EditPlayer", go.transform, menu, "OnPressEditPlayer", "Garage");
            Build.Button("Shop", go.transform, menu, "OnPressShop", "Shop");
            Build.Button("Settings", go.transform, menu, "OnPressSetup", "Settings");
            Build.Button("Credits", go.transform, menu, "OnPressCredits", "Credits");
            Build.Button("RewardedVideo", go.transform, menu, "OnShowRewardedVideo", "FreeCoins").gameObject.AddComponent<InactivateButton>();
            Build.Button("Exit", go.transform, menu, "OnPressExit", "Exit");
        });
    }

    /// <summary>
    /// Registers a factory, not an object. The lambda builds a fresh hierarchy, named after key,
    /// each time EngineHost runs it. The T : UIScreen constraint lets build receive the typed
    /// screen component.
    /// </summary>
    public static void Screen<T>(string key, Action<GameObject, T> build) where T : UIScreen
    {
        EngineHost.RegisterPrefab("Screens/" + key, () =>
        {
            var go = new GameObject(key);
            // Under the stub GameObject, adding a RectTransform replaces the default Transform,
            // which is handed over and marked destroyed. From here on, go.transform is the
            // RectTransform.
            go.AddComponent<RectTransform>();
            go.AddComponent<Canvas>();
            Build.Animator(go, Controllers.Screen());
            // T is added last, once the Canvas and the Animator from Controllers.Screen() are on
            // go, and build gets that same instance.
            build(go, go.AddComponent<T>());
            return go;
        });
    }
}
