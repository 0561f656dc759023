using System;

namespace DavinciConnector
{
    public delegate void FuncVoid();

    public delegate void ResponseListener(Type type, Response response);

    public delegate void RequestReceiver<T>(T response, Error error) where T : Response;

    /// <summary>
    /// Receives the decrypted body on success, or a null body and the error.
    /// </summary>
    public delegate void InternalRequestReceiver(string body, Error error);
}
