/*
 * Keeps the credits panel Root pinned to a reference position until StartScroll is called, and
 * holds it where it was when the player exits to the main menu.
 */
using UnityEngine;

public class CreditsScr : UIScreen {

    public RectTransform Root;
    bool exit;
    public Transform Reference;
    public bool startScroll = false;
    bool hasShown;
    Vector3 startPosition;
    Vector3 position;

    protected override void Awake()
    {
        base.Awake();
    }
    public override void OnShownEnter()
    {
        base.OnShownEnter();
        hasShown = true;
        startPosition = Reference.transform.position;
        startPosition.z = 0;
    }

    public void PressExit()
    {
        exit = true;
        position = Root.transform.position;
        position.z = 0;
        ScreenMgr.LoadScreen("MainMenu");
    }

    /// <summary>
    /// LateUpdate runs after Update, so the pinned or held position wins each frame; both positions
    /// have z forced to 0.
    /// </summary>
    protected void LateUpdate()
    {
        if (!startScroll && !exit && hasShown)
        {
            Root.transform.position = startPosition;     
        }
        else if (exit)
        {
            Root.transform.position = position;
        }
    }

    public void StartScroll()
    {
        startScroll = true;
    }
}
