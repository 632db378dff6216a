using System.Collections;

/// <summary>
/// A coroutine that can be stopped, paused and polled. It is itself the enumerator handed to
/// StartCoroutine; creating it does not start it.
/// </summary>
public class StoppableCoroutine : IEnumerator
{
    IEnumerator generator;
    bool stopped;
    bool paused;

    /// <summary>
    /// True once the coroutine has ended, by running out or by being stopped.
    /// </summary>
    public bool finished;

    public StoppableCoroutine(IEnumerator generator)
    {
        this.generator = generator;
    }

    public object Current
    {
        get { return paused ? null : generator.Current; }
    }

    public bool MoveNext()
    {
        if (stopped || finished)
        {
            finished = true;
            return false;
        }
        // While paused it waits a frame at a time without stepping the generator.
        if (paused)
        {
            return true;
        }
        if (!generator.MoveNext())
        {
            finished = true;
            return false;
        }
        return true;
    }

    public void Reset()
    {
        generator.Reset();
    }

    public void Stop()
    {
        stopped = true;
    }

    public void Pause(bool yes)
    {
        paused = yes;
    }
}
