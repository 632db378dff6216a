using System.Collections.Generic;

/// <summary>
/// Keeps the game's named timers. A name asked for the first time gets a new timer.
/// </summary>
public class TimeMgr
{
    static TimeMgr instance;

    Dictionary<string, Timer> timers = new Dictionary<string, Timer>();

    public static TimeMgr Instance()
    {
        if (instance == null)
        {
            instance = new TimeMgr();
        }
        return instance;
    }

    public Timer GetTimer(string name)
    {
        Timer timer;
        if (!timers.TryGetValue(name, out timer))
        {
            timer = new Timer();
            timers.Add(name, timer);
        }
        return timer;
    }
}
