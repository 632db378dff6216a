/*
 * Binds one stoppable coroutine to the MonoBehaviour that runs it, so a block can start, stop,
 * pause and poll it without the host.
 */
using UnityEngine;

public class StoppableCoroutineMono {

    MonoBehaviour mono;
    StoppableCoroutine stoppable;
    public StoppableCoroutineMono(MonoBehaviour mono, StoppableCoroutine stoppable)
    {
        this.mono = mono;
        this.stoppable = stoppable;
    }
    public void Start()
    {
        mono.StartCoroutine(stoppable);
    }
    public void Stop()
    {
        stoppable.Stop();
    }
    public bool Finished()
    {
        return stoppable.finished;
    }
    public void Pause(bool yes)
    {
        stoppable.Pause(yes);
    }

}
