namespace DavinciConnector
{
    public class Error
    {
        public Error(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    public enum ConnectorErrorReason
    {
        ConnectionLost,
        InvalidHTTPStatusCode
    }

    /// <summary>
    /// The call got no usable answer: the connection failed or the status was not 200 or 500.
    /// </summary>
    public class ConnectorError : Error
    {
        public ConnectorError(string message, ConnectorErrorReason reason) : base(message)
        {
            Reason = reason;
        }

        public ConnectorErrorReason Reason { get; private set; }
    }

    /// <summary>
    /// The server answered with an error; Message is the server's message.
    /// </summary>
    public class ServerError : Error
    {
        public ServerError(string serverMessage) : base(serverMessage)
        {
            ServerMessage = serverMessage;
        }

        public string ServerMessage { get; private set; }
    }
}
