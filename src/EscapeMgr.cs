/*
 * Opens the quit prompt on an Escape press, but only while the prompt is hidden, the game context
 * is game, main menu or none, and the loading screen has both loaded and exited.
 */
using UnityEngine;

public class EscapeMgr : MonoBehaviour {

    public QuitGame quitGame;
    public LoadingScreen loading;
   

    // Use this for initialization
    void Start () 
    {
        // QuitGame.Singleton replaces any reference assigned in the Inspector.
        this.quitGame = QuitGame.Singleton;
        this.loading = GameObject.FindObjectOfType<LoadingScreen>();
    }

    void Update()
    {
        if (!quitGame.gameObject.active)
        {
            if (BaseScene.game_context == BaseScene.GAMECONTEXT.GC_GAME ||
                 BaseScene.game_context == BaseScene.GAMECONTEXT.GC_MAIN_MENU || 
                 BaseScene.game_context == BaseScene.GAMECONTEXT.GC_NONE)
            {
                if (loading.HasLoaded && loading.hasExited && Input.anyKey &&
                 Input.GetKeyDown(KeyCode.Escape))
                {
                    quitGame.ManualActivation();
                }
            }

        }
    }
}
