/*
 * Turns the callback-based request queue into a promise. It builds a request with the current
 * player's id and queues it. The promise resolves with the response or rejects with an exception
 * carrying the error message.
 */
using System;
using DavinciConnector;
using RSG;

namespace SpitfireApi
{
    public class MyGameRequests
    {
        private readonly Spitfire _spitfire;

        public MyGameRequests(Spitfire spitfire)
        {
            _spitfire = spitfire;
        }

        public IPromise<MyGameDataResponse> MyGameData()
        {
            Promise<MyGameDataResponse> examplePromise = new Promise<MyGameDataResponse>();
            MyGameDataRequest request = new MyGameDataRequest();
            request.UserId = _spitfire.Player.userId;
            _spitfire.QueueExecutor.QueueRequest<MyGameDataResponse>(request, (MyGameDataResponse response, Error error) =>
            {
                // A null error counts as success, and the response is passed on as received.
                if (error == null)
                {
                    examplePromise.Resolve(response);
                }
                else
                {
                    examplePromise.Reject(new Exception(error.Message));
                }
            });
            return examplePromise;
        }
    }
}
