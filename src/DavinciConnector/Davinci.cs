using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DavinciConnector
{
    /// <summary>
    /// What goes on the wire for one call: the body encrypted with the shared key and the salt.
    /// </summary>
    public class SerializedRequest
    {
        public string URI { get; set; }

        public byte[] EncryptionKey { get; set; }

        public byte[] EncryptionSalt { get; set; }

        public string EncryptedBody { get; set; }
    }

    /// <summary>
    /// Turns requests into signed, encrypted payloads and answers back into responses.
    /// </summary>
    public static class Davinci
    {
        /// <summary>
        /// Takes every serialized field of the request. A field of a derived request that uses the
        /// same JSON name as a base one (MyGameDataRequest's userId) replaces the base one.
        /// </summary>
        internal static RawRequest SerializeRequest<T>(Request<T> request) where T : Response
        {
            Type type = request.GetType();
            APIAttribute api = APIAttribute.GetAttributeFromRequestType(type);
            if (api == null)
            {
                throw new InvalidOperationException(type.FullName + " has no API attribute");
            }
            return new RawRequest()
            {
                Json = JsonConvert.SerializeObject(request),
                URI = api.URI,
                Description = api.description,
                RequiresLogin = api.requiresLogin,
                Persisted = api.persisted,
                RequestType = type
            };
        }

        /// <summary>
        /// Sets the ticket to the SHA-256 (hex) of every other field, taken in key order.
        /// </summary>
        internal static void SignRequest(RawRequest request)
        {
            JObject fields = JsonConvert.DeserializeObject<JObject>(request.Json, new JsonSerializerSettings() { DateParseHandling = DateParseHandling.None });
            fields.Remove("ticket");
            JObject sorted = new JObject(fields.Properties().OrderBy(p => p.Name, StringComparer.Ordinal));
            byte[] digest = SHA256.HashData(Encoding.UTF8.GetBytes(sorted.ToString(Formatting.None)));
            request.ticket = Encryption.ByteArrayToHexString(digest);
        }

        internal static SerializedRequest SerializeRequest(RawRequest request, byte[] sharedKey)
        {
            byte[] salt = Encryption.NewSalt();
            return new SerializedRequest()
            {
                URI = request.URI,
                EncryptionKey = sharedKey,
                EncryptionSalt = salt,
                EncryptedBody = Encryption.Encrypt(sharedKey, salt, request.Json)
            };
        }

        public static string DeserializeResponseToString(byte[] key, byte[] salt, string body)
        {
            return Encryption.Decrypt(key, salt, body);
        }

        public static T DeserializeResponse<T>(string body) where T : Response
        {
            return JsonConvert.DeserializeObject<T>(body);
        }

        /// <summary>
        /// Reads the "message" of an error answer; a body that is not such JSON is the message
        /// itself.
        /// </summary>
        public static ServerError DeserializeErrorResponse(string body)
        {
            try
            {
                JObject error = JObject.Parse(body);
                JToken message = error["message"];
                if (message != null)
                {
                    return new ServerError((string)message);
                }
            }
            catch (JsonException)
            {
            }
            return new ServerError(body);
        }
    }
}
