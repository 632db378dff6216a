using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The main menu scene's root (BaseScene and its mail) and the animator callbacks that its windows wait on.
public class SceneTests : GameTest
{
    // The messages the scene mail delivers, as their type.
    static List<ENUMSMS_TYPE> Listen()
    {
        var seen = new List<ENUMSMS_TYPE>();
        var ear = new GameObject("Ear");
        Object.FindObjectOfType<BaseScene>().Mail.Register(ear.transform, (box, m) => { if (m.Data is ENUMSMS_TYPE t) seen.Add(t); });
        return seen;
    }

    [Fact]
    public void BaseSceneGivesFocusBackToTheLastSelectionElseTheInitialButton()
    {
        Launch();
        var scene = Object.FindObjectOfType<BaseScene>();
        var quickRace = GameObject.Find("QuickRace");
        Assert.Same(quickRace, scene.lastSelection);
        EventSystem.current.SetSelectedGameObject(null);
        EngineHost.RunFrames(1);
        Assert.Same(quickRace, EventSystem.current.currentSelectedGameObject);

        scene.initialButton = GameObject.Find("Shop").GetComponent<Button>();
        quickRace.SetActive(false);
        EventSystem.current.SetSelectedGameObject(null);
        EngineHost.RunFrames(1);
        Assert.Same(scene.initialButton.gameObject, EventSystem.current.currentSelectedGameObject);
    }

    [Fact]
    public void TheScreenManagerPostsToTheSceneMailOnlyForAScreenItKnows()
    {
        Launch();
        var seen = Listen();
        var screens = Object.FindObjectOfType<ScreenManager>();
        screens.BlockAnotherInputs = true;

        screens.LoadScreen("Nowhere");
        Assert.Empty(seen);
        GameObject.Find("Shop").GetComponent<Button>().onClick.Invoke();
        Assert.Equal(new[] { ENUMSMS_TYPE.MENU_OUT }, seen);
        Assert.True(EngineHost.RunUntil(() => Object.FindObjectOfType<NewShopScr>() is NewShopScr shop && shop.IsShown(), 300));
    }

    [Fact]
    public void BehaviourCallbacksKeepOneCallbackPerStateWhenAWindowRegistersAgain()
    {
        Launch();
        var seen = Listen();
        // A bare SystemWindow on the host's window controller: the game's windows add their own handling on top.
        var window = EngineHost.Build(() =>
        {
            var go = new GameObject("Window");
            Build.Animator(go, Controllers.Window());
            return go.AddComponent<SystemWindow>();
        });
        EngineHost.RunFrames(1);
        // Switched off and on again, it registers its callbacks a second time.
        window.gameObject.SetActive(false);
        window.gameObject.SetActive(true);

        window.animator.SetBool("Enter", true);
        EngineHost.RunFrames(40);
        window.animator.SetBool("Enter", false);
        EngineHost.RunFrames(40);

        Assert.Equal(new[] { ENUMSMS_TYPE.SYSTEM_SMS_IN, ENUMSMS_TYPE.SYSTEM_SMS_OUT }, seen);
        Assert.False(window.IsInUse);
    }
}
