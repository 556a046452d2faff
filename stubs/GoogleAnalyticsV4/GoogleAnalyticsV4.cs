// Stand-in for the Google Analytics v4 plug-in's component (an analytics service, not rebuilt): it
// records the hits it is sent instead of sending them.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
    public List<EventHitBuilder> events = new List<EventHitBuilder>();
    public List<AppViewHitBuilder> screens = new List<AppViewHitBuilder>();
    public List<TransactionHitBuilder> transactions = new List<TransactionHitBuilder>();

    public void LogEvent(EventHitBuilder builder)
    {
        events.Add(builder);
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        screens.Add(builder);
    }

    public void LogTransaction(TransactionHitBuilder builder)
    {
        transactions.Add(builder);
    }
}
