// Stand-in for Google Analytics for Unity (GoogleAnalyticsV3, a MonoBehaviour in the global namespace): the
// tracker component. Nothing is sent; every hit it is given is recorded, as one line of text, in the list a
// test reads (EngineHost.AnalyticsHits). Sessions and Dispose have nothing to do.
using System;
using System.Globalization;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    static void Hit(string kind, params object[] values)
    {
        // Numbers use the invariant culture and a null value becomes an empty text, so a price of
        // 2.5 is always recorded as "2.5" and a null label leaves nothing between its bars.
        string[] texts = Array.ConvertAll(values, v => Convert.ToString(v, CultureInfo.InvariantCulture));
        EngineHost.analyticsHits.Add(kind + ": " + string.Join(" | ", texts));
    }

    public void LogScreen(string title) { Hit("Screen", title); }

    public void LogScreen(AppViewHitBuilder builder) { LogScreen(builder.GetScreenName()); }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Hit("Event", eventCategory, eventAction, eventLabel, value);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        LogEvent(builder.GetEventCategory(), builder.GetEventAction(), builder.GetEventLabel(), builder.GetEventValue());
    }

    public void LogException(string exceptionDescription, bool isFatal) { Hit("Exception", exceptionDescription, isFatal); }

    public void LogException(ExceptionHitBuilder builder) { LogException(builder.GetExceptionDescription(), builder.IsFatal()); }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Hit("Timing", timingCategory, timingInterval, timingName, timingLabel);
    }

    public void LogTiming(TimingHitBuilder builder)
    {
        LogTiming(builder.GetTimingCategory(), builder.GetTimingInterval(), builder.GetTimingName(), builder.GetTimingLabel());
    }

    public void LogSocial(string socialNetwork, string socialAction, string socialTarget)
    {
        Hit("Social", socialNetwork, socialAction, socialTarget);
    }

    public void LogSocial(SocialHitBuilder builder)
    {
        LogSocial(builder.GetSocialNetwork(), builder.GetSocialAction(), builder.GetSocialTarget());
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
    {
        Hit("Transaction", transID, affiliation, revenue, tax, shipping);
    }

    public void LogTransaction(TransactionHitBuilder builder)
    {
        LogTransaction(builder.GetTransactionID(), builder.GetAffiliation(), builder.GetRevenue(), builder.GetTax(), builder.GetShipping());
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity)
    {
        Hit("Item", transID, name, sku, category, price, quantity);
    }

    public void LogItem(ItemHitBuilder builder)
    {
        LogItem(builder.GetTransactionID(), builder.GetName(), builder.GetSKU(), builder.GetCategory(), builder.GetPrice(), builder.GetQuantity());
    }

    public void StartSession() { }

    public void StopSession() { }

    public void Dispose() { }
}
