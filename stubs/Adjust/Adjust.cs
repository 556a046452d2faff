// Stand-in for the Adjust attribution SDK (an analytics service, not rebuilt): it records the events
// it is sent. There is no advertising id on this machine, so the id callback gets null.
using System;
using System.Collections.Generic;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public string eventToken { get; private set; }

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }
    }

    public static class Adjust
    {
        public static List<AdjustEvent> trackedEvents = new List<AdjustEvent>();

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            trackedEvents.Add(adjustEvent);
        }

        public static void getGoogleAdId(Action<string> onDeviceIdsRead)
        {
            onDeviceIdsRead(null);
        }
    }
}
