// The host part: the screen prefabs that ScreenManager loads from Resources ("Screens/<key>"), each with the
// animator controller its screen class waits on and the children its code looks up.
using System;
using UnityEngine;

public static class ScreenPrefabs
{
    public static void Register()
    {
        WorldScreens.Register();
        GarageScreens.Register();
        OptionScreens.Register();
        Screen<MainMenu>("MainMenu", (go, menu) =>
        {
            menu.StartOption = Build.Button("QuickRace", go.transform, menu, "OnPressQuickMatch").gameObject;
            Build.Button("StoryMode", go.transform, menu, "OnPressStoryMode");
            Build.Button("Multiplayer", go.transform, menu, "OnPressMultiplayerMatch");
            Build.Button("TrackEditor", go.transform, menu, "OnPressTrackEditor");
            Build.Button("EditPlayer", go.transform, menu, "OnPressEditPlayer");
            Build.Button("Shop", go.transform, menu, "OnPressShop");
            Build.Button("Settings", go.transform, menu, "OnPressSetup");
            Build.Button("Credits", go.transform, menu, "OnPressCredits");
            Build.Button("RewardedVideo", go.transform, menu, "OnShowRewardedVideo").gameObject.AddComponent<InactivateButton>();
            Build.Button("Exit", go.transform, menu, "OnPressExit");
        });
    }

    public static void Screen<T>(string key, Action<GameObject, T> build) where T : UIScreen
    {
        EngineHost.RegisterPrefab("Screens/" + key, () =>
        {
            var go = new GameObject(key);
            go.AddComponent<RectTransform>();
            go.AddComponent<Canvas>();
            Build.Animator(go, Controllers.Screen());
            build(go, go.AddComponent<T>());
            return go;
        });
    }
}
