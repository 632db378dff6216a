/*
 * Configures app-wide settings at startup and acts as a static front for analytics. OnEnable
 * stores this instance in the static singletons field, keeps its object alive across scene loads,
 * then starts an analytics session; OnDestroy stops the session and disposes the analytics
 * component. Every static Log, session and dispose method reads that field. It does nothing when
 * the field or Analitycs is null, forwards to Analitycs when that component is enabled, and
 * otherwise prints the hit to the debug log. Log methods come in plain-argument and builder
 * overloads that behave alike.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class Singletons : MonoBehaviour
{
	/// <summary>
	/// When true, Awake deletes every saved PlayerPrefs key each time this object awakes, before
	/// anything else in Awake runs.
	/// </summary>
	public bool CleanPlayerPrefs = false;
	/// <summary>
	/// Components that Activate switches on for one frame and then off again; an empty list makes
	/// Activate a no-op.
	/// </summary>
	public List<SystemWindow> Windows = new List<SystemWindow>();
	public bool RunInBackground = true;
	/// <summary>
	/// Screen.sleepTimeout as read in OnEnable; static, so it can be read without the instance.
	/// </summary>
	public static int ScreenSleepTime;
	/// <summary>
	/// When true, Awake loads the MainMenu scene and then clears the flag on this component.
	/// </summary>
	public bool LoadMain;
	public OnLoadedCallback onLoaded;
	public delegate void OnLoadedCallback();
	/// <summary>
	/// Instance set by the latest OnEnable, overwriting any earlier one; every static method in
	/// this class goes through it.
	/// </summary>
	public static Singletons singletons;
	/// <summary>
	/// Analytics component that the static wrappers forward to; it may be null or disabled, and the
	/// wrappers handle both cases.
	/// </summary>
	public  GoogleAnalyticsV3	Analitycs;

	///
	/// Initializations
	///
	void Awake()
	{
		if (CleanPlayerPrefs)
		{
            PlayerPrefs.DeleteAll();
		}
		// Copies the inspector flag into the engine, so the app keeps running while not focused
		// when the flag is true.
		Application.runInBackground = this.RunInBackground;

        if (LoadMain)
        {
            Application.LoadLevel("MainMenu");
            LoadMain = false;
        }
	}

	///
	/// OnEnable
	///
	void OnEnable()
	{
		ScreenSleepTime = Screen.sleepTimeout;

        // Clean test variables
        PlayerPrefs.DeleteKey("NextScreen");
        PlayerPrefs.DeleteKey("ForceToCredits");
        PlayerPrefs.DeleteKey("ForceToEdit");
        PlayerPrefs.DeleteKey("ForceToShop");

		// Must be set before StartSession below, since StartSession reads this static field and
		// would do nothing while it is null.
		singletons = this;
		// Keeps this object through scene loads, so the static reference and the analytics session
		// survive them.
		DontDestroyOnLoad( gameObject );

		StartCoroutine( Activate() );

        StartSession();
	}

    void OnDestroy()
    {
        // Stops the session before disposing the component; both calls go through the static
        // field, so they only act while it is set.
        CloseSession();
        DisposeAnalitycs();
    }

   /// <summary>
   /// Forwards a screen view; with analytics disabled, LogScreen("Shop") just prints
   /// "LogScreen:Shop", and with no instance or no analytics component nothing happens at all.
   /// </summary>
   public static void LogScreen(string title)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogScreen(title);
            }
            else
            {
                Debug.Log("LogScreen:" + title);
            }
        }
    }

    public static void LogScreen(AppViewHitBuilder builder)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogScreen(builder);
            }
            else
            {
                Debug.Log("Builder LogScreen:" + builder.GetScreenName());
            }
        }
    }

    /// <summary>
    /// The value defaults to 0; with analytics disabled, LogEvent("Race", "Start", "Day1") prints
    /// "LogEvent:Race Start Day1 0", with the parts joined by single spaces.
    /// </summary>
    public static void LogEvent(string evtCategory, string eventAction, string eventLabel, long value = 0)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogEvent(evtCategory, eventAction, eventLabel, value);
            }
            else
            {
               Debug.Log("LogEvent:" + evtCategory + " " + eventAction + " " + eventLabel + " " + value);
            }
        }
    }

    /// <summary>
    /// Same routing as the string overload; the disabled path reads category, action, label and
    /// value back from the builder for the log line.
    /// </summary>
    public static void LogEvent(EventHitBuilder builder)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogEvent(builder);
            }
            else
            {
                Debug.Log("Builder LogEvent:" + builder.GetEventCategory() + " " + builder.GetEventAction() + " " + builder.GetEventLabel() + " " + builder.GetEventValue());
            }
        }
    }

    public static void LogException(string exceptionDescription, bool isFatal)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogException(exceptionDescription, isFatal);
            }
            else
            {
                Debug.Log("LogException:" + exceptionDescription + " " + isFatal);
            }
        }
    }

    public static void LogException(ExceptionHitBuilder builder)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogException(builder);
            }
            else
            {
                Debug.Log("Builder LogException:" + builder.GetExceptionDescription() + " " + builder.IsFatal());
            }

        }
    }

    /// <summary>
    /// Argument order differs from the log line: interval comes second, ahead of name and label,
    /// and is forwarded in that order.
    /// </summary>
    public static void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogTiming(timingCategory, timingInterval, timingName, timingLabel);
            }
            else
            {
                Debug.Log("LogTiming:" + timingCategory + " " + timingInterval + " " + timingName + " " + timingLabel);
            }
        }
    }

    public static void LogTiming(TimingHitBuilder builder)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogTiming(builder);
            }
            else
            {
                Debug.Log("Builder LogTiming:" + builder.GetTimingCategory() + " " + builder.GetTimingInterval() + " " + builder.GetTimingName() + " " + builder.GetTimingLabel());
            }
        }
    }

    public static void LogSocial(string socialNetwork, string socialAction, string socialTarget)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogSocial(socialNetwork, socialAction, socialTarget);
            }
            else
            {
                Debug.Log("LogSocial:" + socialNetwork + " " + socialAction + " " + socialTarget);
            }
        }
    }

    public static void LogSocial(SocialHitBuilder builder)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogSocial(builder);
            }
            else
            {
                Debug.Log("Builder LogSocial:" + builder.GetSocialNetwork() + " " + builder.GetSocialAction() + " " + builder.GetSocialTarget());
            }
        }
    }

    public static void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogTransaction(transID, affiliation, revenue, tax, shipping);
            }
            else
            {
                Debug.Log("LogTransaction:" + transID + " " + affiliation + " " + revenue + " " + tax + " " + shipping);
            }
        }
    }

    public static void LogTransaction(TransactionHitBuilder builder)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogTransaction(builder);
            }
            else
            {
                Debug.Log("Builder LogTransaction:" + builder.GetTransactionID() + " " + builder.GetAffiliation() + " " + builder.GetRevenue() + " " + builder.GetTax() + " " + builder.GetShipping());
            }
        }
    }

    public static void LogItem(string transID, string name, string SKU, string category, double price, long quantity)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogItem(transID, name, SKU, category, price, quantity);
            }
            else
            {
                Debug.Log("LogItem:" + transID + " " + name + " " + SKU + " " + category + " " + price + " " + quantity);
            }
        }
    }

    public static void LogItem(ItemHitBuilder builder)
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
            {
                singletons.Analitycs.LogItem(builder);
            }
            else
            {
                Debug.Log("Builder LogItem:" + builder.GetTransactionID() + " " + builder.GetName() + " " + builder.GetSKU() + " " + builder.GetCategory() + " " + builder.GetPrice() + " " + builder.GetQuantity());
            }
        }
    }

    /// <summary>
    /// Called from OnEnable after the static field is set; the disabled path only prints
    /// "StartSession".
    /// </summary>
    public static void StartSession()
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
                singletons.Analitycs.StartSession();
            else
                Debug.Log("StartSession");
        }
    }

    public static void CloseSession()
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
                singletons.Analitycs.StopSession();
            else
                Debug.Log("CloseSession");
        }
    }

    /// <summary>
    /// Called after CloseSession in OnDestroy; with analytics disabled it only prints "Dispose".
    /// </summary>
    public static void DisposeAnalitycs()
    {
        if (singletons != null && singletons.Analitycs != null)
        {
            if (singletons.Analitycs.enabled)
                singletons.Analitycs.Dispose();
            else
                Debug.Log("Dispose");
        }
    }

    /// <summary>
    /// Enables every window, waits until the end of the current frame, then disables them all, so
    /// each window's OnEnable and OnDisable run once and every window ends up disabled.
    /// </summary>
    IEnumerator Activate()
	{
		foreach (SystemWindow item in this.Windows)
		{
			item.enabled = true;
		}
		// Without this wait the enable and disable would happen in the same call, leaving no frame
		// in which the windows are active.
		yield return new WaitForEndOfFrame();
		foreach (SystemWindow item in this.Windows)
		{
			item.enabled = false;
		}
	}

	/// <summary>
	/// Invokes onLoaded when a callback is set; the null check makes this a no-op when nothing is
	/// subscribed.
	/// </summary>
	void OnComplete()
	{
		if (this.onLoaded != null)
			this.onLoaded();
	}


    void OnApplicationQuit()
    { }
}
