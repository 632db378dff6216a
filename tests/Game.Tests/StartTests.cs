using UnityEngine;
using UnityEngine.Audio;
using Xunit;

// The start: the first scene's Singletons object loads the main menu scene, whose ScreenManager shows the main menu.
public class StartTests : GameTest
{
    static void Launch(string folder)
    {
        GameHost.Setup(folder);
        GameHost.Launch();
        Assert.True(EngineHost.RunUntil(GameHost.MainMenuShown, 600));
    }

    [Fact]
    public void TheGameBootsToTheMainMenuAndKeepsItsSettingsForTheNextRun()
    {
        Launch(Folder);
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("Loading", LocalizationMgr.Singleton.GetLocalizatedKey("Loading"));
        GameSetup.Singleton.data.Settings.MusicVolume = -20f;
        GameSetup.Singleton.data.Settings.language = SystemLanguage.Spanish;
        EngineHost.Shutdown();

        Launch(Folder);
        Assert.Equal(SystemLanguage.Spanish, GameSetup.Singleton.data.Settings.language);
        Assert.Equal("Cargando", LocalizationMgr.Singleton.GetLocalizatedKey("Loading"));
        GameSetup.Singleton.MasterGroup.audioMixer.GetFloat("MusicVolume", out float volume);
        Assert.Equal(-20f, volume);
    }
}
