/*
 * Initialises the IronSource SDK for the interstitial ad unit and hooks seven interstitial events,
 * from ready and load failure through opened, clicked, show success or failure, and closed. Every
 * handler only writes a log line; this class neither shows nor reloads an ad.
 */
using UnityEngine;
using UnityEngine.UI;

public class IronSource_Interstitials : MonoBehaviour
{
	public void Initialise(string appKey)
	{
		// Each call adds the handlers again, so calling Initialise twice makes every event log
		// twice.
		IronSource.Agent.init(appKey, IronSourceAdUnits.INTERSTITIAL);
		
		//Add Interstitial Events
		IronSourceEvents.onInterstitialAdReadyEvent += InterstitialAdReadyEvent;
		IronSourceEvents.onInterstitialAdLoadFailedEvent += InterstitialAdLoadFailedEvent;
		IronSourceEvents.onInterstitialAdShowSucceededEvent += InterstitialAdShowSucceededEvent;
		IronSourceEvents.onInterstitialAdShowFailedEvent += InterstitialAdShowFailedEvent;
		IronSourceEvents.onInterstitialAdClickedEvent += InterstitialAdClickedEvent;
		IronSourceEvents.onInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
		IronSourceEvents.onInterstitialAdClosedEvent += InterstitialAdClosedEvent;
	}
	
	void InterstitialAdLoadFailedEvent (IronSourceError error)
	{
		Debug.Log("Failed To Load" + error.getDescription());
	}
	void InterstitialAdShowSucceededEvent()
	{
		Debug.Log("Interstial Ad Show Succeeded");
	}
	void InterstitialAdShowFailedEvent(IronSourceError error)
	{
		Debug.Log("Interstial Ad Show Failed: " + error.getDescription());
	}
	void InterstitialAdClickedEvent()
	{
		Debug.Log("Interstial Ad Clicked");
	}
	void InterstitialAdClosedEvent()
	{
		Debug.Log("Interstial Ad Closed");
	}
	void InterstitialAdReadyEvent()
	{
		Debug.Log("Interstial Ad Ready");
	}
	void InterstitialAdOpenedEvent()
	{
		Debug.Log("Interstial Ad Opened");
	}
}
