using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the button enabled only while rewarded ads are ready; needs a UnityAdsTest in the scene.
/// </summary>
public class InactivateButton : MonoBehaviour {

    public UnityAdsTest ads;
    public Button button;
	// Use this for initialization
	void Start () {
        ads = GameObject.FindObjectOfType<UnityAdsTest>();
        if (button == null)
            button = GetComponent<Button>();
	}
	
	// Update is called once per frame
	void Update () {
        // Readiness is checked through the static method; the ads reference only gates the check.
        if(ads && button)
            button.interactable = UnityAdsTest.AreReadyRewardedAds();
	}
}
