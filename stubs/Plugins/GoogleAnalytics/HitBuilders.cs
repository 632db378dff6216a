// Stand-in for Google Analytics for Unity (global namespace): the hit builders AppViewHitBuilder,
// EventHitBuilder, ExceptionHitBuilder, TimingHitBuilder, SocialHitBuilder, TransactionHitBuilder and
// ItemHitBuilder, with the getters the tracker reads (nothing in the game sets them).

public class AppViewHitBuilder
{
    /// <summary>
    /// Like every builder here, it has no setter, so each getter gives an empty string, zero or
    /// false; the plug-in's own builders are filled through chained Set methods such as
    /// SetScreenName.
    /// </summary>
    string screenName = string.Empty;

    public string GetScreenName() { return screenName; }
}

public class EventHitBuilder
{
    string eventCategory = string.Empty;
    string eventAction = string.Empty;
    string eventLabel = string.Empty;
    long eventValue;

    public string GetEventCategory() { return eventCategory; }
    public string GetEventAction() { return eventAction; }
    public string GetEventLabel() { return eventLabel; }
    public long GetEventValue() { return eventValue; }
}

public class ExceptionHitBuilder
{
    string exceptionDescription = string.Empty;
    bool fatal;

    public string GetExceptionDescription() { return exceptionDescription; }
    public bool IsFatal() { return fatal; }
}

public class TimingHitBuilder
{
    string timingCategory = string.Empty;
    long timingInterval;
    string timingName = string.Empty;
    string timingLabel = string.Empty;

    public string GetTimingCategory() { return timingCategory; }
    public long GetTimingInterval() { return timingInterval; }
    public string GetTimingName() { return timingName; }
    public string GetTimingLabel() { return timingLabel; }
}

public class SocialHitBuilder
{
    string socialNetwork = string.Empty;
    string socialAction = string.Empty;
    string socialTarget = string.Empty;

    public string GetSocialNetwork() { return socialNetwork; }
    public string GetSocialAction() { return socialAction; }
    public string GetSocialTarget() { return socialTarget; }
}

public class TransactionHitBuilder
{
    string transactionID = string.Empty;
    string affiliation = string.Empty;
    double revenue;
    double tax;
    double shipping;

    public string GetTransactionID() { return transactionID; }
    public string GetAffiliation() { return affiliation; }
    public double GetRevenue() { return revenue; }
    public double GetTax() { return tax; }
    public double GetShipping() { return shipping; }
}

public class ItemHitBuilder
{
    string transactionID = string.Empty;
    string name = string.Empty;
    string sku = string.Empty;
    string category = string.Empty;
    double price;
    long quantity;

    public string GetTransactionID() { return transactionID; }
    public string GetName() { return name; }
    public string GetSKU() { return sku; }
    public string GetCategory() { return category; }
    public double GetPrice() { return price; }
    public long GetQuantity() { return quantity; }
}
