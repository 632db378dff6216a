/*
 * Marks the app as rated, opens its store listing by application identifier, and logs the event.
 */
using UnityEngine;

public class RateUs : MonoBehaviour {

    public void OnRateUs () {
        PlayerPrefs.SetInt("Rated", 1);
        Application.OpenURL("market://details?id=" + Application.identifier);
        Singletons.LogEvent("MainMenu", "Rate Us", "Android", 1);
    }

}
