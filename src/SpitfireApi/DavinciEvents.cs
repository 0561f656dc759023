/*
 * Logs analytics events through Spitfire's queue executor. LogEvent sends one of the fixed event
 * types with up to three text parameters, and LogCustomEvent sends a named event whose values come
 * from a TrackVars. Both request types are marked persisted in their API attribute. Both are
 * queued without a callback, so callers never see a result or an error.
 */
using DavinciConnector;

namespace SpitfireApi
{
    public enum DavinciEventType
    {
        AppStart,
        GuiError
    }

    [API("common/registerEvent", description = "Logs a predefined event.", persisted = true)]
    public class RequestRegisterEvent : Request<Response>
    {
        public string eventType { get; set; }

        public string param1 { get; set; }

        public string param2 { get; set; }

        public string param3 { get; set; }
    }

    /// <summary>
    /// The event's values travel as the request's tracks.
    /// </summary>
    [API("common/registerCustomEvent", description = "Logs a game-defined event.", persisted = true)]
    public class RequestRegisterCustomEvent : Request<Response>
    {
        public string name { get; set; }
    }

    /// <summary>
    /// Events are saved until the server has them, and wait for a login before they go out.
    /// </summary>
    public class DavinciEvents
    {
        private readonly Spitfire _spitfire;

        public DavinciEvents(Spitfire spitfire)
        {
            _spitfire = spitfire;
        }

        public void LogEvent(DavinciEventType type, string param1, string param2, string param3)
        {
            RequestRegisterEvent request = new RequestRegisterEvent()
            {
                eventType = type.ToString(),
                param1 = param1,
                param2 = param2,
                param3 = param3
            };
            _spitfire.QueueExecutor.QueueRequest<Response>(request);
        }

        public void LogCustomEvent(string name, TrackVars vars)
        {
            RequestRegisterCustomEvent request = new RequestRegisterCustomEvent() { name = name };
            request.TrackVars(vars);
            _spitfire.QueueExecutor.QueueRequest<Response>(request);
        }
    }
}
