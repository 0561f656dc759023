/*
 * Drives a QueueExecutor frame by frame against the test server and throwaway HTTP listeners, to
 * check how queued requests are sent, retried and answered. NewQueue clears the engine and
 * PlayerPrefs for each test, so no user, session or persisted request carries over. Pump advances
 * engine frames and the queue together and returns the game time spent, which lets tests measure
 * retry waits in seconds. Register follows the login path: its receiver stores the user id and
 * session, and only then do requests that need a login go out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Threading;
using DavinciConnector;
using SpitfireApi;
using UnityEngine;
using Xunit;

public class QueueExecutorTests
{
    /// <summary>
    /// Marked as needing no login, so the queue sends it without waiting for Register; these tests
    /// point it at ports with nothing or a throwaway listener behind them.
    /// </summary>
    [API("test/unknown", requiresLogin = false)]
    private class UnknownRequest : Request<Response>
    {
    }

    private static QueueExecutor NewQueue(string url = null)
    {
        Engine.Unload();
        PlayerPrefs.DeleteAll();
        // Without a url the queue talks to the shared test server; tests pass a free local port
        // instead when they want failures or a custom listener.
        return new QueueExecutor(url ?? Host.Server.Url, GameScene.ApplicationKey, new PlayerPrefsPersistence(), new HttpExecutor(), Host.SharedKey);
    }

    /// <summary>
    /// Plays frames that drive the queue until the condition holds; returns the game time taken.
    /// </summary>
    private static float Pump(QueueExecutor queue, Func<bool> until, float seconds = 60f)
    {
        float time = 0f;
        // Stops as soon as the condition holds or the game-time budget is spent; a condition of ()
        // => false plays the whole budget.
        while (time < seconds && !until())
        {
            Engine.Frame();
            queue.Update();
            time += Time.deltaTime;
            Thread.Sleep(1);
        }
        return time;
    }

    /// <summary>
    /// Registers as Spitfire does: the receiver sets the user before the login listener runs.
    /// </summary>
    private static void Register(QueueExecutor queue, List<string> order = null)
    {
        queue.QueueRequest(new RequestRegister(), (ResponseLogin response, Error error) =>
        {
            // Once both are set the queue reports LoggedIn, and requests held for a login are
            // released.
            queue.UserId = response.userId;
            queue.Session = response.session;
            if (order != null)
            {
                order.Add("register " + response.session.Length);
            }
        });
    }

    [Fact]
    public void AQueuedRequestIsAnsweredToItsReceiverAndThenToItsListeners()
    {
        QueueExecutor queue = NewQueue();
        List<string> order = new List<string>();
        queue.ListenToRequests((type, response) => order.Add("listener " + type.Name), typeof(RequestRegister));
        Register(queue, order);
        Pump(queue, () => order.Count == 2);
        Assert.Equal(new[] { "register 36", "listener RequestRegister" }, order);
        Assert.True(queue.LoggedIn);
    }

    [Fact]
    public void RequestsThatNeedALoginWaitForOneAndGoOutInOrder()
    {
        QueueExecutor queue = NewQueue();
        List<string> order = new List<string>();
        queue.QueueRequest(new MyGameDataRequest(), (MyGameDataResponse response, Error error) => order.Add("level " + response.LevelId));
        queue.QueueRequest(new RequestGetSettings(), (Settings response, Error error) => order.Add("settings"));
        // A second of frames with nobody logged in: both requests stay held, and GetRequestsOut
        // counts neither of them.
        Pump(queue, () => false, 1f);
        Assert.Empty(order);
        Assert.Equal(0, queue.GetRequestsOut());

        Register(queue, order);
        Pump(queue, () => order.Count == 3);
        // The held requests go out after the registration and are answered in the order queued;
        // level 1 is the LevelId the test server returns.
        Assert.Equal(new[] { "register 36", "level 1", "settings" }, order);
    }

    [Fact]
    public void AFailedConnectionIsRetriedLaterAndGivesUpAfterTheLimit()
    {
        // A free port with nothing listening makes every connection attempt fail.
        QueueExecutor queue = NewQueue("http://127.0.0.1:" + Host.FreePort() + "/");
        Error failure = null;
        queue.QueueRequest(new RequestRegister(), (ResponseLogin response, Error error) => failure = error, true, 2);
        float time = Pump(queue, () => failure != null, 30f);
        // Waits of 5 and 10 seconds, then the limit; each try itself takes a few frames.
        Assert.InRange(time, 15f, 18f);
        Assert.Equal(ConnectorErrorReason.ConnectionLost, ((ConnectorError)failure).Reason);
    }

    [Fact]
    public void ErrorAnswersReachTheReceiver()
    {
        QueueExecutor queue = NewQueue();
        Error error = null;
        // The test server knows no user with this id, so the login comes back as a ServerError
        // carrying its message, and LoggedIn stays false.
        queue.UserId = 999999;
        queue.QueueRequest(new RequestLogin(), (ResponseLogin response, Error answer) => error = answer);
        Pump(queue, () => error != null);
        Assert.Equal("unknown user", ((ServerError)error).ServerMessage);
        Assert.False(queue.LoggedIn);
    }

    [Fact]
    public void AnyAnswerResetsTheRetryWaitAndAForceUpgradeStopsTheQueue()
    {
        int port = Host.FreePort();
        string url = "http://127.0.0.1:" + port + "/";
        QueueExecutor queue = NewQueue(url);
        Error error = null;
        queue.QueueRequest(new UnknownRequest(), (Response response, Error answer) => error = answer);
        // Nothing listens yet: the first try fails and waits 5 s; the retry gets a 418.
        Pump(queue, () => false, 1f);
        using (HttpListener listener = Host.Listen(url, 418, "teapot"))
        {
            Pump(queue, () => error != null, 60f);
        }
        // A 418 is an answer, yet it is reported as a ConnectorError with InvalidHTTPStatusCode,
        // not as a ServerError.
        Assert.Equal(ConnectorErrorReason.InvalidHTTPStatusCode, ((ConnectorError)error).Reason);

        // After that answer the next failure waits 5 s again, not 10.
        error = null;
        queue.QueueRequest(new UnknownRequest(), (Response response, Error answer) => error = answer, true, 1);
        // The listener is gone again, so this try fails; 5 to 8 seconds means one 5 s wait plus
        // the frames of the tries, where a doubled wait would pass 10.
        Assert.InRange(Pump(queue, () => error != null, 20f), 5f, 8f);

        bool upgrade = false;
        queue.ForceUpgradeReceivedEvent += () => upgrade = true;
        error = null;
        // Every call here gets status 500 with the text force upgrade, which raises
        // ForceUpgradeReceivedEvent, sets Stop and hands the receiver a ServerError with that
        // text.
        using (HttpListener listener = Host.Listen(url, 500, "force upgrade"))
        {
            queue.QueueRequest(new UnknownRequest(), (Response response, Error answer) => error = answer);
            queue.QueueRequest(new UnknownRequest());
            Pump(queue, () => error != null, 60f);
        }
        Assert.True(upgrade);
        Assert.True(queue.Stop);
        Assert.Equal("force upgrade", ((ServerError)error).ServerMessage);
        Assert.Equal(1, queue.GetRequestsOut());
    }

    [Fact]
    public void NothingStartsWhileTheInternetIsNotReachable()
    {
        QueueExecutor queue = NewQueue();
        // Reachability is global state, so the finally block restores it even when an assertion
        // fails, and later tests see a connected device.
        Application.internetReachability = NetworkReachability.NotReachable;
        try
        {
            Register(queue);
            Pump(queue, () => false, 1f);
            // The registration is counted but does not start while unreachable; once reachability
            // is restored the same queued request logs in.
            Assert.Equal(1, queue.GetRequestsOut());
        }
        finally
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        Pump(queue, () => queue.LoggedIn);
        Assert.True(queue.LoggedIn);
    }

    [Fact]
    public void APersistedRequestIsKeptUntilAnsweredAndSentAgainByANewExecutor()
    {
        QueueExecutor queue = NewQueue();
        queue.QueueRequest(new RequestRegisterCustomEvent() { name = "keptEvent" });
        // The request is written to PlayerPrefs as soon as it is queued, before any frame sends
        // it.
        Assert.Contains("keptEvent", PlayerPrefs.GetString("persisted_requests"));

        // Built directly rather than through NewQueue, which would clear PlayerPrefs and with them
        // the stored request.
        QueueExecutor next = new QueueExecutor(Host.Server.Url, GameScene.ApplicationKey, new PlayerPrefsPersistence(), new HttpExecutor(), Host.SharedKey);
        string output = Host.Output(() =>
        {
            next.QueuePersistedRequests();
            Pump(next, () => !PlayerPrefs.GetString("persisted_requests").Contains("keptEvent"));
        });
        Assert.Contains("[Davinci server] customEvent keptEvent", output);
        Assert.DoesNotContain("keptEvent", PlayerPrefs.GetString("persisted_requests"));
    }

    [Fact]
    public void TheOnlinePresenceIsSentOnlyOnceLoggedIn()
    {
        QueueExecutor queue = NewQueue();
        int sent = 0;
        queue.ListenToRequests((type, response) => sent++, typeof(RequestUpdateOnlinePresence));
        // Sent before anyone is logged in; across this and the later update only one
        // RequestUpdateOnlinePresence is answered, and the kept status is the later one, 3.
        queue.UpdateApplicationActivity(new ApplicationActivityStatus() { ActivityId = 2 }, true);

        Register(queue);
        Pump(queue, () => queue.LoggedIn);
        queue.UpdateApplicationActivity(new ApplicationActivityStatus() { ActivityId = 3 }, true);
        // Answers come in queue order: once the settings are in, every request queued before is.
        bool settled = false;
        queue.QueueRequest(new RequestGetSettings(), (Settings settings, Error error) => settled = true);
        Pump(queue, () => settled);
        Assert.Equal(1, sent);
        Assert.Equal(3, queue.ApplicationActivityStatus.ActivityId);
    }

    [Fact]
    public void TrackVarsKeepOneValueAKeyInInvariantTextAndTheRequestsOwnValueWins()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // German formatting writes 2.5 as 2,5, so the asserted 2.5, 0.5, 1.5 and 7.25 show the
        // values are written as invariant text.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            RequestRegisterCustomEvent request = new RequestRegisterCustomEvent();
            // Setting a again replaces the earlier value and moves the key after b, giving b=2.5
            // then a=True.
            request.TrackVar("a", "1").TrackVar("b", 2.5m).TrackVar("a", true);
            TrackVars vars = TrackVars.Create();
            vars.Add("c", 0.5m);
            request.TrackVars(vars);
            request.AddTrackVarsFromDictionary(new Dictionary<string, object> { { "d", 1.5 }, { "e", null } });
            // This global var does not override the request's own key: a stays True, while the new
            // key f is appended.
            request.AddGlobalTrackVar(new GlobalTrackVar() { Key = "a", Value = "global" });
            request.AddGlobalTrackVar(new GlobalTrackVar() { Key = "f", Value = 7.25 });
            string[] tracks = request.tracks.ConvertAll(track => track.key + "=" + track.value).ToArray();
            Assert.Equal(new[] { "b=2.5", "a=True", "c=0.5", "d=1.5", "e=", "f=7.25" }, tracks);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    private class CachedAnswer : CachedResponse
    {
        public override object CacheIdentifier
        {
            get { return cacheKey; }
        }
    }

    private class CacheableQuestion : CacheableRequest<CachedAnswer>
    {
    }

    [Fact]
    public void CacheKeysAreCopiedFromACachedAnswerAndOnlyCacheOkIsOk()
    {
        CachedAnswer answer = new CachedAnswer() { cacheKey = "key", cacheTimestamp = "12" };
        CacheableQuestion question = new CacheableQuestion();
        // CopyCacheKeys returns the request, so calls chain; copying from null leaves the keys
        // taken from the answer unchanged.
        question.CopyCacheKeys(answer).CopyCacheKeys(null);
        Assert.Equal("key", question.cacheKey);
        Assert.Equal("12", question.cacheTimestamp);

        Assert.False(answer.IsCacheOk());
        answer.status = "CACHE_OK";
        Assert.True(answer.IsCacheOk());
    }
}
