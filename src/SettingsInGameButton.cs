using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race's pause button: opens the in-game settings screen (SettingsInGame) through the race
/// scene's ScreenManager. In multiplayer the press goes through the server, which pauses every
/// player (NetworkPlayer.CmdPauseGame calls SetPause on each peer).
/// </summary>
[RequireComponent(typeof(Button))]
public class SettingsInGameButton : MonoBehaviour
{
    public ScreenManager ScreenMgr;

    /// <summary>
    /// Key of the pause screen in ScreenMgr.Screens.
    /// </summary>
    public string PauseScreen = "SettingsInGame";

    private void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OnPress);
    }

    void OnPress()
    {
        if (GameSetup.MultiplayerMode)
        {
            NetworkPlayer.LocalPlayer.CmdPauseGame();
        }
        else
        {
            SetPause();
        }
    }

    public void SetPause()
    {
        ScreenMgr.LoadScreen(PauseScreen);
    }
}
