using UnityEngine;
using Xunit;

// The start: the first scene's Singletons object loads the main menu scene, whose ScreenManager shows the main menu.
// (The settings that the next start finds are in OptionScreensTests.)
public class StartTests : GameTest
{
    [Fact]
    public void TheGameBootsToTheMainMenu()
    {
        GameHost.Setup(Folder);
        GameHost.Launch();
        Assert.True(EngineHost.RunUntil(GameHost.MainMenuShown, 600));
        Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.True(Object.FindObjectOfType<BaseScene>().activated);
        // No fade covers it.
        Assert.False(Object.FindObjectOfType<FadeMgr>().renderer.enabled);
        Assert.Equal("Loading", LocalizationMgr.Singleton.GetLocalizatedKey("Loading"));
    }
}
