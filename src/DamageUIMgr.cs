/*
 * Colors five UI images green, yellow or red to show how damaged five deformable car parts are.
 * Assigning the damage manager runs Init, which maps each part to its image, sets its starting
 * color at once and subscribes to impact and launch events. Those events, and the driver sitting,
 * restart a coroutine on the part that fades its image to the new color. OnDestroy removes these
 * subscriptions.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DamageUIMgr : MonoBehaviour
{
	public Image Capo;
	public Image Parachoques;
	public Image TuboDeEscape;
	public Image Cristal;
	public Image Chasis;

    protected ChasisDamageMgr _damage;
    /// <summary>
    /// The setter calls Init straight away, so the manager's driver and its five parts must already
    /// be set.
    /// </summary>
    public ChasisDamageMgr damage{ set{ _damage = value; Init(); } }

    public Dictionary<Deformable, Image> Dict = new Dictionary<Deformable, Image>();

    public Color Green   = new Color(0f, 1f, 0f, 0.5f);
    public Color Yellow  = new Color(1f, 1f, 0f, 0.5f);
    public Color Red     = new Color(1f, 0f, 0f, 0.5f);
    public Color NoColor = new Color(0f, 0f, 0f, 0f);

    IEnumerator ChangeColor(Deformable deformable, bool interpolate)
    {
        Image image = Dict[deformable];
        Color oldColor = image.color;

        Color newColor = oldColor;
        // Green needs damage under 0.5, a linked part, and the part enabled unless the driver is
        // not activated; for example, damage 0.7 on a linked, enabled part gives yellow, while an
        // unlinked part is red at any damage.
        if(deformable.Damage < 0.5f && deformable.IsLinked() && (deformable.enabled || !_damage.driver._activated))
        {
            newColor = Green;
        }
        else if(deformable.Damage < 0.99f && deformable.IsLinked() && (deformable.enabled || !_damage.driver._activated))
        {
            newColor = Yellow;
        }
        else
        {
            newColor = Red;
        }

        if(newColor != oldColor)
        {
            if(interpolate)
            {
                float f = 0;
                // f grows by frame time, so the fade lasts about one second, and the line after
                // the loop sets the exact end color.
                while(f < 1f)
                {
                    image.color = Color.Lerp(oldColor, newColor, f);
                    f += Time.deltaTime;
                    yield return null;
                }
                image.color = Color.Lerp(oldColor, newColor, 1f);

            }else{
                image.color = newColor;
            }
        }
    }

    private void InitColor(Deformable deformable, Image image)
    {
        if(!Dict.ContainsKey(deformable))
        {
            Dict.Add(deformable, image);
        }else{
            Dict[deformable] = image;
        }
        deformable.StartCoroutine(ChangeColor(deformable, false));
        deformable.OnImpact += Deformable_OnImpact;
        deformable.OnLaunch += Deformable_OnImpact;
    }

    private void Deformable_OnImpact(Deformable deformable)
    {
        // This stops every coroutine on the part, including an unfinished fade, so two fades never
        // fight over the image.
        deformable.StopAllCoroutines();
        deformable.StartCoroutine(ChangeColor(deformable, true));
    }

    public void OnDestroy()
    {
        if(_damage != null && _damage.driver != null)
        {
            _damage.driver.OnSit -= Driver_OnSit;
        }

        foreach(Deformable d in Dict.Keys)
        {
            d.OnImpact -= Deformable_OnImpact;
            d.OnLaunch -= Deformable_OnImpact;
        }
    }

    public void Init()
    {
        _damage.driver.OnSit += Driver_OnSit;
        InitColor(_damage.capot, Capo);
        InitColor(_damage.chasis, Chasis);
        InitColor(_damage.cristal, Cristal);
        InitColor(_damage.tuboEscape, TuboDeEscape);
        InitColor(_damage.parachoques, Parachoques);
    }

    private void Driver_OnSit(AutomaticDriver driver)
    {
        // Only the chassis is rechecked here, because the driver's activated state feeds into the
        // color rule.
        Deformable_OnImpact(_damage.chasis);
    }
}
