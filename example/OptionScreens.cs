// The host part: the option screen prefabs (see ScreenPrefabs): Settings, Credits and the multiplayer lobby
// screens (Multiplayer_Selection, Multiplayer_Server, Multiplayer_Client), with the children and inspector
// values their scripts look up.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class OptionScreens
{
    public static void Register()
    {
        ScreenPrefabs.Screen<Settings>("Settings", (go, settings) =>
        {
            var t = go.transform;
            settings.MasterGroup = Resources.Load<AudioMixer>("Sounds/Master").FindMatchingGroups("Master")[0];
            // The volumes go straight to the mixer, in decibels.
            settings.MasterVolume = Build.Label(Slider("MasterVolume", t, settings, "SetMasterVolume", -80f, 0f, false), "MasterVolume");
            settings.FXVolume = Build.Label(Slider("FXVolume", t, settings, "SetFXVolume", -80f, 0f, false), "FXVolume");
            settings.MusicVolume = Build.Label(Slider("MusicVolume", t, settings, "SetMusicVolume", -80f, 0f, false), "MusicVolume");
            // The project's quality levels, 0 to 5; the label child is re-localized ("QUALITY").
            settings.Quality = Slider("Quality", t, settings, "SetGameQuality", 0f, 5f, true);
            Build.Text("Label", settings.Quality.transform);
            var language = Build.Obj("LanguageDropdown", t, typeof(RectTransform), typeof(Image)).AddComponent<Dropdown>();
            Build.Text("Language", language.transform);
            EngineHost.AddPersistentListener(language.onValueChanged, settings, "SetLanguage");
            settings.Language = language;
            settings.languageText = Build.Text("LanguageName", t);
            settings.BatterySave = Build.Label(Toggle("BatterySave", t, settings, "OnBatterySave"), "BatterySave");
            Build.Label(Slider("StereoscopicDistance", t, settings, "SetStereoscopicDistance", 0f, 1f, false), "StereoscopicDistance");
            Build.Label(Slider("Resolution", t, settings, "SetGameResolution", 0.5f, 1f, false), "Resolution");
            Build.Label(Slider("ShadersQuality", t, settings, "SetShaderQuality", 0f, 2f, true), "ShadersQuality");
            Build.Button("GlassesMode", t, settings, "SetGlassesMode", "GlassesMode");
            Build.Label(Toggle("Advertisement", t, settings, "ActivateAdvertisment"), "Advertisement");
            // The controls: each remap button hands its label to the handler, which shows the new binding there.
            var input = go.AddComponent<MyInputScript>();
            foreach (var action in new[] { "XAxis", "YAxis", "Shoot", "Pass", "PowerUp", "LPower", "RPower", "Settings" })
            {
                var remap = Build.Button("Remap" + action, t, null, null, "Control" + action);
                EngineHost.AddPersistentListener(remap.onClick, input, "OnPress" + action, Build.Text("Binding", remap.transform).transform);
            }
            settings.StartOption = Build.Button("Back", t, settings, "GoBack", "Back").gameObject;
        });

        ScreenPrefabs.Screen<CreditsScr>("Credits", (go, credits) =>
        {
            // The list (Root) is held at the Reference point until the scroll starts.
            credits.Reference = Build.Obj("Reference", go.transform, typeof(RectTransform)).transform;
            credits.Reference.localPosition = new Vector3(0f, -300f, 0f);
            credits.Root = Build.Obj("Root", go.transform).AddComponent<RectTransform>();
            Build.Button("StartScroll", go.transform, credits, "StartScroll");
            credits.StartOption = Build.Button("Exit", go.transform, credits, "PressExit", "Back").gameObject;
        });

        ScreenPrefabs.Screen<MultiplayerSelection>("Multiplayer_Selection", (go, selection) =>
        {
            // On: host a lobby; off: join one.
            selection.Side = Build.Label(Toggle("Side", go.transform, null, null), "Host");
            selection.Side.isOn = true;
            selection.StartOption = Build.Button("StartMatch", go.transform, selection, "OnPressStartMatch", "Start").gameObject;
            Build.Button("Back", go.transform, selection, "OnPressBack", "Back");
        });

        ScreenPrefabs.Screen<MultiplayerSC>("Multiplayer_Server", (go, lobby) =>
        {
            var t = go.transform;
            lobby.SelectedWorld = Build.Text("SelectedWorld", t);
            lobby.SelectedCircuit = Build.Text("SelectedCircuit", Build.Obj("Circuit", t, typeof(RectTransform)).transform);
            lobby.QuickRaceOrTournament = Build.Label(Toggle("QuickRaceOrTournament", t, null, null), "QuickRace");
            lobby.QuickRaceOrTournament.isOn = true;
            lobby.ScrollParent = Build.Obj("Players", t, typeof(RectTransform)).transform;
            lobby.ToInstantiate = PlayerItem();
            // The server: the network manager with its lobby player prefab, and the LAN discovery that broadcasts
            // once the host starts.
            var server = Build.Obj("Server", t);
            Network(server);
            server.AddComponent<OverriddenNetworkDiscovery>().server = true;
            lobby.server = server;
            lobby.StartButton = Build.Button("StartGame", t, lobby, "OnPressStartGame", "Start");
            lobby.RedLight = new List<GameObject> { Build.Image("RedLight", lobby.StartButton.transform).gameObject };
            Build.Button("Config", t, lobby, "OnPressConfig", "ChooseWorld");
            lobby.StartOption = Build.Button("Back", t, lobby, "OnPressBack", "Back").gameObject;
        });

        ScreenPrefabs.Screen<MultiplayerClient>("Multiplayer_Client", (go, lobby) =>
        {
            var t = go.transform;
            lobby.SelectedWorld = Build.Text("SelectedWorld", t);
            lobby.SelectedCircuit = Build.Text("SelectedCircuit", t);
            lobby.ScrollParent = Build.Obj("Players", t, typeof(RectTransform)).transform;
            lobby.ToInstantiate = PlayerItem();
            lobby.RedButton = new List<GameObject> { Build.Image("RedLight", t).gameObject };
            // The client: the network manager, and on the screen itself the discovery that listens for hosts.
            lobby.net = Network(Build.Obj("Client", t));
            var discovery = go.AddComponent<OverriddenNetworkDiscovery>();
            discovery.server = false;
            discovery.RedLight = new List<GameObject>(lobby.RedButton);
            lobby.StartOption = Build.Button("Back", t, lobby, "OnPressBack", "Back").gameObject;
        });
    }

    // The network manager of a lobby screen: its first player prefab is the lobby player, then come the race's networked
    // cars and drivers; its child text shows the ping.
    static MyNetworkManager Network(GameObject go)
    {
        var net = go.AddComponent<MyNetworkManager>();
        net.playerCharacterPrefabs = new List<GameObject> { LobbyPlayer() };
        net.playerCharacterPrefabs.AddRange(NetworkPrefabs.All());
        Build.Text("Ping", go.transform);
        return net;
    }

    // The lobby player prefab (an asset): the networked object through which the host and the clients talk.
    static GameObject LobbyPlayer()
    {
        var player = new GameObject("LobbyPlayer");
        player.AddComponent<NetworkIdentity>().localPlayerAuthority = true;
        player.AddComponent<NetworkInLobbyPlayer>();
        return player;
    }

    // One row of the lobby's player list (an asset).
    static GameObject PlayerItem()
    {
        var row = new GameObject("PlayerItem");
        row.AddComponent<RectTransform>();
        var item = row.AddComponent<ScrollPlayerItem>();
        item.PlayerID = Build.Text("PlayerID", row.transform);
        item.Ip = Build.Text("Ip", row.transform);
        item.PlayerName = Build.Text("PlayerName", row.transform);
        item.CarName = Build.Text("CarName", row.transform);
        item.image = Build.Image("Driver", row.transform);
        return row;
    }

    static Slider Slider(string name, Transform parent, Object target, string method, float min, float max, bool whole)
    {
        var slider = Build.Obj(name, parent, typeof(RectTransform)).AddComponent<Slider>();
        slider.minValue = min;
        slider.maxValue = max;
        slider.wholeNumbers = whole;
        EngineHost.AddPersistentListener(slider.onValueChanged, target, method);
        return slider;
    }

    static Toggle Toggle(string name, Transform parent, Object target, string method)
    {
        var toggle = Build.Obj(name, parent, typeof(RectTransform), typeof(Image)).AddComponent<Toggle>();
        if (target != null) EngineHost.AddPersistentListener(toggle.onValueChanged, target, method);
        return toggle;
    }
}
