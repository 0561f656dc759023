using System;
using System.Collections.Generic;
using System.Text;
using DavinciConnector;
using UnityEngine;

namespace SpitfireApi
{
    /// <summary>
    /// The SDK's scene object. It owns the request queue and drives it every frame, logs the
    /// stored user in, and keeps the methods made by Get. The settings are set on the scene
    /// object before it wakes.
    /// </summary>
    public class Spitfire : ZalviZo.Singleton<Spitfire>
    {
        private const string UserKey = "spitfire_user";

        public string apiUrl;

        public string applicationKey;

        /// <summary>
        /// Its UTF-8 bytes are the key shared with the server.
        /// </summary>
        public string sharedKey;

        private readonly Dictionary<Type, ISpitfireMethod> _methods = new Dictionary<Type, ISpitfireMethod>();
        private bool _updated;

        public QueueExecutor QueueExecutor { get; private set; }

        public IPersistence Persistence { get; private set; }

        /// <summary>
        /// The logged-in player; null until a register or login answer.
        /// </summary>
        public SessionUser Player { get; private set; }

        public DavinciEvents DavinciEvents { get; private set; }

        public User User { get; private set; }

        public Common Common { get; private set; }

        private void Awake()
        {
            // Hides the base's Awake, so its caching of the instance is done here.
            _ = Instance;

            Persistence = new PlayerPrefsPersistence();
            QueueExecutor = new QueueExecutor(apiUrl, applicationKey, Persistence, new HttpExecutor(), Encoding.UTF8.GetBytes(sharedKey));
            DavinciEvents = new DavinciEvents(this);
            User = new User(this);
            Common = new Common(this);

            SessionUser storedUser = Persistence.Get<SessionUser>(UserKey, null);
            if (storedUser != null)
            {
                QueueExecutor.UserId = storedUser.userId;
                QueueExecutor.QueueRequest<ResponseLogin>(new RequestLogin(), LoginReceiver(LoginType.Login));
            }
            // Saved requests are queued before any other script can queue one: a request held for
            // a login is saved but not marked Queued, so it would otherwise be queued twice.
            QueueExecutor.QueuePersistedRequests();
        }

        private void Update()
        {
            // The first Update comes after every Start, so the registration listeners are set.
            if (!_updated)
            {
                _updated = true;
                if (Persistence.Get<SessionUser>(UserKey, null) == null)
                {
                    User.RaiseRegistrationRequired();
                }
            }
            QueueExecutor.Update();
        }

        /// <summary>
        /// One instance per type, made and initialized on its first call.
        /// </summary>
        public T Get<T>() where T : ISpitfireMethod, new()
        {
            ISpitfireMethod method;
            if (!_methods.TryGetValue(typeof(T), out method))
            {
                method = new T();
                _methods.Add(typeof(T), method);
                method.Initialize(this);
            }
            return (T)method;
        }

        /// <summary>
        /// The queue calls a receiver before the login listeners, so UserId and Session are set
        /// here before the held requests are released.
        /// </summary>
        internal RequestReceiver<ResponseLogin> LoginReceiver(LoginType loginType)
        {
            return (ResponseLogin response, Error error) =>
            {
                if (error != null)
                {
                    Debug.LogWarning("Spitfire " + loginType + " failed: " + error.Message);
                    return;
                }
                QueueExecutor.UserId = response.userId;
                QueueExecutor.Session = response.session;
                Player = new SessionUser() { userId = response.userId, session = response.session };
                Persistence.Put(UserKey, Player);
                foreach (ISpitfireMethod method in new List<ISpitfireMethod>(_methods.Values))
                {
                    method.InitializeOnLogin(Player, loginType);
                }
            };
        }
    }
}
