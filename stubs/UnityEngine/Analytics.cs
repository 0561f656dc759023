// Stand-in for the Unity engine: Unity Analytics, whose service side writes each event to
// standard output.
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            StringBuilder line = new StringBuilder("[Unity Analytics] CustomEvent " + customEventName);
            if (eventData != null)
            {
                foreach (KeyValuePair<string, object> pair in eventData)
                {
                    line.Append(' ').Append(pair.Key).Append('=').Append(System.Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
                }
            }
            System.Console.WriteLine(line.ToString());
            // Always Ok in this stub, which only prints; Unity can also return failures such as
            // NotInitialized or TooManyItems.
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult Transaction(string productId, decimal amount, string currency)
        {
            System.Console.WriteLine("[Unity Analytics] Transaction " + productId + " amount=" + amount.ToString(CultureInfo.InvariantCulture) + " currency=" + currency);
            return AnalyticsResult.Ok;
        }
    }
}
