/*
 * Holds key-value tracking data. TrackVars keeps each value as text in one dictionary, converting
 * decimals and bools with the invariant culture so the text never depends on the device's locale.
 * KeyValue and GlobalTrackVar are plain pairs holding text and object values.
 */
using System.Collections.Generic;
using System.Globalization;

namespace DavinciConnector
{
    public class KeyValue
    {
        public string key { get; set; }

        public string value { get; set; }
    }

    public class GlobalTrackVar
    {
        public string Key { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// Tracking values kept as invariant text, one per key; a later Add of a key replaces it.
    /// </summary>
    public class TrackVars
    {
        public Dictionary<string, string> BackingMap { get; private set; }

        private TrackVars()
        {
            BackingMap = new Dictionary<string, string>();
        }

        public static TrackVars Create()
        {
            return new TrackVars();
        }

        public void Add(string key, string value)
        {
            // Assignment through the indexer, so a repeated key overwrites its value; a null key
            // throws ArgumentNullException.
            BackingMap[key] = value;
        }

        public void Add(string key, decimal value)
        {
            // 1.5 becomes "1.5" under every culture, never "1,5".
            Add(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void Add(string key, bool value)
        {
            // Gives "True" or "False".
            Add(key, value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
