// Stand-in for the Davinci backend server: it answers the game's calls on 127.0.0.1 so the client can run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using DavinciConnector;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DavinciServer
{
    /// <summary>
    /// Serves POSTs whose body is encrypted with the shared key and the hex salt of the
    /// payload-session header, and answers encrypted the same way. Users are kept in a JSON file
    /// so a later run still knows them.
    /// </summary>
    public class DavinciServerStandIn
    {
        private class StoredUser
        {
            public long userId;
            public string session;
            public int levelId;
        }

        private static readonly HashSet<string> Paths = new HashSet<string>()
        {
            "common/register", "common/login", "common/getSettings", "common/registerEvent",
            "common/registerCustomEvent", "common/updateOnlinePresence", "myGame/testMethod"
        };

        private readonly object gate = new object();
        private readonly byte[] sharedKey;
        private readonly string usersFile;
        private List<StoredUser> users = new List<StoredUser>();
        private HttpListener listener;
        private Thread thread;

        public DavinciServerStandIn(byte[] sharedKey, string usersFile)
        {
            this.sharedKey = sharedKey;
            this.usersFile = usersFile;
        }

        /// <summary>
        /// "http://127.0.0.1:PORT/", known once Start has run.
        /// </summary>
        public string Url { get; private set; }

        public void Start()
        {
            lock (gate)
            {
                if (File.Exists(usersFile))
                {
                    users = JsonConvert.DeserializeObject<List<StoredUser>>(File.ReadAllText(usersFile)) ?? new List<StoredUser>();
                }
            }
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            Url = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            thread = new Thread(Listen) { IsBackground = true, Name = "DavinciServerStandIn" };
            thread.Start();
        }

        public void Stop()
        {
            listener.Close();
            thread.Join();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    // Closed by Stop.
                    return;
                }
                try
                {
                    Handle(context);
                }
                catch (Exception exception)
                {
                    Console.WriteLine("[Davinci server] failed: " + exception.Message);
                    context.Response.Abort();
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string path = context.Request.Url.AbsolutePath.Trim('/');
            if (context.Request.HttpMethod != "POST" || !Paths.Contains(path))
            {
                Answer(context, 404, "not found");
                return;
            }
            string body;
            using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            byte[] salt;
            JObject request;
            try
            {
                salt = Encryption.HexStringToByteArray(context.Request.Headers["payload-session"] ?? string.Empty);
                request = JObject.Parse(Encryption.Decrypt(sharedKey, salt, body));
            }
            catch (Exception)
            {
                Answer(context, 400, "undecryptable payload");
                return;
            }

            JObject answer;
            lock (gate)
            {
                answer = Route(path, request);
            }
            int status = (string)answer["status"] == "ERROR" ? 500 : 200;
            Answer(context, status, Encryption.Encrypt(sharedKey, salt, answer.ToString(Formatting.None)));
        }

        private JObject Route(string path, JObject request)
        {
            StoredUser user = users.FirstOrDefault(u => u.userId == (long?)request["userId"]);
            switch (path)
            {
                case "common/register":
                    user = new StoredUser() { userId = users.Count == 0 ? 1 : users.Max(u => u.userId) + 1, levelId = 1 };
                    users.Add(user);
                    return NewSession(user);
                case "common/login":
                    return user == null ? Failure("unknown user") : NewSession(user);
                case "myGame/testMethod":
                    return user == null ? Failure("unknown user") : Success(new JObject() { { "levelId", user.levelId } });
                case "common/registerEvent":
                    string[] values = new[] { "param1", "param2", "param3" }
                        .Select(key => (string)request[key]).Where(value => !string.IsNullOrEmpty(value)).ToArray();
                    Console.WriteLine("[Davinci server] event " + request["eventType"] + (values.Length > 0 ? ": " + string.Join(" ", values) : string.Empty));
                    return Success(new JObject());
                case "common/registerCustomEvent":
                    IEnumerable<string> tracks = (request["tracks"] as JArray ?? new JArray())
                        .Select(track => " " + track["key"] + "=" + track["value"]);
                    Console.WriteLine("[Davinci server] customEvent " + request["name"] + string.Concat(tracks));
                    return Success(new JObject());
                default:
                    // common/getSettings and common/updateOnlinePresence.
                    return Success(new JObject());
            }
        }

        private JObject NewSession(StoredUser user)
        {
            user.session = Guid.NewGuid().ToString();
            File.WriteAllText(usersFile, JsonConvert.SerializeObject(users, Formatting.Indented));
            return Success(new JObject() { { "userId", user.userId }, { "session", user.session } });
        }

        private static JObject Success(JObject answer)
        {
            answer.AddFirst(new JProperty("status", "OK"));
            return answer;
        }

        private static JObject Failure(string message)
        {
            return new JObject() { { "status", "ERROR" }, { "message", message } };
        }

        private static void Answer(HttpListenerContext context, int status, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.StatusCode = status;
            context.Response.ContentType = status == 404 || status == 400 ? "text/plain" : "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
