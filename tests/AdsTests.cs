using System.Collections.Generic;
using Xunit;

public class AdsTests
{
    [Fact]
    public void ARewardedVideoReportsWhetherItWasWatched()
    {
        Host.NewGame();
        List<bool> shown = new List<bool>();
        Ads_Manager.RewardedVideoShown += wasCompleted => shown.Add(wasCompleted);

        Ads_Manager.Instance.ShowContinueVideo();
        IronSource.Agent.failNextRewardedVideoShow = true;
        Ads_Manager.Instance.ShowContinueVideo();
        Assert.Equal(new[] { true, false }, shown);
    }

    [Fact]
    public void NoInterstitialIsShownOrLoadedAfterSetNoAds()
    {
        Host.NewGame();
        Ads_Manager ads = Ads_Manager.Instance;
        Assert.True(ads.IsInterstitialLoaded());
        string output = Host.Output(() =>
        {
            ads.NewBanner();
            ads.ShowInterstitial();
        });
        Assert.Contains("[ironSource] displayBanner", output);
        Assert.Contains("[ironSource] showInterstitial", output);
        Assert.Contains("[ironSource] loadInterstitial", output);

        output = Host.Output(() =>
        {
            ads.SetNoAds();
            ads.ShowInterstitial();
            ads.ShowBanner();
        });
        Assert.Equal("[ironSource] destroyBanner", output.Trim());
    }
}
