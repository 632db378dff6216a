/*
 * Base for components that react to LocalizationMgr's language change event through an overridable
 * handler.
 */
using UnityEngine;

public class LocalizationBehaviour : MonoBehaviour
{
    protected LocalizationMgr LocalizationMgr = null;

    public bool registered = false;

    protected virtual void Awake()
    {
        LocalizationMgr = FindObjectOfType<LocalizationMgr>();

        if (LocalizationMgr != null)
        {
            registered = true;
            LocalizationMgr.OnLanguageChange += LocalizationBehaviour_OnLanguageChange;
        }
    }

    protected virtual void Start()
    {
        LocalizationMgr = FindObjectOfType<LocalizationMgr>();

        // Awake may run before the manager exists, so this is a second attempt, and registered
        // keeps it from subscribing twice.
        if (LocalizationMgr != null && !registered)
        {
            registered = true;
            LocalizationMgr.OnLanguageChange += LocalizationBehaviour_OnLanguageChange;
        }

        // Each instance's Start reapplies the saved language, which reloads it and notifies every
        // subscriber.
        if (LocalizationMgr != null)
            LocalizationMgr.SetLanguage(GameSetup.Singleton.data.Settings.language);
    }

    protected virtual void OnDestroy()
    {
        if(LocalizationMgr != null)
        {
            // Unsubscribing stops the manager from calling back into a destroyed object.
            LocalizationMgr.OnLanguageChange -= LocalizationBehaviour_OnLanguageChange;
        }
    }

    protected virtual void LocalizationBehaviour_OnLanguageChange(LocalizationMgr LocalizationMgr)
    {
    }

}
