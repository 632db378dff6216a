/*
 * Keeps FalseStereoscopicVision enabled only while the saved glasses mode is eye_magic. It checks
 * the setting every frame but toggles the component only when the mode changes, which runs that
 * component's OnEnable setup or OnDisable teardown.
 */
using UnityEngine;

public class FalseStereiscopicVisionWatcher : MonoBehaviour {

    public FalseStereoscopicVision falseStereoscopic;

    public GameSetup setup;

    StereoscopicVision.STEREOSCOPIC_TYPE lastGlassesMode = StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic;
	// Use this for initialization
	void Start () {
        setup = FindObjectOfType<GameSetup>();
        lastGlassesMode = setup.data.Settings.glassesMode;
        falseStereoscopic.enabled = (setup.data.Settings.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic);
	}
	
	// Update is called once per frame
	void Update () {
	    if(lastGlassesMode != setup.data.Settings.glassesMode)
        {
            // changed.
            falseStereoscopic.enabled = (setup.data.Settings.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic);
        }

        lastGlassesMode = setup.data.Settings.glassesMode;
            
    }
}
