// Stand-in for the ironSource ad SDK: no ad network is reached. Each call that would leave the
// device writes one line to standard output, and the ad events follow the order the service
// raises them in.
using System;

public class IronSource
{
    private static readonly IronSource agent = new IronSource();

    private bool interstitialReady;
    private bool rewardedVideoAvailable;

    /// <summary>
    /// Set by a test: the next showRewardedVideo fails to show.
    /// </summary>
    public bool failNextRewardedVideoShow;

    public static IronSource Agent
    {
        get { return agent; }
    }

    private static void Send(string what)
    {
        Console.WriteLine("[ironSource] " + what);
    }

    /// <summary>
    /// Rewarded video becomes available and its event fires inside this call; the real SDK reports
    /// availability later, once ads load from the network.
    /// </summary>
    public void init(string appKey, string adUnit)
    {
        Send("init " + adUnit + " appKey=" + appKey);
        if (adUnit == IronSourceAdUnits.REWARDED_VIDEO && !rewardedVideoAvailable)
        {
            rewardedVideoAvailable = true;
            IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAvailabilityChangedEvent, true);
        }
    }

    public void validateIntegration()
    {
        Send("validateIntegration");
    }

    public void onApplicationPause(bool isPaused)
    {
        Send("onApplicationPause " + isPaused);
    }

    public void loadBanner(IronSourceBannerSize size, IronSourceBannerPosition position)
    {
        Send("loadBanner " + size.Description + " " + position);
        IronSourceEvents.Raise(IronSourceEvents.onBannerAdLoadedEvent);
    }

    public void displayBanner()
    {
        Send("displayBanner");
    }

    public void destroyBanner()
    {
        Send("destroyBanner");
    }

    /// <summary>
    /// Ready at once, with the event raised inside the call; the real SDK loads over the network
    /// and raises it later.
    /// </summary>
    public void loadInterstitial()
    {
        Send("loadInterstitial");
        interstitialReady = true;
        IronSourceEvents.Raise(IronSourceEvents.onInterstitialAdReadyEvent);
    }

    public bool isInterstitialReady()
    {
        return interstitialReady;
    }

    /// <summary>
    /// The opened, succeeded and closed events all fire inside this call; with the real SDK they
    /// follow the ad's display over time.
    /// </summary>
    public void showInterstitial()
    {
        Send("showInterstitial");
        if (!interstitialReady)
        {
            IronSourceEvents.Raise(IronSourceEvents.onInterstitialAdShowFailedEvent, new IronSourceError(509, "No ads to show"));
            return;
        }
        interstitialReady = false;
        IronSourceEvents.Raise(IronSourceEvents.onInterstitialAdOpenedEvent);
        IronSourceEvents.Raise(IronSourceEvents.onInterstitialAdShowSucceededEvent);
        IronSourceEvents.Raise(IronSourceEvents.onInterstitialAdClosedEvent);
    }

    public bool isRewardedVideoAvailable()
    {
        return rewardedVideoAvailable;
    }

    /// <summary>
    /// Every rewarded event, the reward included, fires before this returns; the real SDK raises
    /// them as the video plays and closes.
    /// </summary>
    public void showRewardedVideo()
    {
        Send("showRewardedVideo");
        if (failNextRewardedVideoShow || !rewardedVideoAvailable)
        {
            failNextRewardedVideoShow = false;
            IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAdShowFailedEvent, new IronSourceError(509, "Show failed"));
            return;
        }
        IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAdOpenedEvent);
        IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAdStartedEvent);
        IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAdEndedEvent);
        IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAdRewardedEvent, new IronSourcePlacement("DefaultRewardedVideo"));
        IronSourceEvents.Raise(IronSourceEvents.onRewardedVideoAdClosedEvent);
    }
}

public static class IronSourceEvents
{
    public static Action onBannerAdLoadedEvent;
    public static Action<IronSourceError> onBannerAdLoadFailedEvent;
    public static Action onBannerAdClickedEvent;
    public static Action onBannerAdScreenPresentedEvent;
    public static Action onBannerAdScreenDismissedEvent;
    public static Action onBannerAdLeftApplicationEvent;

    public static Action onInterstitialAdReadyEvent;
    public static Action<IronSourceError> onInterstitialAdLoadFailedEvent;
    public static Action onInterstitialAdShowSucceededEvent;
    public static Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static Action onInterstitialAdClickedEvent;
    public static Action onInterstitialAdOpenedEvent;
    public static Action onInterstitialAdClosedEvent;

    public static Action onRewardedVideoAdOpenedEvent;
    public static Action onRewardedVideoAdClosedEvent;
    public static Action<bool> onRewardedVideoAvailabilityChangedEvent;
    public static Action onRewardedVideoAdStartedEvent;
    public static Action onRewardedVideoAdEndedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static Action<IronSourcePlacement> onRewardedVideoAdClickedEvent;

    internal static void Raise(Action handlers)
    {
        if (handlers != null)
        {
            handlers();
        }
    }

    internal static void Raise<T>(Action<T> handlers, T argument)
    {
        if (handlers != null)
        {
            handlers(argument);
        }
    }
}

public static class IronSourceAdUnits
{
    public const string REWARDED_VIDEO = "rewardedvideo";
    public const string INTERSTITIAL = "interstitial";
    public const string BANNER = "banner";
}

public class IronSourceBannerSize
{
    public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");

    public string Description { get; private set; }

    private IronSourceBannerSize(string description)
    {
        Description = description;
    }
}

public enum IronSourceBannerPosition
{
    BOTTOM
}

public class IronSourceError
{
    private readonly int code;
    private readonly string description;

    public IronSourceError(int code, string description)
    {
        this.code = code;
        this.description = description;
    }

    public string getDescription()
    {
        return description + " (" + code + ")";
    }
}

public class IronSourcePlacement
{
    private readonly string placementName;

    public IronSourcePlacement(string placementName)
    {
        this.placementName = placementName;
    }
}
