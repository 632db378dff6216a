/*
 * Stamps stampTexture onto a 512x512 render texture every frame, centred on (posX, posY). The
 * stamp is drawn over a copy of texture that Start blits once, and stamps are never cleared.
 */
using UnityEngine;

public class DrawingTexture : MonoBehaviour {
    public Texture2D texture;
    public Texture2D stampTexture;
    public float posX = 256f;
    public float posY = 256f;
    RenderTexture rt;
    // Start is called before the first frame update
    void Start() {
        rt = new RenderTexture(512, 512, 32);
        Graphics.Blit(texture, rt);
    }

    // Update is called once per frame
    void Update() {
        RenderTexture.active = rt;
        GL.PushMatrix();
        // This pixel space has y = 0 at the top, so the rect below flips posY to count from the
        // bottom. For example, posY 100 with a 64-pixel stamp gives top 512 - 100 - 32 = 380,
        // which centres the stamp 100 pixels above the bottom edge.
        GL.LoadPixelMatrix(0, 512, 512, 0);
        Graphics.DrawTexture(new Rect(posX - stampTexture.width / 2, rt.height - posY - stampTexture.height / 2, stampTexture.width, stampTexture.height), stampTexture);
        GL.PopMatrix();
        RenderTexture.active = null;
    }

    void OnDestroy() {
        if (rt != null)
            Destroy(rt);
    }
}
