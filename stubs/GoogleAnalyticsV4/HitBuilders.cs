// Small working replacement for the hit builders of the Google Analytics v4 plug-in, with the members
// the game calls: each keeps what is set and gives it back.
using System.Collections.Generic;

public abstract class HitBuilder<T> where T : HitBuilder<T>
{
    private readonly Dictionary<int, string> customDimensions = new Dictionary<int, string>();

    public T SetCustomDimension(int dimensionNumber, string value)
    {
        customDimensions[dimensionNumber] = value;
        return (T)this;
    }

    public Dictionary<int, string> GetCustomDimensions()
    {
        return customDimensions;
    }
}

public class EventHitBuilder : HitBuilder<EventHitBuilder>
{
    private string eventCategory, eventAction, eventLabel;
    /// <summary>
    /// The event value is kept, but this stub has no getter for it, while the plug-in's builder
    /// gives it back with GetEventValue.
    /// </summary>
    private long eventValue;

    public EventHitBuilder SetEventCategory(string eventCategory)
    {
        this.eventCategory = eventCategory;
        return this;
    }

    public EventHitBuilder SetEventAction(string eventAction)
    {
        this.eventAction = eventAction;
        return this;
    }

    public EventHitBuilder SetEventLabel(string eventLabel)
    {
        this.eventLabel = eventLabel;
        return this;
    }

    public EventHitBuilder SetEventValue(long eventValue)
    {
        this.eventValue = eventValue;
        return this;
    }

    public string GetEventCategory() { return eventCategory; }
    public string GetEventAction() { return eventAction; }
    public string GetEventLabel() { return eventLabel; }
}

public class AppViewHitBuilder : HitBuilder<AppViewHitBuilder>
{
    private string screenName;

    public AppViewHitBuilder SetScreenName(string screenName)
    {
        this.screenName = screenName;
        return this;
    }

    public string GetScreenName() { return screenName; }
}

public class TransactionHitBuilder : HitBuilder<TransactionHitBuilder>
{
    private string transactionID, affiliation, currencyCode;
    /// <summary>
    /// Tax, shipping and the currency code are kept with no getters here, while the plug-in's
    /// builder has GetTax, GetShipping and GetCurrencyCode.
    /// </summary>
    private double revenue, tax, shipping;

    public TransactionHitBuilder SetTransactionID(string transactionID)
    {
        this.transactionID = transactionID;
        return this;
    }

    public TransactionHitBuilder SetAffiliation(string affiliation)
    {
        this.affiliation = affiliation;
        return this;
    }

    public TransactionHitBuilder SetRevenue(double revenue)
    {
        this.revenue = revenue;
        return this;
    }

    public TransactionHitBuilder SetTax(double tax)
    {
        this.tax = tax;
        return this;
    }

    public TransactionHitBuilder SetShipping(double shipping)
    {
        this.shipping = shipping;
        return this;
    }

    public TransactionHitBuilder SetCurrencyCode(string currencyCode)
    {
        this.currencyCode = currencyCode;
        return this;
    }

    public string GetTransactionID() { return transactionID; }
    public string GetAffiliation() { return affiliation; }
    public double GetRevenue() { return revenue; }
}
