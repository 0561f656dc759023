namespace SpitfireApi
{
    public enum LoginType
    {
        Register,
        Login,
        FacebookLogin
    }

    /// <summary>
    /// The logged-in player, as stored between runs.
    /// </summary>
    public class SessionUser
    {
        public long userId { get; set; }

        public string session { get; set; }
    }

    /// <summary>
    /// An extension made once by Spitfire.Get and told of every login.
    /// </summary>
    public interface ISpitfireMethod
    {
        void Initialize(Spitfire spitfire);

        void InitializeOnLogin(SessionUser sessionUser, LoginType loginType);
    }

    public class SpitfireConfig
    {
        /// <summary>
        /// No currency is named by the game yet.
        /// </summary>
        public enum CurrencyId
        {
        }

        public class Currency
        {
            public CurrencyId Id { get; set; }
        }
    }
}
