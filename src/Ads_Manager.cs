/*
 * Wraps IronSource.Agent calls for banners, interstitials and rewarded videos behind a no-ads
 * flag, and relays rewarded-video results to listeners through a static callback.
 */
using UnityEngine.Events;

using UnityEngine;
using ZalviZo;


public class Ads_Manager : Singleton<Ads_Manager>
{
	public static System.Action<bool> RewardedVideoShown;

	//is no ads in game
	public bool IsNoAds { get; private set; }

	/// <summary>
	/// The banner is destroyed only on the first call, and the flag stays set for the object's
	/// lifetime.
	/// </summary>
	public void SetNoAds() {
        if (!IsNoAds) {
			IsNoAds = true;
			IronSource.Agent.destroyBanner();
        }
        
    }

	public void Initialise(){
		NewInterstitial();
		Debug.Log("---------------VALIDATING INTEGRATION-------------");
	}

	/// <summary>
	/// No-ads is not checked here, unlike in ShowBanner.
	/// </summary>
	public void NewBanner()
	{
		IronSource.Agent.loadBanner(IronSourceBannerSize.BANNER, IronSourceBannerPosition.BOTTOM);
		IronSource.Agent.displayBanner();
	}


	public void NewInterstitial()
	{
		if (!IsNoAds)
		{
			IronSource.Agent.loadInterstitial();
		}

	}

	public bool IsInterstitialLoaded(){
		return IronSource.Agent.isInterstitialReady();
	}
	
	public void ShowInterstitial()
	{ 
        Debug.Log("Showing interstitial");
		if (!IsNoAds)
		{
            Debug.Log("No ads is false");
			IronSource.Agent.showInterstitial();
		}
		// Requests the next interstitial after each show, and NewInterstitial skips the load once
		// no-ads is set.
		NewInterstitial();
	}

	public void ShowBanner()
	{
		if (!IsNoAds)
		{
			IronSource.Agent.displayBanner();
		}
	}

	public bool IsRewardedVideoLoaded(){
		return IronSource.Agent.isRewardedVideoAvailable();
	}

	public void ShowContinueVideo()
	{
		
		// When no video is available, nothing is shown and RewardedVideoShown is not raised.
		if (IronSource.Agent.isRewardedVideoAvailable())
            IronSource.Agent.showRewardedVideo();
	}

	public void RewardVideoEnded(bool wasCompleted)
	{
		// Listeners receive whether the video was watched to the end.
		if (RewardedVideoShown != null)
            RewardedVideoShown(wasCompleted);
	}


	
}
