/*
 * Fills a UI Text with a localised string framed by a fixed prefix and suffix, and refreshes it
 * whenever the language changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationStringId : MonoBehaviour {

    public bool SetInFit = false;
    public string PreCharacters;
    public string PostCharacters;
    public string Id;
    public LocalizationMgr mgr;
    public Text text;
    public bool ToUpper = false;
    
    void Start()
    {
        mgr = FindObjectOfType<LocalizationMgr>();
        if (text == null)
        {
            // Falls back to a Text on the same object when none is assigned.
            text = GetComponent<Text>();
        }
        mgr.OnLanguageChange += Mgr_OnLanguageChange;

        text.text = PreCharacters + mgr.GetLocalizatedKey(Id) + PostCharacters;
        // Uppercasing applies to the prefix and suffix too.
        if (ToUpper)
            text.text = text.text.ToUpper();

        if(SetInFit)
        {
            // Sets the height to the preferred height for the current width. This happens only
            // once in Start, not on later language changes.
            TextGenerator generator = new TextGenerator();
            TextGenerationSettings settings = text.GetGenerationSettings(text.rectTransform.rect.size);
            RectTransform rectTransform = text.GetComponent<RectTransform>();
            float height = generator.GetPreferredHeight(text.text, settings);
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, height);
        }
    }

    void OnDestroy()
    {
        if(mgr != null)
        {
            mgr.OnLanguageChange -= Mgr_OnLanguageChange;
        }
    }

    void Mgr_OnLanguageChange(LocalizationMgr mgr)
    {
        //if this object is dead, unsubscribe
        if (this == null)
        {
            mgr.OnLanguageChange -= Mgr_OnLanguageChange;
        }

        text.text = PreCharacters + mgr.GetLocalizatedKey(Id) + PostCharacters;
        if (ToUpper)
            text.text = text.text.ToUpper();
    }

}
