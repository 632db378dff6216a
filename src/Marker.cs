using UnityEngine;

/// <summary>
/// The car's marker; its material carries the car's colour (the race HUD paints the place panel
/// with it).
/// </summary>
public class Marker : MonoBehaviour
{
    public Material currentMaterial;
}
