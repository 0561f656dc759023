/*
 * Plays whole game scenes against the test server and checks what the Spitfire layer adds on top
 * of the queue. It covers registering on a first start, logging a stored user back in, fetching
 * and keeping game data, and following server answers with promises. It also covers reporting
 * script exceptions and fanning analytics events out to each service. Host.Output captures the
 * lines each service logs, and the tests search them for what was sent.
 */
using System;
using System.Collections.Generic;
using DavinciConnector;
using SpitfireApi;
using UnityEngine;
using Xunit;

public class SpitfireTests
{
    [Fact]
    public void AFirstStartRegistersAfterTheTermsAndThenSendsTheHeldAppStart()
    {
        string output = Host.Output(() =>
        {
            GameScene scene = Host.NewGame();
            // Within 2.9 seconds of play nobody is logged in yet; registration happens later, and
            // the held AppStart event goes out after it.
            scene.Play(2.9f);
            Assert.False(Spitfire.Instance.QueueExecutor.LoggedIn);
            Assert.Null(Spitfire.Instance.Player);
            Host.PlayUntilSent(scene);
        });
        Assert.True(Spitfire.Instance.Player.userId > 0);
        Assert.Contains("[Davinci server] event AppStart", output);
    }

    [Fact]
    public void AfterLoginTheGameDataIsFetchedKeptAndShown()
    {
        GameScene scene = Host.NewGame();
        Assert.Equal("0", Host.Text(scene, "ServerLevelText"));
        // The level text shows 0 until the fetched game data arrives with LevelId 1, which is also
        // kept in persistence under MyGameData.
        Host.PlayUntil(scene, () => Host.Text(scene, "ServerLevelText") == "1");
        Assert.Equal(1, Spitfire.Instance.Persistence.Get<MyGameDataResponse>("MyGameData", null).LevelId);
    }

    [Fact]
    public void ASecondStartLogsTheStoredUserInWithoutRegistering()
    {
        Host.LoggedIn();
        long userId = Spitfire.Instance.Player.userId;
        // Subscribed before the first frame, which is where a registration would be asked for.
        GameScene scene = GameScene.Load(Host.Server.Url);
        bool registrationRequired = false;
        Spitfire.Instance.User.OnRegistrationRequired += () => registrationRequired = true;
        Host.PlayUntil(scene, () => Spitfire.Instance.QueueExecutor.LoggedIn);
        // The stored user logs in again with the same id, and no registration is asked for.
        Assert.Equal(userId, Spitfire.Instance.Player.userId);
        Assert.False(registrationRequired);
    }

    [Fact]
    public void TheSettingsButtonSendsItsRequestAndThePromiseFollowsTheServersAnswer()
    {
        GameScene scene = Host.LoggedIn();
        List<Response> answers = new List<Response>();
        Spitfire.Instance.QueueExecutor.ListenToRequests((type, response) => answers.Add(response), typeof(RequestGetSettings));
        Assert.Null(scene.Tap("SettingsButton"));
        Settings settings = null;
        // The button's request and this promise's request both reach the listener; the promise
        // resolves with the very Settings object of the second answer.
        Spitfire.Instance.Common.GetSettings().Done(answer => settings = answer);
        Host.PlayUntil(scene, () => answers.Count == 2);
        Assert.Same(answers[1], settings);

        // An error answer rejects it with the server's message; the stored user's login fails
        // there too, so the session is given here.
        string url = "http://127.0.0.1:" + Host.FreePort() + "/";
        using (Host.Listen(url, 500, "no settings"))
        {
            scene = GameScene.Load(url);
            Spitfire.Instance.QueueExecutor.Session = "session";
            Exception rejection = null;
            Spitfire.Instance.Common.GetSettings().Catch(error => rejection = error);
            Host.PlayUntil(scene, () => rejection != null);
            // The rejection's message is the body of the 500 answer.
            Assert.Equal("no settings", rejection.Message);
        }
    }

    private class Thrower : MonoBehaviour
    {
        private void Update()
        {
            // Destroying itself first makes the exception happen in one frame only.
            Destroy(this);
            throw new InvalidOperationException("boom, with\na line break");
        }
    }

    [Fact]
    public void AnExceptionInAScriptReachesTheServerAsAGuiError()
    {
        GameScene scene = Host.LoggedIn();
        string output = Host.Output(() =>
        {
            new GameObject("Thrower").AddComponent<Thrower>();
            scene.Play(0.1f);
            Host.PlayUntilSent(scene);
        });
        // The reported message has its comma turned into a period and its line break into a space.
        Assert.Contains("[Davinci server] event GuiError: InvalidOperationException: boom. with a line break", output);
    }

    [Fact]
    public void AnalyticsEventsReachEveryService()
    {
        GameScene scene = Host.LoggedIn();
        string output = Host.Output(() =>
        {
            AnalyticsManager analytics = AnalyticsManager.Instance;
            // Each call is checked below against several services, for example PurchaseIAP
            // reaching Facebook as LogPurchase and the Davinci server as purchaseIAP with product,
            // price and currency.
            analytics.LevelUp(3);
            analytics.WatchedVideo();
            analytics.PurchaseIAP("coins", 1.99m, "USD");
            analytics.AdBanner(true);
            analytics.AdInterstitial(false);
            analytics.AdRewardedVideo(false);
            Host.PlayUntilSent(scene);
        });
        Assert.Contains("[Unity Analytics] CustomEvent startLevel level=3", output);
        Assert.Contains("[Unity Analytics] CustomEvent watchedVideo level=1", output);
        Assert.Contains("[Adjust] trackEvent 36gzj5", output);
        Assert.Contains("[Facebook] LogPurchase 1.99 USD purchase_id=coins", output);
        Assert.Contains("[Davinci server] customEvent startLevel level=3", output);
        Assert.Contains("[Davinci server] customEvent continueUsed level=1", output);
        Assert.Contains("[Davinci server] customEvent purchaseIAP productId=coins price=1.99 currencyCode=USD", output);
        // AdBanner(true) is reported as clicked, while false for the interstitial and the rewarded
        // video is reported as view.
        Assert.Contains("[Davinci server] customEvent ShowAd ad_info=clicked ad_class=banners generated_rev=True", output);
        Assert.Contains("[Davinci server] customEvent ShowAd ad_info=view ad_class=interstitials generated_rev=True", output);
        Assert.Contains("[Davinci server] customEvent ShowAd ad_info=view ad_class=videos generated_rev=True", output);
    }

    [Fact]
    public void ACurrencyIsFoundByItsId()
    {
        SpitfireConfig.CurrencyId first = (SpitfireConfig.CurrencyId)1;
        List<SpitfireConfig.Currency> currencies = new List<SpitfireConfig.Currency> { new SpitfireConfig.Currency { Id = first } };
        // Contains is given a CurrencyId, not a Currency, and matches a currency by its Id.
        Assert.True(currencies.Contains(first));
        Assert.False(currencies.Contains((SpitfireConfig.CurrencyId)2));
    }
}
