using System.Collections;

/// <summary>
/// Wraps a coroutine so its owner can stop it later without StopCoroutine: pass Start() to
/// StartCoroutine, and Stop() ends it at its next step. Stop may be called before the start or
/// after the end.
/// </summary>
public class ManagedCoroutine
{
    IEnumerator routine;
    bool stopped;

    public ManagedCoroutine(IEnumerator routine)
    {
        this.routine = routine;
    }

    public IEnumerator Start()
    {
        while (!stopped && routine.MoveNext())
        {
            yield return routine.Current;
        }
    }

    public void Stop()
    {
        stopped = true;
    }
}
