namespace DavinciConnector
{
    /// <summary>
    /// Answer to register and login: the player's id and the session for later calls.
    /// </summary>
    public class ResponseLogin : Response
    {
        public long userId { get; set; }

        public string session { get; set; }
    }

    [API("common/register", description = "Creates a new user.", requiresLogin = false)]
    public class RequestRegister : Request<ResponseLogin>
    {
        public bool autoRegister { get; set; }
    }

    /// <summary>
    /// Logs in the user in userId, which the queue stamps when the call starts.
    /// </summary>
    [API("common/login", description = "Starts a session for a known user.", requiresLogin = false)]
    public class RequestLogin : Request<ResponseLogin>
    {
    }

    [API("common/facebookLogin", description = "Starts a session through Facebook.", requiresLogin = false)]
    public class RequestFacebookLogin : Request<ResponseLogin>
    {
    }

    [API("common/updateOnlinePresence", description = "Reports the application activity status.")]
    public class RequestUpdateOnlinePresence : Request<Response>
    {
    }
}
