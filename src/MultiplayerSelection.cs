/*
 * Lets the player choose between hosting and joining with one toggle. The choice is saved in
 * PlayerPrefs as 1 or 0 under one key and restored in Start if that key exists. Starting opens the
 * server lobby when the toggle is on and the client lobby when it is off.
 */
using UnityEngine;
using UnityEngine.UI;
public class MultiplayerSelection : UIScreen
{

    private LocalizationMgr localization;

    public Toggle Side;

    protected override void Start()
    {
        base.Start();
        if(PlayerPrefs.HasKey("MultiplayerSelection Side"))
        {
            this.Side.isOn = PlayerPrefs.GetInt("MultiplayerSelection Side") != 0;
        }
        this.localization = GameObject.FindObjectOfType<LocalizationMgr>();
    }

    public void OnPressBack()
    {
        // The choice is saved on Back as well, so it persists without starting a match.
        PlayerPrefs.SetInt("MultiplayerSelection Side", this.Side.isOn? 1 : 0);
        ScreenMgr.LoadScreen("MainMenu");
        
    }

    public void OnPressStartMatch()
    {
        PlayerPrefs.SetInt("MultiplayerSelection Side", this.Side.isOn ? 1 : 0);

        if(Side.isOn)
        {
            ScreenMgr.LoadScreen("Multiplayer_Server");
        }
        else
        {
            ScreenMgr.LoadScreen("Multiplayer_Client");
        }
        
    }
}
