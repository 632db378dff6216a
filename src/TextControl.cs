using UnityEngine;

public partial class TextControl : MonoBehaviour
{
    /// <summary>
    /// The text's scale when it started, which Update shrinks in eye_magic glasses mode.
    /// </summary>
    private Vector3 startScale;
}
