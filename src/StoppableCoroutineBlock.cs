/*
 * Runs its member coroutine wrappers on a host MonoBehaviour, either one after another or all at
 * once, then fires OnFinish and starts any chained next block. Start builds a driver enumerator,
 * wraps it as stoppable and hands it to the host; the driver polls each member's Finished flag
 * once per frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StoppableCoroutineBlock : List<StoppableCoroutineMono>
{
    public enum BLOCKTYPE
    {
        SECUENCIAL,PARALLEL
    }
    protected BLOCKTYPE type;
    protected MonoBehaviour mono;
    protected StoppableCoroutine control;
    public StoppableCoroutineBlock nextBlock;
    public delegate void OnEventDelegate(System.Object obj= null);
    public OnEventDelegate OnFinish;
    public OnEventDelegate OnStart;

    public System.Object userObject;

    public StoppableCoroutineBlock(BLOCKTYPE type, MonoBehaviour mono)
    {
        this.type = type;
        this.mono = mono;
    }
    public void ClearBlock()
    {
        Stop();
        Clear();
        TrimExcess();
    }
    public BLOCKTYPE GetBlockType()
    {
        return type;
    }

    public void Start()
    {
        // With no host, nothing runs: OnFinish fires at once, and both OnStart and nextBlock are
        // skipped.
        if (mono == null)
        {
            if (OnFinish != null)
                OnFinish(userObject);
            return;
        }
        if(OnStart!=null)
			OnStart(userObject);
        // OnFinish is captured here, so reassigning it after Start does not change which callback
        // this run fires.
        IEnumerator generator = (type == BLOCKTYPE.SECUENCIAL) ? RunCoroutineSecuencial(OnFinish) : RunCoroutineParallel(OnFinish);
        control = generator.MakeStoppable();
        mono.StartCoroutine(control);
    }

    public void Stop()
    {
        if (control != null)
            control.Stop();
        // Stopping only the driver would leave members it already started still running, so each
        // member is stopped as well.
        foreach (var item in this)
            item.Stop();
    }
    public void Pause(bool yes)
    {
        foreach (var item in this)
            item.Pause(yes);
    }

    IEnumerator RunCoroutineSecuencial(OnEventDelegate onFinish)
    {
        foreach (var stoppableMono in this)
        {
            stoppableMono.Start();
            while (!stoppableMono.Finished())
                yield return null;
        }
        if (onFinish != null)
            onFinish(userObject);
        // Chaining comes after onFinish, so the next block starts only once every member here has
        // reported finished.
        if (nextBlock != null)
            nextBlock.Start();
    }

    IEnumerator RunCoroutineParallel(OnEventDelegate onFinish)
    {
        foreach (var stoppableMono in this)
        {
            stoppableMono.Start();
        }
        var terminated = false;
        // Each pass assumes all members are done and clears the flag if any is unfinished. It
        // yields a frame only in that case, so the loop exits on the first pass after the last
        // member finishes.
        while (terminated == false)
        {
            terminated = true;
            foreach (var stoppableMono in this)
            {
                if (!stoppableMono.Finished())
                    terminated = false;
            }
            if (!terminated)
                yield return null;
        }
        if (onFinish != null)
            onFinish(userObject);
        if (nextBlock != null)
            nextBlock.Start();
    }
}
