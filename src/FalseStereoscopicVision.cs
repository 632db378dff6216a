/*
 * Used in eye_magic glasses mode: the UI camera is drawn off-screen into a texture, and that image
 * is shown twice, side by side, on two half-width quads seen by a cloned camera. OnEnable builds
 * the clone, render texture, materials and quads. OnDisable restores the original camera and
 * destroys all of them through RemoveResources. While the component is enabled, the Sync coroutine
 * renders the disabled original camera into RenderTextures[0] at the end of every frame. Start
 * disables the component in any other mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FalseStereoscopicVision : MonoBehaviour
{
	public Camera UICamera;
	public Camera UICamera2;

	public List<RenderTexture> RenderTextures;
	public List<Material> Materials;
	public List<GameObject> RenderPlanes;

    /// <summary>
    /// Filled from Screen.currentResolution in OnEnable and read by CreateRenderTexture.
    /// </summary>
    Resolution Resolution = new Resolution();

    public CameraClearFlags finalFlags = CameraClearFlags.Depth;
    public CameraClearFlags oldFlags = CameraClearFlags.Depth;

    public float Depth = 10;

	public Shader Magic;
	public Shader Magic2;
    public Shader RedCyan;

    public string LayerString = "UI2";

    public GameSetup setup;
    float lastDepth;

	void Start ()
    {
        setup = FindObjectOfType<GameSetup>();
        if (setup.data.Settings.glassesMode != StereoscopicVision.STEREOSCOPIC_TYPE.eye_magic)
            enabled = false;
        StartCoroutine(Sync());
    }

    IEnumerator Sync()
    {
        while(true)
        {
            // Disabling a MonoBehaviour does not stop its coroutines, so this check is what keeps
            // the loop off the texture list after OnDisable empties it.
            if (enabled)
            {
                UICamera.targetTexture = RenderTextures[0];
                UICamera.Render();
            }
            yield return new WaitForEndOfFrame();
        }
    }
    RenderTexture CreateRenderTexture(string name)
    {
        int width = Resolution.width;
        int height = Resolution.height;

        // The monitor resolution is capped to the window size, e.g. 1920x1080 in a 1280x720 window
        // gives 1280x720. The minimum of 1 avoids a zero-sized texture.
        width = Mathf.Clamp(width, 1, Screen.width);
        height = Mathf.Clamp(height, 1, Screen.height);

        RenderTexture texture = new RenderTexture(width, height, 24, RenderTextureFormat.Default, RenderTextureReadWrite.Default);

        texture.useMipMap = false;
        texture.wrapMode = TextureWrapMode.Clamp;
        texture.autoGenerateMips = false;
        texture.name = name;

        // One render with a transparent solid clear fills the new texture, and then the camera's
        // flags, colour and target are put back.
        CameraClearFlags oldFlagsLocal = UICamera.clearFlags;
        Color oldColor = UICamera.backgroundColor;
        UICamera.clearFlags = CameraClearFlags.SolidColor;
        UICamera.backgroundColor = new Color(1, 1, 1, 0);
        RenderTexture oldTarget = UICamera.targetTexture;
        UICamera.targetTexture = texture;
        UICamera.Render();
        UICamera.targetTexture = oldTarget;
        UICamera.backgroundColor = oldColor;
        UICamera.clearFlags = oldFlagsLocal;


        return texture;
    }
    void OnEnable()
    {
        oldFlags = UICamera.clearFlags;
        // Kept before it is lowered below, so OnDisable can restore the camera's original depth.
        lastDepth = UICamera.depth;
        Resolution = Screen.currentResolution;

        // The full viewport is set before cloning so the clone covers the whole screen. The
        // original is narrowed to the left half afterwards.
        UICamera.rect = new Rect(0, 0, 1, 1);
        UICamera2 = Instantiate(UICamera);
        UICamera2.clearFlags = finalFlags;
        FlareLayer flareLayer = UICamera2.GetComponent<FlareLayer>();
        if (flareLayer != null)
            Destroy(flareLayer);
        UICamera2.gameObject.tag = "SCamera";
        UICamera2.transform.parent = UICamera.transform.parent;
        // The clone sits just below the original's old depth, and the original goes further down,
        // e.g. depth 0 gives the clone -1 and the original -11.
        UICamera2.depth = UICamera.depth - 1;
        if (UICamera2.transform.childCount > 0)
            Destroy(UICamera2.transform.GetChild(0).gameObject);
        UICamera.depth = UICamera2.depth - 10;
        UICamera.backgroundColor = new Color(0, 0, 0, 0);
        UICamera.clearFlags = CameraClearFlags.SolidColor;
        UICamera2.gameObject.layer = LayerMask.NameToLayer(LayerString);
        // The clone sees only the LayerString layer, where the quads are placed, e.g. layer 5
        // gives mask 32.
        UICamera2.cullingMask = (1 << LayerMask.NameToLayer(LayerString));
        UICamera.rect = new Rect(0, 0, 0.5f, 1f);
        RenderTexture texture = CreateRenderTexture("UI");
        RenderTextures.Add(texture);
        SetupEyeMagic(texture);
        // The original is switched off so it draws only through the manual Render call in Sync.
        UICamera.enabled =  false;
        UICamera2.enabled = true;
    }

    void OnDisable()
    {
        if (UICamera != null)
        {
            UICamera.clearFlags = oldFlags;
            UICamera.depth = lastDepth;
            UICamera.enabled = true;
            UICamera.rect = new Rect(0, 0, 1, 1);
            UICamera.targetTexture = null;
        }
        if(UICamera2 != null)
        {
            UICamera2.targetTexture = null;
            Destroy(UICamera2.gameObject);
        }
        RemoveResources();
    }

    void RemoveResources()
    {
        for (int i = 0; i < RenderTextures.Count; i++)
        {
            if (RenderTextures[i] != null)
                Destroy(RenderTextures[i]);
        }
        RenderTextures.Clear();
        RenderTextures.TrimExcess();

        for (int i = 0; i < RenderPlanes.Count; i++)
        {
            if (RenderPlanes[i] != null)
            {
                // The quad's material reference is cleared before the quad is destroyed. The
                // material itself is destroyed in the loop below.
                RenderPlanes[i].GetComponent<Renderer>().material = null;
                Destroy(RenderPlanes[i]);
            }
        }
        RenderPlanes.Clear();
        RenderPlanes.TrimExcess();

        for (int i = 0; i < Materials.Count; i++)
        {
            if (Materials[i] != null)
                Destroy(Materials[i]);
        }
        Materials.Clear();
        Materials.TrimExcess();
    }

    Material CreateMaterial(string name, Shader shader)
	{
		return new Material (shader) { name = name };
	}

	void SetupEyeMagic (RenderTexture texture)
	{
		for (int i = 0; i < 2; i++)
		{
			Materials.Add (CreateMaterial ("GamePlayCameraRenderTexture" + i.ToString(), Magic2));
			// This index is shared by Materials and RenderPlanes, which stay the same length
			// because both grow here and are emptied together in RemoveResources.
			int matIndex = Materials.Count - 1;

            // Each material samples the left half of the texture, the part the original camera
            // draws into once its viewport is narrowed.
            Materials[matIndex].SetTextureScale("_MainTex", new Vector2(0.5f, 1f));
            Materials[matIndex].SetTextureOffset("_MainTex", new Vector2(0, 0));
            Materials[matIndex].mainTexture = RenderTextures[0];

            GameObject quad = GameObject.CreatePrimitive (PrimitiveType.Quad);
			Destroy (quad.GetComponent<Collider>());
			RenderPlanes.Add (quad);
			AdjustPlaneToCamera (UICamera2, RenderPlanes [matIndex]);

			RenderPlanes[matIndex].GetComponent<Renderer>().material = Materials [matIndex];

            RenderPlanes[matIndex].layer = UICamera2.gameObject.layer;

			Vector3 scale = RenderPlanes [matIndex].transform.localScale;
			// Halving the width makes each quad cover half of the view.
			scale.x *= 0.5f;
			RenderPlanes [matIndex].transform.localScale = scale;
		}

        // The two quads are centred in the left and right halves of the clone's view, at distance
        // Depth.
        RenderPlanes[0].transform.position = UICamera2.ViewportToWorldPoint(new Vector3(0.25f, 0.5f, Depth));
        RenderPlanes[1].transform.position = UICamera2.ViewportToWorldPoint(new Vector3(0.75f, 0.5f, Depth));
    }
    void AdjustPlaneToCamera(Camera cam, GameObject plane)
    {
        Vector3 oldRot = cam.transform.rotation.eulerAngles;

        // Rotation is zeroed while measuring so the near-plane corners differ only in x and y,
        // which gives the view's width and height.
        cam.transform.rotation = Quaternion.Euler(Vector3.zero);

        Vector3 min = cam.ViewportToWorldPoint(new Vector3(0.0f, 0.0f, cam.nearClipPlane));
        Vector3 max = cam.ViewportToWorldPoint(new Vector3(1, 1, cam.nearClipPlane));
        Vector3 size = max - min;
        size.z = 1;
        plane.transform.parent = cam.transform;

        plane.transform.localScale = size;
        plane.transform.localPosition = new Vector3(0, 0, cam.nearClipPlane + 0.001f);

        cam.transform.rotation = Quaternion.Euler(oldRot);
    }
}
