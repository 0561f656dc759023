using System.Collections.Generic;
using Newtonsoft.Json;

namespace DavinciConnector
{
    /// <summary>
    /// Keeps each value as a JSON string in PlayerPrefs. What was read or put is cached, so Get
    /// returns the same object for a key until Put replaces it.
    /// </summary>
    public class PlayerPrefsPersistence : IPersistence
    {
        private readonly Dictionary<string, object> cache = new Dictionary<string, object>();

        public T Get<T>(string key, T defaultValue)
        {
            object cached;
            if (cache.TryGetValue(key, out cached) && cached is T)
            {
                return (T)cached;
            }
            if (!UnityEngine.PlayerPrefs.HasKey(key))
            {
                return defaultValue;
            }
            T value = JsonConvert.DeserializeObject<T>(UnityEngine.PlayerPrefs.GetString(key));
            cache[key] = value;
            return value;
        }

        public void Put<T>(string key, T value)
        {
            cache[key] = value;
            UnityEngine.PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value));
        }
    }
}
