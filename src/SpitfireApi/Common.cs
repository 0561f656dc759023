/*
 * Requests the game settings. GetSettings queues a RequestGetSettings on Spitfire's queue executor
 * and returns a promise at once. The executor's callback later resolves it with the settings, or
 * rejects it with an exception carrying the error's message. Settings adds no fields to Response.
 */
using System;
using DavinciConnector;
using RSG;

namespace SpitfireApi
{
    public class Settings : Response
    {
    }

    [API("common/getSettings", description = "Gets the game settings.")]
    public class RequestGetSettings : Request<Settings>
    {
    }

    public class Common
    {
        private readonly Spitfire _spitfire;

        public Common(Spitfire spitfire)
        {
            _spitfire = spitfire;
        }

        public IPromise<Settings> GetSettings()
        {
            Promise<Settings> promise = new Promise<Settings>();
            _spitfire.QueueExecutor.QueueRequest<Settings>(new RequestGetSettings(), (Settings settings, Error error) =>
            {
                if (error == null)
                {
                    promise.Resolve(settings);
                }
                else
                {
                    promise.Reject(new Exception(error.Message));
                }
            });
            return promise;
        }
    }
}
