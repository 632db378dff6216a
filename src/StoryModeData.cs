using UnityEngine;

/// <summary>
/// The progress of the story (tournament) mode: the stars and best lap of each circuit, which
/// CircuitsData keeps in PlayerPrefs as "&lt;circuit&gt;_Stars" and "&lt;circuit&gt;_BestLap".
/// </summary>
public class StoryModeData
{
    static StoryModeData _Singleton;

    public static StoryModeData Singleton
    {
        get
        {
            if (_Singleton == null)
            {
                _Singleton = new StoryModeData();
            }

            return _Singleton;
        }
    }

    /// <summary>
    /// Forgets the stars and best laps of every circuit, so the story starts again.
    /// </summary>
    public void ResetStory()
    {
        foreach (CircuitsData circuit in GameDatabase.Singleton.CircuitsDictionary.Values)
        {
            PlayerPrefs.DeleteKey(circuit.Name + "_Stars");
            PlayerPrefs.DeleteKey(circuit.Name + "_BestLap");
        }
    }
}
