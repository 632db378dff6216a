using UnityEngine;

/// <summary>
/// The colour of each paintable part of a car. Saved with the settings JSON and sent over the network
/// field by field (Unity/GeneratedNetworkCode.cs), in the order declared here.
/// </summary>
[System.Serializable]
public class CarPaintData
{
    public Color Chasis = Color.white;
    public Color Cristal = Color.white;
    public Color Parachoques = Color.white;
    public Color Capo = Color.white;
    public Color TuboDeEscape = Color.white;
    public Color Ruedas = Color.white;

    /// <summary>
    /// Gives every part a random opaque colour (used for the AI drivers).
    /// </summary>
    public void GenerateRandom()
    {
        Chasis = RandomColor();
        Cristal = RandomColor();
        Parachoques = RandomColor();
        Capo = RandomColor();
        TuboDeEscape = RandomColor();
        Ruedas = RandomColor();
    }

    public void Copy(CarPaintData other)
    {
        Chasis = other.Chasis;
        Cristal = other.Cristal;
        Parachoques = other.Parachoques;
        Capo = other.Capo;
        TuboDeEscape = other.TuboDeEscape;
        Ruedas = other.Ruedas;
    }

    static Color RandomColor()
    {
        return new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f));
    }
}
