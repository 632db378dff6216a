/*
 * Animates the skybox material's exposure and rotation every frame and blends the scene light
 * toward the active Ambient's light data. Start subscribes to AmbientMgr.OnChangeSky. Update also
 * polls GetCurrentAmbient, which catches a preset that was selected before the subscription. Each
 * change resets exposure to its minimum and rotation to 0, then starts a fresh light blend through
 * ManagedCoroutine.
 */
using UnityEngine;
using System.Collections;

public class SkyMgr : MonoBehaviour {

    public bool debug = false;
    public float exposure, rotation, skySpeed = 1;
    public bool exposureGrow = true;

    public Ambient currentAmbient;
    public AmbientMgr ambient;
    public Light light;
    public ManagedCoroutine LightCoroutine;

    void Start()
    {
        ambient = FindObjectOfType<AmbientMgr>();

        if (ambient != null)
        {
            ambient.OnChangeSky += Ambient_OnChangeSky;
        }

        Debug.Log(Application.persistentDataPath);
    }

    void OnDestroy()
    {
        currentAmbient = null;
    }

    void Ambient_OnChangeSky(AmbientMgr mgr, Ambient ambient)
    {
        currentAmbient = ambient;
        exposure = currentAmbient.skyParameters.MinExposure;
        rotation = 0;

        // ApplyAmbient assigns the new skybox before raising the event, so these values land on
        // the new material.
        RenderSettings.skybox.SetFloat("_Exposure", exposure);
        RenderSettings.skybox.SetFloat("_Rotation", rotation);
        

        // The previous blend is asked to stop, so only one coroutine drives the light.
        if (LightCoroutine != null)
        {
            LightCoroutine.Stop();
        }

        LightCoroutine = new ManagedCoroutine(ChangeLight());
        StartCoroutine(LightCoroutine.Start());

    }


    IEnumerator ChangeLight()
    {
        if (light != null)
        {
            float value =0 ;
            while (true)
            {
                // Each frame lerps from the light's current state toward the target by value,
                // which grows by elapsed seconds. At 60 fps it rises about 0.0167 per frame and
                // reaches 1 after about one second.
                light.transform.rotation = Quaternion.Lerp(light.transform.rotation, Quaternion.Euler(currentAmbient.lightData.EulerRotation), value);
                light.color = Color.Lerp(light.color, currentAmbient.lightData.color, value);
                light.intensity = Mathf.Lerp(light.intensity, currentAmbient.lightData.intensity, value);

                yield return null;

                // Exits once the lerp at value 1, pinned there by the clamp, has landed on the
                // target.
                if (value == 1)
                    break;

                value += Time.deltaTime;
                value = Mathf.Clamp01(value);
            }


        }
    }

	void Update ()
    {
        // Reference comparison: it fires only when the manager's current entry is a different
        // object.
        if (ambient != null && currentAmbient != ambient.GetCurrentAmbient())
        {
            Ambient_OnChangeSky(ambient, ambient.GetCurrentAmbient());
        }

        if (exposureGrow)
        {
            exposure += currentAmbient.skyParameters.ExposureSpeed * Time.deltaTime;
            // The direction turns only after the limit is passed, so exposure can overshoot
            // MaxExposure by one frame's step.
            if (exposure > currentAmbient.skyParameters.MaxExposure)
            {
                exposureGrow = false;
            }

        }
        else
        {
            exposure -= currentAmbient.skyParameters.ExposureSpeed * Time.deltaTime;
            if (exposure < currentAmbient.skyParameters.MinExposure)
            {
                // On the way down exposure is pinned to MinExposure, unlike the upward overshoot.
                exposure = currentAmbient.skyParameters.MinExposure;
                exposureGrow = true;
            }
        }

        rotation += currentAmbient.skyParameters.RotationSpeed * Time.deltaTime;
        // Subtracting 360 keeps rotation between 0 and 360 without resetting it.
        if (rotation > 360)
        {
            rotation -= 360;
        }

        RenderSettings.skybox.SetFloat("_Exposure", exposure);
        RenderSettings.skybox.SetFloat("_Rotation", rotation);

        if (debug)
        {
            // In debug mode this also pulls colour and intensity toward the target at 10·dt per
            // frame, on top of the coroutine's blend.
            if (light != null)
            {
                light.color = Color.Lerp(light.color, currentAmbient.lightData.color, 10 * Time.deltaTime);
                light.intensity = Mathf.Lerp(light.intensity, currentAmbient.lightData.intensity, 10 * Time.deltaTime);
            }
        }
    }
}
