/*
 * Lets the game register a user. AutoRegister queues a RequestRegister whose answer goes to
 * Spitfire's login receiver for the Register type. RaiseRegistrationRequired, callable only from
 * inside the assembly, fires OnRegistrationRequired when a handler is attached and does nothing
 * otherwise.
 */
using System;
using DavinciConnector;

namespace SpitfireApi
{
    public class User
    {
        private readonly Spitfire _spitfire;

        public User(Spitfire spitfire)
        {
            _spitfire = spitfire;
        }

        /// <summary>
        /// Raised once, on the first frame, when no user is stored.
        /// </summary>
        public event Action OnRegistrationRequired;

        public void AutoRegister(bool autoRegister)
        {
            RequestRegister request = new RequestRegister() { autoRegister = autoRegister };
            _spitfire.QueueExecutor.QueueRequest<ResponseLogin>(request, _spitfire.LoginReceiver(LoginType.Register));
        }

        internal void RaiseRegistrationRequired()
        {
            if (OnRegistrationRequired != null)
            {
                OnRegistrationRequired();
            }
        }
    }
}
