/*
 * Each frame, scales this text to 60% of its start scale in eye_magic stereoscopic mode, else to
 * the start scale; deriving from the stored start keeps it from compounding.
 */
using UnityEngine;

public partial class TextControl : MonoBehaviour
{
    private GameSetup setup;

    private void Start()
    {
        setup = FindObjectOfType<GameSetup>();
        startScale = transform.localScale;
    }

    private void Update()
    {
        if (setup != null && setup.data.Settings.glassesMode == StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
        {
            transform.localScale = startScale * 0.6f;
        }
        else
        {
            transform.localScale = startScale;
        }
    }
}
