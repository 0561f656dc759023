/*
 * Defines the request for the "myGame/testMethod" API. Its only payload is a write-only user id,
 * serialized as "userId".
 */
using DavinciConnector;
using Newtonsoft.Json;

namespace SpitfireApi
{
    [API("myGame/testMethod", description = "Spitfire extension example request. Doesn't do much!")]
    public class MyGameDataRequest : Request<MyGameDataResponse>
    {
        [JsonProperty("userId")]
        private long _userId;

        public long UserId
        {
            set { _userId = value; }
        }
    }
}
