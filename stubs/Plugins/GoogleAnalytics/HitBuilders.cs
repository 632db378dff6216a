// Stand-in for Google Analytics for Unity (global namespace): the hit builders AppViewHitBuilder,
// EventHitBuilder, ExceptionHitBuilder, TimingHitBuilder, SocialHitBuilder, TransactionHitBuilder and
// ItemHitBuilder, each with fluent setters and the getters the tracker reads.

public class AppViewHitBuilder
{
    string screenName = string.Empty;

    public AppViewHitBuilder SetScreenName(string screenName) { this.screenName = screenName; return this; }

    public string GetScreenName() { return screenName; }
}

public class EventHitBuilder
{
    string eventCategory = string.Empty;
    string eventAction = string.Empty;
    string eventLabel = string.Empty;
    long eventValue;

    public EventHitBuilder SetEventCategory(string eventCategory) { this.eventCategory = eventCategory; return this; }
    public EventHitBuilder SetEventAction(string eventAction) { this.eventAction = eventAction; return this; }
    public EventHitBuilder SetEventLabel(string eventLabel) { this.eventLabel = eventLabel; return this; }
    public EventHitBuilder SetEventValue(long eventValue) { this.eventValue = eventValue; return this; }

    public string GetEventCategory() { return eventCategory; }
    public string GetEventAction() { return eventAction; }
    public string GetEventLabel() { return eventLabel; }
    public long GetEventValue() { return eventValue; }
}

public class ExceptionHitBuilder
{
    string exceptionDescription = string.Empty;
    bool fatal;

    public ExceptionHitBuilder SetExceptionDescription(string exceptionDescription) { this.exceptionDescription = exceptionDescription; return this; }
    public ExceptionHitBuilder SetFatal(bool fatal) { this.fatal = fatal; return this; }

    public string GetExceptionDescription() { return exceptionDescription; }
    public bool IsFatal() { return fatal; }
}

public class TimingHitBuilder
{
    string timingCategory = string.Empty;
    long timingInterval;
    string timingName = string.Empty;
    string timingLabel = string.Empty;

    public TimingHitBuilder SetTimingCategory(string timingCategory) { this.timingCategory = timingCategory; return this; }
    public TimingHitBuilder SetTimingInterval(long timingInterval) { this.timingInterval = timingInterval; return this; }
    public TimingHitBuilder SetTimingName(string timingName) { this.timingName = timingName; return this; }
    public TimingHitBuilder SetTimingLabel(string timingLabel) { this.timingLabel = timingLabel; return this; }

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

    public SocialHitBuilder SetSocialNetwork(string socialNetwork) { this.socialNetwork = socialNetwork; return this; }
    public SocialHitBuilder SetSocialAction(string socialAction) { this.socialAction = socialAction; return this; }
    public SocialHitBuilder SetSocialTarget(string socialTarget) { this.socialTarget = socialTarget; return this; }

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

    public TransactionHitBuilder SetTransactionID(string transactionID) { this.transactionID = transactionID; return this; }
    public TransactionHitBuilder SetAffiliation(string affiliation) { this.affiliation = affiliation; return this; }
    public TransactionHitBuilder SetRevenue(double revenue) { this.revenue = revenue; return this; }
    public TransactionHitBuilder SetTax(double tax) { this.tax = tax; return this; }
    public TransactionHitBuilder SetShipping(double shipping) { this.shipping = shipping; return this; }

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

    public ItemHitBuilder SetTransactionID(string transactionID) { this.transactionID = transactionID; return this; }
    public ItemHitBuilder SetName(string name) { this.name = name; return this; }
    public ItemHitBuilder SetSKU(string sku) { this.sku = sku; return this; }
    public ItemHitBuilder SetCategory(string category) { this.category = category; return this; }
    public ItemHitBuilder SetPrice(double price) { this.price = price; return this; }
    public ItemHitBuilder SetQuantity(long quantity) { this.quantity = quantity; return this; }

    public string GetTransactionID() { return transactionID; }
    public string GetName() { return name; }
    public string GetSKU() { return sku; }
    public string GetCategory() { return category; }
    public double GetPrice() { return price; }
    public long GetQuantity() { return quantity; }
}
