/*
 * Base for typed API requests whose reply type is T. QueueExecutor fills the device, app and
 * activity fields when queuing. The tracks list holds tracking variables, each key at most once as
 * a string, with numbers and bools in invariant culture. CacheableRequest adds cache fields copied
 * from an earlier cached reply.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace DavinciConnector
{

    public class Request<T> where T : Response
    {
        public long userId { get; set; }

        public int applicationId { get; set; }

        public string applicationKey { get; set; }

        public string timestamp { get; set; }

        public string localTimestamp { get; set; }

        public string version { get; set; }

        public string session { get; set; }

        public string ticket { get; set; }

        public string platform { get; set; }

        public string locale { get; set; }

        public bool premium { get; set; }

        public string deviceModel { get; set; }


        public string osVersion { get; set; }

        public ApplicationActivityStatus applicationActivityStatus {get; set;}

        public List<KeyValue> tracks { get; set; }

        private List<KeyValue> GetTracks()
        {
            return tracks ?? (tracks = new List<KeyValue>());
        }

        /// <summary>
        /// Removes every entry with this key, stepping i back after each removal so the shifted
        /// entry is checked, then appends. The newest value wins and moves to the end: [a=1, b=2]
        /// with a=3 gives [b=2, a=3].
        /// </summary>
        public Request<T> TrackVar(string key, string value)
        {
            List<KeyValue> originalTracks = GetTracks();
            for (int i = 0; i < originalTracks.Count; i++)
            {
                if (originalTracks[i].key.Equals(key))
                {
                    originalTracks.RemoveAt(i);
                    i--;
                }
            }
            originalTracks.Add(new KeyValue() { key = key, value = value });
            tracks = originalTracks;
            return this;
        }

        /// <summary>
        /// Invariant culture keeps the text the same on every device locale: 1.5 stays "1.5" and
        /// true becomes "True".
        /// </summary>
        private Request<T> TrackVarIConvertible(string key, IConvertible value)
        {
            return TrackVar(key, value == null ? null : value.ToString(CultureInfo.InvariantCulture));
        }

        public Request<T> TrackVar(string key, bool value)
        {
            return TrackVarIConvertible(key, value);
        }

        public Request<T> TrackVar(string key, decimal value)
        {
            return TrackVarIConvertible(key, value);
        }

        public Request<T> TrackVar(string key, double value)
        {
            return TrackVarIConvertible(key, value);
        }

        public Request<T> TrackVars(TrackVars trackArgs)
        {
            foreach (var trackArg in trackArgs.BackingMap)
            {
                TrackVar(trackArg.Key, trackArg.Value);
            }
            return this;
        }

        /// <summary>
        /// Null values are stored as null, IConvertible ones in invariant culture, and anything
        /// else through ToString.
        /// </summary>
        public void AddTrackVarsFromDictionary(Dictionary<string, object> dic)
        {
            foreach (var pair in dic)
            {
                if (pair.Value == null)
                {
                    TrackVar(pair.Key, null as string);
                }
                else if (pair.Value is IConvertible)
                {
                    TrackVar(pair.Key, ((IConvertible)pair.Value).ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    TrackVar(pair.Key, pair.Value.ToString());
                }
            }
        }

        /// <summary>
        /// Does nothing when the key is already tracked, so a request's own value is never replaced
        /// by a global one.
        /// </summary>
        public void AddGlobalTrackVar(GlobalTrackVar globalTrackVar)
        {
            object value = globalTrackVar.Value;
            if (GetTracks().Any(keyValue => keyValue.key.Equals(globalTrackVar.Key)))
            {
                return;
            }

            TrackVar(globalTrackVar.Key, value == null ? null : value is IConvertible? ((IConvertible)globalTrackVar.Value).ToString(CultureInfo.InvariantCulture) : globalTrackVar.Value.ToString());
        }

        /// <summary>
        /// Passes the runtime type, so the lookup is for the concrete request class.
        /// </summary>
        public APIAttribute GetAttribute()
        {
            return APIAttribute.GetAttributeFromRequestType(GetType());
        }
    }

    public class CacheableRequest<T> : Request<T> where T : CachedResponse
    {
        public string status { get; set; }
        public string cacheKey { get; set; }
        public string cacheTimestamp { get; set; }

        /// <summary>
        /// A null cachedResponse leaves the fields as they are; returns this so calls can be
        /// chained.
        /// </summary>
        public CacheableRequest<T> CopyCacheKeys(CachedResponse cachedResponse)
        {
            if (cachedResponse == null)
            {
                return this;
            }
            cacheKey = cachedResponse.cacheKey;
            cacheTimestamp = cachedResponse.cacheTimestamp;
            return this;
        }
    }
}
