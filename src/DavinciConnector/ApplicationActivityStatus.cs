/*
 * Carries an activity id, serialized as activityId, which the request queue copies onto each
 * request it stamps.
 */
using Newtonsoft.Json;

namespace DavinciConnector
{
    public class ApplicationActivityStatus
    {
        public ApplicationActivityStatus()
        {
        }

        [JsonProperty(PropertyName = "activityId")]
        public int ActivityId{get;set;}
    }
}
