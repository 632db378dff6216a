/*
 * Fades a renderer's material alpha toward a target over time, with at most one fade coroutine
 * running. DoFade cancels any running fade and starts a new one from the material's present
 * colour, so an interrupted fade continues from where it stopped. Each fade announces its start
 * through MessageBox. When a fade ends fully transparent, it hides the renderer and announces the
 * end. The FadeData callback runs last.
 */
using UnityEngine;
using System.Collections;

public class FadeMgr : MonoBehaviour 
{
    public Renderer renderer = null;
	protected Material material = null;
    public bool IgnoreNextFades = false;
    public bool inprocess = false;


    public class FadeData
    {
        public delegate void OnFadeDelegate(FadeMgr fmgr, FadeData fadeData);

        public float alphaValue;
        public float inTime;

        public OnFadeDelegate OnFinishOperation;

        public FadeData(float TargetAlpha, float time, OnFadeDelegate OnFinishOperation)
        {
            alphaValue = TargetAlpha;
            inTime = time;
            this.OnFinishOperation = OnFinishOperation;
        }

        public FadeData(float TargetAlpha, float time)
        {
            alphaValue = TargetAlpha;
            inTime = time;
            OnFinishOperation = null;
        }
    }
    void Awake()
    {
        // Reading renderer.material gives this renderer its own material instance, so colour
        // changes don't reach others sharing the asset.
        material = renderer.material;
        if (material.color.a == 0.0f)
        {
            renderer.enabled = false;
        }
        inprocess = false;
    }

	public void DoFade (FadeData fadeData)
	{
        if (IgnoreNextFades)
            return;

        // Unity's overloaded equality makes a destroyed component compare equal to null, so no
        // coroutine is started on it.
        if (this == null)
        {
            return;
        }
        StopAllCoroutines();
        inprocess = true;
        StartCoroutine("FadeInCoroutine",fadeData);
	}
	IEnumerator FadeInCoroutine(FadeData fadeData)
    {
        MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.FADE_START);
        renderer.enabled = true;
        float time = 0.0f;
        Color newColor = new Color(material.color.r, material.color.g, material.color.b, fadeData.alphaValue);
        Color startColor = material.color;
        while (time < fadeData.inTime)
        {
            // Linear blend by elapsed fraction, e.g. inTime 2 after 1 s gives halfway. An inTime
            // of 0 or less skips the loop and applies the target at once.
            material.color = Color.Lerp(startColor, newColor, time/fadeData.inTime);
            yield return null;
            time += Time.deltaTime;
        }
        material.color = newColor;
		if(material.color.a == 0.0f)
		{
			renderer.enabled = false;
             MessageBox.SendEnumSMS(transform, ENUMSMS_TYPE.FADE_END);
		}
        
        if (fadeData.OnFinishOperation != null)
            fadeData.OnFinishOperation(this,fadeData);

        inprocess = false;
    }
    public void SetMaterialColor(Color color)
    {
        material.color = color;
    }

}
