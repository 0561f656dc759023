/*
 * Fetches game data when a user logs in. Initialize must run first, because it builds the
 * MyGameRequests that every fetch uses. InitializeOnLogin calls GetMyGameData, which stores the
 * response in Spitfire persistence under one key and then raises OnMyGameDataReceived. GameData
 * reads that key back, or gives a new empty response when nothing is stored.
 */
using System;
using DavinciConnector;
using RSG;

namespace SpitfireApi
{
    public class MyGameMethods : ISpitfireMethod
    {
        private Spitfire _spitfire;
        private MyGameRequests _myGameRequests;
        private const string MyGameDataKey = "MyGameData";

        public event Action<MyGameDataResponse> OnMyGameDataReceived;

        public void Initialize(Spitfire spitfire)
        {
            _spitfire = spitfire;
            _myGameRequests = new MyGameRequests(_spitfire);
        }

        public void InitializeOnLogin(SessionUser sessionUser, LoginType loginType)
        {
            GetMyGameData();
        }

        public IPromise<MyGameDataResponse> GetMyGameData()
        {
            // The first Then stores the response and passes it on. The event fires only after
            // that, so listeners that read GameData see the new value.
            return _myGameRequests.MyGameData()
                .Then<MyGameDataResponse>((MyGameDataResponse myResponse) => GameData = myResponse)
                .Then((MyGameDataResponse myResponse) => TriggerOnMyGameDataResponse(myResponse));
        }

        public MyGameDataResponse GameData
        {
            get { return _spitfire.Persistence.Get<MyGameDataResponse>(MyGameDataKey, new MyGameDataResponse()); }
            private set { _spitfire.Persistence.Put(MyGameDataKey, value); }
        }

        private void TriggerOnMyGameDataResponse(MyGameDataResponse myGameDataResponse)
        {
            // With no subscribers the event is null and nothing is invoked.
            if (OnMyGameDataReceived != null)
            {
                OnMyGameDataReceived.Invoke(myGameDataResponse);
            }
        }
    }
}
