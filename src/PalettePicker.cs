/*
 * Lets the user pick a color either by clicking a pixel of the palette sprite or by moving the R,
 * G and B sliders, and reports each change through OnChangeColor. Both paths store the color and
 * start ToColor, which fades the MySelectedColor swatch toward it and writes the blended value
 * back into the sliders.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public partial class PalettePicker : MonoBehaviour, IPointerClickHandler
{
   [SerializeField] public Texture2D texture;
   [SerializeField] public Sprite sprite;
    public Image image;
    public Image MySelectedColor;

    public Slider R, G, B;

    public delegate void OnCallback(PalettePicker picker);
    public OnCallback OnChangeColor;
    public Color color;

    /// <summary>
    /// True only while ToColor writes the sliders, so the OnChange listeners ignore those writes
    /// instead of treating them as user input.
    /// </summary>
    private bool ignore = false;
    
    public void Awake()
    {
        // The palette is this object's own Image, whatever the inspector holds; it shows the sprite.
        image = this.GetComponent<Image>();
        if (sprite != null)
        {
            // Clicks are sampled from this texture, so it has to hold the same image the sprite
            // shows.
            texture = sprite.ConvertToTexture2D();
            image.sprite = sprite;
        }

        R.onValueChanged.AddListener(OnChange);
        G.onValueChanged.AddListener(OnChange);
        B.onValueChanged.AddListener(OnChange);
    }

    void OnChange(float value)
    {
        if (ignore)
            return;

        Color newColor = new Color(R.value, G.value, B.value);

        // Stopping the earlier fade first means only one ToColor writes the swatch and sliders at
        // a time.
        StopAllCoroutines();
        StartCoroutine(ToColor(newColor));

        this.color = newColor;
        if (OnChangeColor != null)
        {
            OnChangeColor(this);
        }
    }

    IEnumerator WaitToStopAxis()
    {
        // Polls each frame until the mapped horizontal axis is back at zero, then reports the
        // color once.
        while (Mathf.Abs(Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.X_AXIS])) > 0)
        {
            yield return new WaitForEndOfFrame();
        }

        if (OnChangeColor != null)
        {
            OnChangeColor(this);
        }
    }

    IEnumerator ToColor(Color nextColor,bool ignoreRGB=false)
    {
        float time = 0;
       var initial = MySelectedColor.color;
        
        while (time < 1)
        {
            // At 5 per second the fade lasts 0.2 s. With a 0.02 s frame, time grows by 0.1, so the
            // swatch reaches nextColor after ten frames.
            time += 5 * Time.deltaTime;
            time = Mathf.Clamp(time, 0, 1);

            MySelectedColor.color = Color.Lerp(initial, nextColor, time);

            ignore = true;
            if (ignoreRGB==false)
            {
                R.value = MySelectedColor.color.r;
                G.value = MySelectedColor.color.g;
                B.value = MySelectedColor.color.b;
            }
            ignore = false;

            yield return new WaitForEndOfFrame();
        }

    }
    private Rect GetRectInWorldSpace(RectTransform rect )  
    {
 
        Vector3[] v = new Vector3[4];
 
        rect.GetWorldCorners(v);
 
        Vector3 bl = v[0];
        Vector3 tl = v[1];
        Vector3 br = v[3];
        Vector3 tr = v[2];

        // The rect starts at the top-left corner and has a negative height.
        return new Rect(new Vector2(tl.x, tl.y), new Vector2(br.x - tl.x, -Mathf.Abs(br.y-tl.y)));

        // Use bl and tr if your canvas mode is set to Screen Space - Overlay

        // Use tl and br if your canvas mode is set to Screen Space - Camera

    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Rect pickerRect = this.GetRectInWorldSpace(image.rectTransform);

        Vector3 clickPosition = eventData.pressEventCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));

        // The true argument lets Contains accept the inverted rect that has a negative height.
        if (pickerRect.Contains(clickPosition, true))
        {
            float x = (clickPosition.x - pickerRect.x) / pickerRect.width;
            // Because the height is negative, a click on the top edge gives 1 and a click on the
            // bottom edge gives 0. This matches texture rows, which count up from the bottom.
            float y = 1.0f - ((clickPosition.y - pickerRect.y) / pickerRect.height);

            Color pixelColor = texture.GetPixel((int)(x * texture.width), (int)(y * texture.height));

            // Only fully opaque pixels are taken, so a click on a transparent part of the palette
            // changes nothing.
            if (pixelColor.a == 1)
            {
                SetColor(pixelColor);

            }
        }
    }

    /// <summary>
    /// The ignore parameter only suppresses the OnChangeColor call. Unlike OnChange, this method
    /// does not stop a fade that is already running.
    /// </summary>
    public void SetColor(Color newColor,bool ignore=false)
    {
        this.color = newColor;
        StartCoroutine(ToColor(newColor));

        if (OnChangeColor != null &&
            ignore==false)
        {
            OnChangeColor(this);
        }
    }
}
