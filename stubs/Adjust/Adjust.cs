// Stand-in for the Adjust SDK: no Adjust service is reached. Each tracked event writes one line
// to standard output.
using System;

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
        public static void trackEvent(AdjustEvent adjustEvent)
        {
            Console.WriteLine("[Adjust] trackEvent " + adjustEvent.eventToken);
        }
    }
}
