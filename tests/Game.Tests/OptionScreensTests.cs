/*
 * Plays the game from its main menu after Launch and walks the option screens by pressing their
 * buttons, as a user would. Open presses a button and waits up to 300 frames for the target
 * UIScreen to exist and be shown, so each step starts on a settled screen. Settings write to
 * GameSetup.Singleton.data. Shutdown followed by Launch acts as a restart, which lets the tests
 * check that choices survive to the next start. The lobby tests also start a real UNet host, a
 * discovery listener and a searching client, and they end by tearing them down.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

// The option screens, played from the main menu: Settings, Credits and the multiplayer lobby.
public class OptionScreensTests : GameTest
{
    static void Press(Component screen, string button)
    {
        // Finds the button by its child path under the screen and calls onClick directly, with no
        // pointer or event-system input.
        screen.transform.Find(button).GetComponent<Button>().onClick.Invoke();
    }

    // Presses a button of the shown screen and waits for the screen T to be shown.
    static T Open<T>(Component from, string button) where T : UIScreen
    {
        Press(from, button);
        // Checks both that the screen exists and that it reports shown. The assertion fails if
        // that takes more than 300 frames.
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<T>() != null && Object.FindObjectOfType<T>().IsShown(), 300));
        return Object.FindObjectOfType<T>();
    }

    static MainMenu Menu { get { return Object.FindObjectOfType<MainMenu>(); } }

    static Text Label(Settings settings, string path) { return settings.transform.Find(path).GetComponent<Text>(); }

    [Fact]
    public void ChoosingALanguageInSettingsRelabelsTheScreenAndTheNextStartKeepsIt()
    {
        Launch();
        var settings = Open<Settings>(Menu, "Settings");
        Assert.Equal("Language", Label(settings, "LanguageDropdown/Language").text);
        Assert.Equal("English", settings.languageText.text);

        // Changing the dropdown value alone applies the choice: the saved language, the screen's
        // labels and LocalizationMgr's keys change without any other press.
        settings.Language.value = 0; // Español
        Assert.Equal(SystemLanguage.Spanish, GameSetup.Singleton.data.Settings.language);
        Assert.Equal("Idioma", Label(settings, "LanguageDropdown/Language").text);
        Assert.Equal("Calidad", Label(settings, "Quality/Label").text);
        Assert.Equal("Cargando", LocalizationMgr.Singleton.GetLocalizatedKey("Loading"));
        Open<MainMenu>(settings, "Back");
        EngineHost.Shutdown();

        Launch();
        // After the restart the saved language is already Spanish, before Settings is opened.
        Assert.Equal(SystemLanguage.Spanish, GameSetup.Singleton.data.Settings.language);
        settings = Open<Settings>(Menu, "Settings");
        Assert.Equal(0, settings.Language.value);
        Assert.Equal("Español", settings.languageText.text);
        Assert.Equal("Idioma", Label(settings, "LanguageDropdown/Language").text);
    }

    [Fact]
    public void VolumesQualityAndBatterySaveAreAppliedOnBackAndFoundOnTheNextStart()
    {
        Launch();
        var settings = Open<Settings>(Menu, "Settings");
        settings.MusicVolume.value = -20f;
        settings.FXVolume.value = -30f;
        settings.Quality.value = 2f;
        settings.BatterySave.isOn = true;
        settings.MasterGroup.audioMixer.GetFloat("FXVolume", out float fx);
        // The FX slider writes straight into the mixer while Settings is still open.
        Assert.Equal(-30f, fx);
        Open<MainMenu>(settings, "Back");
        // Only after Back does battery save cap the frame rate at 30.
        Assert.Equal(30, Application.targetFrameRate);
        EngineHost.Shutdown();

        Launch();
        var saved = GameSetup.Singleton.data.Settings;
        // All four saved values come back after the restart, and the frame-rate cap and mixer
        // volume are applied at launch.
        Assert.Equal((-20f, -30f, 2, true), (saved.MusicVolume, saved.FXVolume, saved.GameQuality, saved.BatterySave));
        Assert.Equal(30, Application.targetFrameRate);
        GameSetup.Singleton.MasterGroup.audioMixer.GetFloat("MusicVolume", out float music);
        Assert.Equal(-20f, music);
        settings = Open<Settings>(Menu, "Settings");
        Assert.Equal((-20f, 2f, true), (settings.MusicVolume.value, settings.Quality.value, settings.BatterySave.isOn));
    }

    static void NoTextMissing()
    {
        // A Text showing this string means a key was not found in localization, so none may appear
        // on screen.
        Assert.DoesNotContain(Object.FindObjectsOfType<Text>(), t => t.text == "Not exist in Localization");
    }

    [Fact]
    public void EveryOfferedLanguageRelabelsTheMenusAndTheWorldList()
    {
        Launch();
        var quickRace = new[] { "Carrera rápida", "Schnelles Rennen", "Gara veloce", "Quick race", "Course rapide" };
        var forest = new[] { "Corre entre los árboles.", "Rase zwischen den Bäumen.", "Corri tra gli alberi.", "Race among the trees.", "Fais la course entre les arbres." };
        // Both arrays are indexed by the dropdown value, so they list the expected texts in the
        // dropdown's order.
        for (int i = 0; i < 5; i++)
        {
            var settings = Open<Settings>(Menu, "Settings");
            settings.Language.value = i;
            NoTextMissing();
            Open<MainMenu>(settings, "Back");
            Assert.Equal(quickRace[i], Menu.transform.Find("QuickRace/Label").GetComponent<Text>().text);
            NoTextMissing();
            var worlds = Open<WorldSelection>(Menu, "StoryMode");
            Assert.Equal(forest[i], worlds.ScrollParent.Find("Forest").GetComponent<CircuitItem>().Description.text);
            NoTextMissing();
            Open<MainMenu>(worlds, "Back");
        }
    }

    [Fact]
    public void AControlRemappedInSettingsDrivesTheMenusAndIsKept()
    {
        Launch();
        var settings = Open<Settings>(Menu, "Settings");
        Press(settings, "RemapShoot");
        EngineHost.RunFrames(30);
        var binding = settings.transform.Find("RemapShoot/Binding").GetComponent<Text>();
        // Pressing the remap button makes the binding label ask for input.
        Assert.Equal("Press a key or button", binding.text);
        EngineHost.SetAxis("GamePadButton 5", 1f);
        EngineHost.RunFrames(2);
        Assert.Equal("GamePadButton 5", binding.text);
        // The new binding shows in the label and becomes the submit button of ScreenManager's
        // input module.
        Assert.Equal("GamePadButton 5", Object.FindObjectOfType<ScreenManager>().inputModule.submitButton);
        // Releasing the axis keeps the button from staying held for the rest of the test.
        EngineHost.SetAxis("GamePadButton 5", 0f);

        // The remap is kept when Settings opens again and on the next start.
        Open<MainMenu>(settings, "Back");
        Open<MainMenu>(Open<Settings>(Menu, "Settings"), "Back");
        Press(Menu, "Exit"); // the quit dialog takes the map's submit button
        Assert.True(EngineHost.RunUntil(() => QuitGame.Singleton.animator.GetCurrentAnimatorStateInfo(0).IsName("OnIddle"), 60));
        // Once the quit dialog is idle, the event system's module still uses the remapped submit
        // button.
        Assert.Equal("GamePadButton 5", EventSystem.current.GetComponent<StandaloneInputModule>().submitButton);
        EngineHost.Shutdown();
        Launch();
        Assert.Equal("GamePadButton 5", Object.FindObjectOfType<ScreenManager>().inputModule.submitButton);
    }

    [Fact]
    public void TheGlassesButtonSwitchesTheEyeMagicViewOnAndOff()
    {
        Launch();
        var vision = Object.FindObjectOfType<FalseStereoscopicVision>();
        // Off at the start, the interface camera keeps the depth the scene gave it (0).
        Assert.False(vision.enabled);
        Assert.Equal(0f, vision.UICamera.depth);
        var settings = Open<Settings>(Menu, "Settings");
        Press(settings, "GlassesMode");
        EngineHost.RunFrames(1);
        Assert.True(vision.enabled);
        Assert.False(vision.UICamera.enabled);
        Assert.True(vision.UICamera2.enabled);
        // The eye-magic view hands the interface over to UICamera2, drawn above UICamera.
        Assert.True(vision.UICamera.depth < vision.UICamera2.depth);

        Press(settings, "GlassesMode");
        EngineHost.RunFrames(1);
        Assert.False(vision.enabled);
        Assert.True(vision.UICamera.enabled);
        Assert.Equal(0f, vision.UICamera.depth);
        // Switching off restores UICamera and its depth of 0, and stores none as the glasses mode.
        Assert.Equal(StereoscopicVision.STEREOSCOPIC_TYPE.none, GameSetup.Singleton.data.Settings.glassesMode);
    }

    [Fact]
    public void CreditsHoldTheListAtItsStartUntilExitGoesBackToTheMainMenu()
    {
        Launch();
        var credits = Open<CreditsScr>(Menu, "Credits");
        EngineHost.RunFrames(2);
        // Two frames after opening, Root still sits at Reference, so the list has not moved from
        // its start.
        Assert.Equal(credits.Reference.position, credits.Root.position);

        Open<MainMenu>(credits, "Exit");
        // Exit destroys the credits screen rather than only hiding it.
        Assert.Null(Object.FindObjectOfType<CreditsScr>());
    }

    // Another machine on the LAN, listening for hosts' broadcasts.
    class Listener : NetworkDiscoveryMine
    {
        /// <summary>
        /// Holds the last broadcast heard, as the sender's address and the data separated by a
        /// space.
        /// </summary>
        public string Heard;
        public override void OnReceivedBroadcast(string fromAddress, string data) { Heard = fromAddress + " " + data; }
    }

    [Fact]
    public void HostingALobbyListsTheHostAndBroadcastsUntilBack()
    {
        Launch();
        var selection = Open<MultiplayerSelection>(Menu, "Multiplayer");
        Assert.True(selection.Side.isOn);
        var lobby = Open<MultiplayerSC>(selection, "StartMatch");
        Assert.True(NetworkServer.active);
        // The lobby lists only the local host, and the wait lasts until that entry's name label
        // has been filled in.
        Assert.True(EngineHost.RunUntil(() => lobby.ConnectedPlayers.Count == 1 && lobby.ConnectedPlayers["localServer_0_-1"].PlayerName.text == "Pato", 120));
        var host = lobby.ConnectedPlayers["localServer_0_-1"];
        Assert.Equal(("1", "localServer", "CocheCaracol"), (host.PlayerID.text, host.Ip.text, host.CarName.text));
        Assert.Equal(("Forest", "Circuit 1"), (lobby.SelectedWorld.text, lobby.SelectedCircuit.text));
        // Alone in the lobby: the race cannot start.
        Assert.False(lobby.StartButton.interactable);
        Assert.True(lobby.RedLight[0].activeSelf);

        // The host picks the league's world: the world list leads back to the same lobby.
        lobby.QuickRaceOrTournament.isOn = false;
        var worlds = Open<WorldSelection>(lobby, "Config");
        worlds.ScrollParent.Find("Forest").GetComponentInChildren<Button>().onClick.Invoke();
        Assert.True(EngineHost.RunUntil(() => lobby.IsShown() && Object.FindObjectOfType<WorldSelection>() == null, 300));
        Assert.Equal("Forest", GameSetup.Singleton.data.GameInfo.SelectedWorld);
        Assert.Equal(GameSetup.GAME_MODE.TOURNAMENT_MODE, GameSetup.GameMode);
        // The same entry object is still listed, so returning from the world list keeps the lobby
        // rather than rebuilding it.
        Assert.Same(host, lobby.ConnectedPlayers["localServer_0_-1"]);

        var listener = new GameObject("LAN").AddComponent<Listener>();
        listener.StartAsClient();
        Assert.True(EngineHost.RunUntil(() => listener.Heard != null, 120));
        // The host's broadcast arrives from the local address.
        Assert.Equal("127.0.0.1 HELLO", listener.Heard);

        selection = Open<MultiplayerSelection>(lobby, "Back");
        Assert.False(NetworkServer.active);
        // Back stops the server and destroys the network manager and every lobby player.
        Assert.Null(Object.FindObjectOfType<MyNetworkManager>());
        Assert.Null(Object.FindObjectOfType<NetworkInLobbyPlayer>());
        listener.Heard = null;
        EngineHost.RunFrames(120);
        // Nothing is heard for 120 frames, so the host's broadcast stopped with Back.
        Assert.Null(listener.Heard);
        listener.StopBroadcast();
        // The chosen side is kept in PlayerPrefs, as 1 for hosting.
        Assert.Equal(1, PlayerPrefs.GetInt("MultiplayerSelection Side"));

        // Hosting again starts a fresh lobby.
        lobby = Open<MultiplayerSC>(selection, "StartMatch");
        Assert.True(EngineHost.RunUntil(() => lobby.ConnectedPlayers.Count == 1 && lobby.ConnectedPlayers["localServer_0_-1"].PlayerName.text == "Pato", 120));
        EngineHost.Shutdown(); // quits, so this host stops broadcasting to the tests after this one
    }

    [Fact]
    public void JoiningWithNoHostAroundKeepsSearchingAndBackRemembersTheSide()
    {
        Launch();
        var selection = Open<MultiplayerSelection>(Menu, "Multiplayer");
        selection.Side.isOn = false;
        var lobby = Open<MultiplayerClient>(selection, "StartMatch");
        // 180 frames pass with no host on the network.
        EngineHost.RunFrames(180);
        // Still searching: discovery listens, no client runs, the list is empty and the red light is on.
        Assert.True(lobby.discovery.enabled);
        Assert.False(lobby.net.isNetworkActive);
        Assert.False(NetworkClient.active);
        Assert.Empty(lobby.ConnectedPlayers);
        Assert.True(lobby.RedButton[0].activeSelf);
        // Null is turned into an empty string, so either value passes.
        Assert.Equal("", lobby.SelectedWorld.text ?? "");

        selection = Open<MultiplayerSelection>(lobby, "Back");
        Assert.Null(Object.FindObjectOfType<MyNetworkManager>());
        // On return the side toggle stays on joining, the side this test chose.
        Assert.False(selection.Side.isOn);
    }
}
