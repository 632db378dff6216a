/*
 * Pairs a material with the renderers and UI graphics recorded against it; both lists start empty
 * for callers to fill.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MaterialDetails{
    public Material material;
    public List<Renderer> FoundInRenderers = new List<Renderer>();
    public List<Graphic> FoundInGraphics = new List<Graphic>();
}
