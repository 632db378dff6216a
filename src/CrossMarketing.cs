/*
 * Opens the store page for the app id in the id field through a market URI, then logs the event.
 */
using UnityEngine;

public class CrossMarketing : MonoBehaviour {

    public string id = "com.FenvilinGames.SoccerParadox";

    public void OnCrossMarketing()
    {

        Application.OpenURL("market://details?id="+id);

        Singletons.LogEvent("MainMenu", "CrossMarketing", "Android", 1);
    }
}
