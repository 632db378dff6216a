/*
 * On Awake, PaintUtils builds a painted texture from the source texture, material and paint data,
 * and the result becomes the main texture of every child renderer's material.
 */
using UnityEngine;

public class PaintCar : MonoBehaviour {
    public Texture2D text;
    public CarPaintData data;
    public Material mat;
    public CarPaintData Lastdata;
    public void Awake() {

        Texture2D paintedTexture = PaintUtils.GenerateCarPaintedTexture(text, text.width, text.height, mat, data);

        Renderer[] Renderers = GetComponentsInChildren<Renderer>();

        foreach (Renderer r in Renderers) {
            r.material.mainTexture = paintedTexture;
        }
    }

    void Update() {

    }
}
