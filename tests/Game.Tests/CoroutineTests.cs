/*
 * Tests the coroutine helpers that run on a MonoBehaviour host. CoroutineHost is an empty
 * component whose only job is to own coroutines. Steps adds name plus index to the shared log and
 * yields after each entry, so the log shows the order in which coroutines interleave across
 * frames. The tests cover CallMeWhenFinishState on an animator controller built through
 * EngineHost, sequential and parallel StoppableCoroutineBlock chains, pausing and removing
 * StoppableCoroutineMgr groups, and AnimatorByTimerControlled following Time.timeScale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Mode = UnityEngine.EngineHost.AnimatorConditionMode;

public class CoroutineHost : MonoBehaviour { }

public class CoroutineTests : GameTest
{
    readonly List<string> log = new List<string>();

    IEnumerator Steps(string name, int n)
    {
        // Yields null after each entry, so an entry with n steps logs one line a frame for n
        // frames.
        for (int i = 0; i < n; i++) { log.Add(name + i); yield return null; }
    }

    static MonoBehaviour Host() { return new GameObject("Host").AddComponent<CoroutineHost>(); }

    [Fact]
    public void ManagedCoroutineStoppedBeforeTheStateEndsNeverCallsBack()
    {
        var c = EngineHost.Controller("Door");
        EngineHost.AddParameter(c, "Close", AnimatorControllerParameterType.Trigger);
        EngineHost.AddState(c, "Open", 1f);
        EngineHost.AddState(c, "Closed", 1f);
        // Open leaves for Closed only when the Close trigger fires, so both waiters stay pending
        // until SetTrigger below.
        EngineHost.AddTransition(c, "Open", "Closed", false, ("Close", Mode.If, 0f));
        var animator = new GameObject("Door", typeof(Animator)).GetComponent<Animator>();
        animator.runtimeAnimatorController = c;
        var host = Host();
        EngineHost.RunFrames(1);

        var kept = animator.CallMeWhenFinishState(host, 0, "Open", (a, o) => log.Add("kept"));
        var stopped = animator.CallMeWhenFinishState(host, 0, "Open", (a, o) => log.Add("stopped"));
        EngineHost.RunFrames(5);
        stopped.Stop();
        // Nothing has been logged yet: Open has not ended, and the stopped waiter is gone before
        // it could fire.
        Assert.Empty(log);

        animator.SetTrigger("Close");
        EngineHost.RunFrames(3);
        // Only the waiter that was left running calls back once Open ends.
        Assert.Equal(new[] { "kept" }, log);
        kept.Stop();
    }

    [Fact]
    public void SequentialBlockRunsItsEntriesInTurnThenFinishesAndStartsTheNext()
    {
        var host = Host();
        var block = new StoppableCoroutineBlock(StoppableCoroutineBlock.BLOCKTYPE.SECUENCIAL, host);
        block.Add(Steps("a", 2).MakeStoppableMono(host));
        block.Add(Steps("b", 2).MakeStoppableMono(host));
        var next = new StoppableCoroutineBlock(StoppableCoroutineBlock.BLOCKTYPE.PARALLEL, host);
        next.Add(Steps("c", 2).MakeStoppableMono(host));
        next.Add(Steps("d", 1).MakeStoppableMono(host));
        block.nextBlock = next;
        block.OnFinish = o => log.Add("first done");
        next.OnFinish = o => log.Add("next done");

        block.Start();
        EngineHost.RunFrames(12);

        // The sequential block runs a and then b, reports its own finish, and only then starts
        // next. Next runs c and d side by side, so their steps interleave as c0 d0 c1, and it
        // finishes after the longer entry.
        Assert.Equal(new[] { "a0", "a1", "b0", "b1", "first done", "c0", "d0", "c1", "next done" }, log);
    }

    [Fact]
    public void PausedEntriesWaitAndARemovedGroupStopsForGood()
    {
        var host = Host();
        var mgr = new StoppableCoroutineMgr();
        var block = new StoppableCoroutineBlock(StoppableCoroutineBlock.BLOCKTYPE.PARALLEL, host);
        var entry = Steps("a", 10).MakeStoppableMono(host);
        block.Add(entry);
        bool finished = false;
        block.OnFinish = o => finished = true;
        mgr.AddGroup("intro", block);

        Assert.True(mgr.StartGroup("intro"));
        EngineHost.RunFrames(2);
        int steps = log.Count;
        Assert.True(mgr.PauseGroup("intro", true));
        EngineHost.RunFrames(5);
        // A paused group logs nothing for the five frames.
        Assert.Equal(steps, log.Count);
        // PauseAll(false) resumes the group that PauseGroup paused, and the next two frames add
        // two steps.
        mgr.PauseAll(false);
        EngineHost.RunFrames(2);
        Assert.Equal(steps + 2, log.Count);

        Assert.True(mgr.RemoveGroup("intro"));
        EngineHost.RunFrames(10);
        Assert.Equal(steps + 2, log.Count);
        // Removing the group stops its entry for good, so the entry reports finished. The block's
        // OnFinish never runs, and the name can no longer be started.
        Assert.True(entry.Finished());
        Assert.False(finished);
        Assert.False(mgr.ContainsGroup("intro"));
        Assert.False(mgr.StartGroup("intro"));
    }

    [Fact]
    public void AnimatorByTimerControlledRunsOnTheGameClockAndStopsWithIt()
    {
        var c = EngineHost.Controller("Fan");
        EngineHost.AddState(c, "Spin", 1f);
        EngineHost.AddState(c, "Done", 1f);
        EngineHost.AddTransition(c, "Spin", "Done", true);
        var animator = EngineHost.Build(() =>
        {
            var go = new GameObject("Fan", typeof(Animator));
            go.GetComponent<Animator>().runtimeAnimatorController = c;
            go.AddComponent<AnimatorByTimerControlled>();
            return go.GetComponent<Animator>();
        });
        EngineHost.RunFrames(31);
        // The component disables the Animator, so the animator only advances when the timer steps
        // it.
        Assert.False(animator.enabled);
        // Advanced once a frame by the timer only: 30 steps of 1/60 s.
        Assert.Equal(0.5f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);

        Time.timeScale = 0f;
        EngineHost.RunFrames(45);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Spin"));
        // With timeScale 0, the 45 frames add nothing: the state is still Spin at half its 1 s
        // length.
        Assert.Equal(0.5f, animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);

        Time.timeScale = 1f;
        EngineHost.RunFrames(31);
        // Back at normal speed, 31 more frames complete the other half of Spin's 1 s and the exit
        // transition reaches Done.
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Done"));
    }
}
