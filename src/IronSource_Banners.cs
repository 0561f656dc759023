/*
 * Initialises the IronSource SDK for the banner ad unit and subscribes handlers to six banner
 * events. Each handler only writes a debug log line. Each call to Initialise adds the handlers
 * again, so a second call makes every event log twice.
 */
using UnityEngine;
using UnityEngine.UI;

public class IronSource_Banners : MonoBehaviour

{
  
  public void Initialise(string appKey)
  {
		IronSource.Agent.init(appKey, IronSourceAdUnits.BANNER);
		
		//Add Banner Events
		IronSourceEvents.onBannerAdLoadedEvent += BannerAdLoadedEvent;
		IronSourceEvents.onBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
		IronSourceEvents.onBannerAdClickedEvent += BannerAdClickedEvent;
		IronSourceEvents.onBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
		IronSourceEvents.onBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
		IronSourceEvents.onBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;  
  }

	//Banner Events
	void BannerAdLoadedEvent()
	{
        Debug.Log("Banner Loaded");
	}
	void BannerAdLoadFailedEvent (IronSourceError error)
	{
		Debug.Log("Banner Failed to load" + error.getDescription ());
	}
	void BannerAdClickedEvent()
	{
		Debug.Log("Banner clicked");
	}
	void BannerAdScreenPresentedEvent()
	{
		Debug.Log("Banner presented");
	}
	void BannerAdScreenDismissedEvent()
	{
		Debug.Log("Banner dismissed");
	}
	void BannerAdLeftApplicationEvent()
	{
		Debug.Log("Banner left application");
	}

}
