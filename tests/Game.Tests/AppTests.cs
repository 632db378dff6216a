/*
 * Each test drives the game through EngineHost: it launches the game or builds one component,
 * presses buttons or sets keys, and runs frames, either a fixed number or until a condition holds.
 * It then checks engine state such as Time.timeScale, Application.targetFrameRate, the log switch
 * or an animator's current state. Engine settings are static and shared by every test, so a test
 * that changes one must put it back.
 */
using UnityEngine;
using Xunit;

public class AppTests : GameTest
{
    /// <summary>
    /// True once the QuitGame animator's first layer (index 0) is in the state named "OnIddle"; the
    /// tests wait on this before they answer the question.
    /// </summary>
    static bool Asking() { return QuitGame.Singleton.animator.GetCurrentAnimatorStateInfo(0).IsName("OnIddle"); }

    [Fact]
    public void ExitAndEscapeAskBeforeQuittingNoGoesBackAndYesQuits()
    {
        Launch();
        Press("Exit");
        Assert.True(EngineHost.RunUntil(Asking, 60));
        // The game stays paused while the question is open, and answering No must set timeScale
        // back to 1 and hide QuitGame.
        Assert.Equal(0f, Time.timeScale);
        Press("No");
        Assert.True(EngineHost.RunUntil(() => !QuitGame.Singleton.gameObject.activeSelf, 60));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(GameHost.MainMenuShown());

        // Escape opens the same question as the Exit button, and HasQuit stays false until the
        // answer is Yes.
        EngineHost.SetKey(KeyCode.Escape, true);
        Assert.True(EngineHost.RunUntil(Asking, 60));
        Assert.False(EngineHost.HasQuit);
        Press("Yes");
        // No frame runs between Press and this check, so the quit has to happen during the
        // button's own handling.
        Assert.True(EngineHost.HasQuit);
    }

    [Fact]
    public void TheBackQuoteKeyQuits()
    {
        Launch();
        EngineHost.SetKey(KeyCode.BackQuote, true);
        // A single frame is enough here: BackQuote quits at once, with no question in between.
        EngineHost.RunFrames(1);
        Assert.True(EngineHost.HasQuit);
    }

    [Fact]
    public void ApplicationFrameRateSetupFixesTheRateAndMirrorsLaterChanges()
    {
        var setup = EngineHost.Build(() => new GameObject("Setup").AddComponent<ApplicationFrameRateSetup>());
        // These are checked straight after Build, before any frame runs, so the setup component
        // has to set 50 frames a second and vSync 0 while the object is built.
        Assert.Equal(50, Application.targetFrameRate);
        Assert.Equal(0, QualitySettings.vSyncCount);

        Application.targetFrameRate = 30;
        EngineHost.RunFrames(1);
        // The engine value was changed from outside, and FrameRate has to follow it within one
        // frame.
        Assert.Equal(30, setup.FrameRate);
    }

    [Fact]
    public void LoggerConfigSwitchesTheWholeLogOff()
    {
        // logEnabled is global engine state, so the finally turns it back on even when an
        // assertion fails, and later tests still get their log.
        try
        {
            new GameObject("Logger").AddComponent<LoggerConfig>().ActivateLog = false;
            EngineHost.RunFrames(1);
            // After one frame with ActivateLog false, CaptureLog must return an empty string,
            // which means the Debug.Log call wrote nothing.
            Assert.Equal("", CaptureLog(() => Debug.Log("lap time")));
        }
        finally { Debug.unityLogger.logEnabled = true; }
    }

    /// <summary>
    /// Builds a fresh controller with two states, "Closed" with 1 and "Swing" with 2 passed to
    /// AddState. The two animator tests below share it.
    /// </summary>
    static RuntimeAnimatorController Door()
    {
        var controller = EngineHost.Controller("Door");
        EngineHost.AddState(controller, "Closed", 1f);
        EngineHost.AddState(controller, "Swing", 2f);
        return controller;
    }

    [Fact]
    public void AnimatorRandomTimeStartsEachCopyOfTheStateAtARandomPoint()
    {
        // A fixed seed makes the random start points the same on every run, so the NotEqual check
        // below cannot fail by chance.
        Random.InitState(3);
        var controller = Door();
        var animators = new Animator[2];
        for (int i = 0; i < 2; i++)
        {
            var flag = new GameObject("Flag" + i);
            animators[i] = new GameObject("Cloth", typeof(Animator)).GetComponent<Animator>();
            animators[i].transform.SetParent(flag.transform);
            animators[i].runtimeAnimatorController = controller;
            // AnimatorRandomTime sits on the parent "Flag", while the Animator it has to move sits
            // on the child "Cloth".
            flag.AddComponent<AnimatorRandomTime>().animationID = "Swing";
        }
        EngineHost.RunFrames(1);

        var a = animators[0].GetCurrentAnimatorStateInfo(0);
        var b = animators[1].GetCurrentAnimatorStateInfo(0);
        Assert.True(a.IsName("Swing") && b.IsName("Swing"));
        Assert.InRange(a.normalizedTime, 0f, 1f);
        Assert.InRange(b.normalizedTime, 0f, 1f);
        // Both start points lie inside one pass of the state (0 to 1), and they differ, so each
        // copy draws its own value.
        Assert.NotEqual(a.normalizedTime, b.normalizedTime);
    }

    [Fact]
    public void OnAwakeSetAnimatorStatePlaysTheStateFromTheStart()
    {
        EngineHost.Build(() =>
        {
            var go = new GameObject("Gate", typeof(Animator));
            var animator = go.GetComponent<Animator>();
            animator.runtimeAnimatorController = Door();
            var set = go.AddComponent<OnAwakeSetAnimatorState>();
            set.animator = animator;
            set.animationStateID = "Swing";
            return set;
        });
        EngineHost.RunFrames(1);

        var state = Object.FindObjectOfType<Animator>().GetCurrentAnimatorStateInfo(0);
        Assert.True(state.IsName("Swing"));
        // Exactly 0 after the frame: the state must begin at its start, unlike the random start
        // points in the test above.
        Assert.Equal(0f, state.normalizedTime);
    }
}
