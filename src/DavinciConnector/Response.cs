/*
 * Reply types decoded from the server. CachedResponse hides the base status with its own field,
 * which starts as an empty string, so IsCacheOk is false until a status is set. Reading status
 * through a Response reference sees the separate base value.
 */
using System;
using Newtonsoft.Json;

namespace DavinciConnector
{
    public class Response
    {
        public string status { get; set; }

    }
    
    public abstract class CachedResponse : Response
    {

        public new string status
        {
            get
            {
                return internalStatus;
            }
            set
            {
                internalStatus = value;
            }
            
        }

        public string cacheKey { get; set; }

        public string cacheTimestamp { get; set; }

        [JsonIgnore]
        public abstract object CacheIdentifier { get; }

        private string internalStatus = String.Empty;

        public virtual void ExtraCache(DavinciCache davinciCache)
        {
        }

        public bool IsCacheOk()
        {
            return status.Equals("CACHE_OK");
        }
    }
}
