/*
 * Keeps a list of ambient presets (light data, skybox parameters and music names) and applies the
 * selected one to Unity's RenderSettings and to music playback. SetAmbient and NextSky change
 * currentIndex and then call ApplyAmbient. ApplyAmbient sets the sky, starts an async music load
 * unless told not to, raises OnChangeSky and refreshes the label. Update calls ApplySky every
 * frame, and Start and Update both index ambients with currentIndex, so it must point at a valid
 * entry before they run. MusicIndex is static and shared by every Ambient.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

[Serializable]
public partial class LightData
{
    /// <summary>
    /// Picks which fields ApplySky copies into RenderSettings: Flat uses ambient, Trilight uses the
    /// three colours, and Custom uses cubemap.
    /// </summary>
    public UnityEngine.Rendering.AmbientMode AmbientMode = UnityEngine.Rendering.AmbientMode.Flat;
    public Color ambient;
    public Color skyColor;
    public Color equatorColor;
    public Color groundColor;
    [Header("* FOR AMBIENT MODE CUSTOM")]
    public Cubemap cubemap = null;
    /// <summary>
    /// ApplySky ignores EulerRotation, color and intensity; SkyMgr blends its light toward them
    /// instead.
    /// </summary>
    public Vector3 EulerRotation;
    public Color color;
    public float intensity = 2.2f;

    public LightData()
    {
        groundColor = Color.white;
        equatorColor = Color.white;
        skyColor = Color.white;
        ambient = Color.white;
        intensity = 2.2f;
        // Every colour starts white and the light colour starts a warm orange-brown; this
        // intensity only repeats the field initializer.
        color = new Color(0.42745098f, 0.21176471f, 0.07058824f, 1);
    }
}

[Serializable]
public class SkyBoxParameters
{
    /// <summary>
    /// Name of a Material under Resources/SkyBoxes, which ApplySky loads and UpdateText shows.
    /// </summary>
    public string SkyBoxName;
    /// <summary>
    /// SkyMgr.Update moves exposure back and forth between MinExposure and MaxExposure at
    /// ExposureSpeed per second, and adds RotationSpeed per second to rotation.
    /// </summary>
    public float MaxExposure = 0.5f, MinExposure = 0.3f, ExposureSpeed = 1, RotationSpeed = 0.1f;
}

[Serializable]
public class Ambient
{
    /// <summary>
    /// A single static position is shared by all presets, and each preset reads its own MusicNames
    /// list with it.
    /// </summary>
    public static int MusicIndex = 0;
    public LightData lightData; 
    public SkyBoxParameters skyParameters;
    public List<string> MusicNames = new List<string>();
    public string MusicName
    {
        get
        {
            // Throws if this preset has no entry at MusicIndex.
            return MusicNames[MusicIndex];
        }
    }

    /// <summary>
    /// Only toggles between 0 and 1 (0 gives 1, 1 gives 0), whatever the length of MusicNames.
    /// Because Awake calls it once, a scene with one manager reads entry 1, so each preset needs at
    /// least two names.
    /// </summary>
    public static int GetNextIndex()
    {
        MusicIndex++;

        if (MusicIndex > 1 )
        {
            MusicIndex = 0;
        }

        return MusicIndex;
    }

    
}

public class AmbientMgr : MonoBehaviour
{
    public Text text;
    public AudioCrossFade audioCrossFade;

    public delegate void Callback(AmbientMgr mgr, Ambient ambient);
    public event Callback OnChangeSky;

    public List<Ambient> ambients = new List<Ambient>();
    /// <summary>
    /// -1 stands for no selection; indexing with it throws.
    /// </summary>
    public int currentIndex = -1;
    
    void Awake()
    {
        // Replaces any inspector reference with the first AudioCrossFade found in the scene, which
        // may be null; PlayMusic checks for that.
        audioCrossFade = FindObjectOfType<AudioCrossFade>();
        Ambient.GetNextIndex();
    }

    public void SetAmbient(int index)
    {
        currentIndex = index;
        ApplyAmbient();
    }

    void Update()
    {
        // Runs every frame, so RenderSettings keep following the current preset and the skybox
        // material is loaded again each frame.
        ApplySky();
    }

    void Start ()
    {
        UpdateText();
    }

    private void UpdateText()
    {
        if (text != null)
        {
            text.text = ambients[currentIndex].skyParameters.SkyBoxName;
        }
    }

    public Ambient GetCurrentAmbient()
    {
        return ambients[currentIndex];
    }

    /// <summary>
    /// Pass true to change the sky without restarting the track. Subscribers to OnChangeSky run
    /// after the new skybox is assigned.
    /// </summary>
    public void ApplyAmbient(bool ignoreMusic = false)
    {
        ApplySky();
        if (!ignoreMusic)
        {
            ApplyMusic();
        }
        if (OnChangeSky != null)
        {
            OnChangeSky(this, ambients[currentIndex]);
        }

        UpdateText();
    }

    public void ApplySky()
    {
        RenderSettings.ambientMode = ambients[currentIndex].lightData.AmbientMode;

        switch (ambients[currentIndex].lightData.AmbientMode)
        {
            case UnityEngine.Rendering.AmbientMode.Flat:
                RenderSettings.ambientLight = ambients[currentIndex].lightData.ambient;
                break;
            case UnityEngine.Rendering.AmbientMode.Custom:
                RenderSettings.customReflection = ambients[currentIndex].lightData.cubemap;
                break;
            case UnityEngine.Rendering.AmbientMode.Trilight:
                RenderSettings.ambientEquatorColor = ambients[currentIndex].lightData.equatorColor;
                RenderSettings.ambientGroundColor = ambients[currentIndex].lightData.groundColor;
                RenderSettings.ambientSkyColor = ambients[currentIndex].lightData.skyColor;
                break;
            default:
                break;
        }


        // Resources.Load returns null when no material has that name, which leaves the scene with
        // no skybox.
        RenderSettings.skybox = Resources.Load<Material>("SkyBoxes/" + ambients[currentIndex].skyParameters.SkyBoxName);
    }

    public void ApplyMusic()
    {
        StartCoroutine(PlayMusic(ambients[currentIndex].MusicName));
    }

    /// <summary>
    /// Waits one frame at a time until the async load finishes; if no clip is found, nothing plays.
    /// </summary>
    IEnumerator PlayMusic(string name)
    {
        ResourceRequest request = Resources.LoadAsync<AudioClip>("Music/" + name);
        while (!request.isDone)
        {
            yield return null;
        }

        if (request.asset != null)
        {
            var clip = (request.asset as AudioClip);
            if (audioCrossFade != null)
            {
                audioCrossFade.PlayMusic(this, clip);
            }
        }
    }

    /// <summary>
    /// Wraps to 0 after the last entry, and also moves the initial -1 to 0.
    /// </summary>
    public void NextIndex()
    {
        currentIndex++;
        if (currentIndex >= ambients.Count)
        {
            currentIndex = 0;
        }
    }

    public void NextSky()
    {
        NextIndex();
        ApplyAmbient();
    }
}
