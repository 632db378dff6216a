using UnityEngine;

/// <summary>
/// The three star images of one place in the race HUD.
/// </summary>
[System.Serializable]
public class StarsTransforms
{
    public Transform star1;
    public Transform star2;
    public Transform star3;
}
