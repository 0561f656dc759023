/*
 * A response read with opt-in JSON members, so only "levelId" fills the read-only LevelId.
 */
using DavinciConnector;
using Newtonsoft.Json;

namespace SpitfireApi
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MyGameDataResponse : Response
    {
        [JsonProperty("levelId")]
        private readonly int _levelId;

        public int LevelId
        {
            get { return _levelId; }
        }
    }
}
