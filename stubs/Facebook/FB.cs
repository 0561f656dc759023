// Stand-in for the Facebook SDK for Unity: no Facebook service is reached. Each call that would
// leave the device writes one line to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void HideUnityDelegate(bool isUnityShown);

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity)
        {
            Console.WriteLine("[Facebook] Init");
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void ActivateApp()
        {
            Console.WriteLine("[Facebook] ActivateApp");
        }

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
            string sent = parameters == null ? string.Empty : string.Join(" ", parameters.Select(pair => pair.Key + "=" + pair.Value));
            Console.WriteLine("[Facebook] LogPurchase " + logPurchase.ToString(CultureInfo.InvariantCulture) + " " + currency + " " + sent);
        }
    }
}
