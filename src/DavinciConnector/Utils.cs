/*
 * Gives Unix time in whole seconds from the UTC clock, so time zones never change it.
 */
using System;

namespace DavinciConnector
{
    public static class Utils
    {
        /// <summary>
        /// Seconds since 1970-01-01 UTC.
        /// </summary>
        public static long GetLocalEpochTimestamp()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
