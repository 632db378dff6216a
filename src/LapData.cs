/// <summary>
/// Lap timing of one car, kept and updated by PositionMgr.
/// </summary>
public class LapData
{
    public float bestLapTime;
    public float currentLapTime;
}
