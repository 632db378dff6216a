using UnityEngine;

/// <summary>
/// Stereoscopic rendering of the scene. The glasses mode chosen in the settings is stored in
/// SettingsData.glassesMode; FalseStereoscopicVision renders the eye_magic mode.
/// </summary>
public class StereoscopicVision : MonoBehaviour
{
    /// <summary>
    /// Stored as an int in the settings JSON, so new settings start with none (0).
    /// </summary>
    public enum STEREOSCOPIC_TYPE
    {
        none,
        eye_magic,
    }
}
