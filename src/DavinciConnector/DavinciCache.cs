namespace DavinciConnector
{
    /// <summary>
    /// Handed to CachedResponse.ExtraCache; it holds nothing yet.
    /// </summary>
    public class DavinciCache
    {
    }
}
