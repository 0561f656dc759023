namespace DavinciConnector
{
    /// <summary>
    /// Key-value storage that outlives the session.
    /// </summary>
    public interface IPersistence
    {
        T Get<T>(string key, T defaultValue);

        void Put<T>(string key, T value);
    }
}
