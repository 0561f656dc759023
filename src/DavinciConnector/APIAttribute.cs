using System;

namespace DavinciConnector
{
    /// <summary>
    /// Binds a request class to its endpoint path and tells whether it waits for a login and is
    /// saved until answered.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class APIAttribute : Attribute
    {
        public APIAttribute(string uri)
        {
            URI = uri;
            requiresLogin = true;
        }

        public string URI { get; private set; }

        public string description { get; set; }

        public bool requiresLogin { get; set; }

        public bool persisted { get; set; }

        public static APIAttribute GetAttributeFromRequestType(Type type)
        {
            return (APIAttribute)Attribute.GetCustomAttribute(type, typeof(APIAttribute), true);
        }
    }
}
