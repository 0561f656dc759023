/*
 * Untyped, serializable form of a request, built by Davinci.SerializeRequest. The common fields
 * userId, timestamp, localTimestamp, session, ticket and version live in one dictionary that the
 * Json property writes and rebuilds. URI, Persisted, Description and the retry settings are plain
 * properties, and RequestType and Queued are excluded from JSON.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace DavinciConnector
{
    internal class RawRequest
    {
        public RawRequest()
        {
        }


        /// <summary>
        /// Getters cast straight from this dictionary, so reading a key never set throws
        /// KeyNotFoundException, and a stored value of another type throws InvalidCastException.
        /// </summary>
        [JsonIgnore]
        private Dictionary<string, object> requestData = new Dictionary<string, object>();

        [JsonIgnore]
        public long userId
        {
            get
            {
                return (long)requestData["userId"];
            }
            set
            {
                requestData["userId"] = value;
            }
        }

        [JsonIgnore]
        public string timestamp
        {
            get
            {
                return (string)requestData["timestamp"];
            }
            set
            {
                requestData["timestamp"] = value;
            }
        }

        [JsonIgnore]
        public string localTimestamp
        {
            get
            {
                return (string)requestData["localTimestamp"];
            }
            set
            {
                requestData["localTimestamp"] = value;
            }
        }

        [JsonIgnore]
        public string session
        {
            get
            {
                return (string)requestData["session"];
            }
            set
            {
                requestData["session"] = value;
            }
        }

        [JsonIgnore]
        public string ticket
        {
            get
            {
                return (string)requestData["ticket"];
            }
            set
            {
                requestData["ticket"] = value;
            }
        }

        [JsonIgnore]
        public string version
        {
            get
            {
                return (string)requestData["version"];
            }
            set
            {
                requestData["version"] = value;
            }
        }

        public string URI { get; set; }

        public bool Persisted { get; set; }

        public string Description { get; set; }

        public bool RequiresLogin { get; set; }
        
        public bool LimitedRetries { get; set; }

        public int RetryLimit { get; set; }
        
        /// <summary>
        /// Counts connection retries already made; it is compared with RetryLimit only when
        /// LimitedRetries is set.
        /// </summary>
        public int Retries { get; set; }

        /// <summary>
        /// Setting Json replaces the whole dictionary, so values set earlier through the properties
        /// are discarded.
        /// </summary>
        public string Json { get { return JsonConvert.SerializeObject(requestData); } set { requestData = JsonConvert.DeserializeObject<Dictionary<string, object>>(value); } }

        [JsonIgnore]
        public Type RequestType { get; set; }

        [JsonIgnore]
        public bool Queued { get; set; }
    }
}
