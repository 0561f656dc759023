/*
 * Initialises IronSource for rewarded video and turns its callbacks into a single result for
 * Manager.RewardVideoEnded, reached through the static import of Ads. isCompleted is cleared when
 * a video opens, set by the reward callback and read on close, so the result is true only if the
 * rewarded event arrives before the close event. A failed show reports false at once.
 */
using UnityEngine;
using UnityEngine.UI;
using static Ads;

public class IronSource_Rewarded : MonoBehaviour
{
  /// <summary>
  /// Records whether the reward callback has fired for the video currently showing.
  /// </summary>
  private bool isCompleted = false;

  public void Initialise(string appKey)
  {
		IronSource.Agent.init(appKey, IronSourceAdUnits.REWARDED_VIDEO);
		
    //Add Rewarded Video Events
		IronSourceEvents.onRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
		IronSourceEvents.onRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;
		IronSourceEvents.onRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
		IronSourceEvents.onRewardedVideoAdStartedEvent += RewardedVideoAdStartedEvent;
		IronSourceEvents.onRewardedVideoAdEndedEvent += RewardedVideoAdEndedEvent;
		IronSourceEvents.onRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
		IronSourceEvents.onRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
		IronSourceEvents.onRewardedVideoAdClickedEvent += IronSourceEvents_OnRewardedVideoAdClickedEvent;
  }
  
	//RewardedVideo Events
	void RewardedVideoAdOpenedEvent()
	{
    isCompleted = false;
		Debug.Log("Rewarded Video Opened");
	}
	void RewardedVideoAdClosedEvent()
	{
    Manager.RewardVideoEnded(isCompleted);
    Debug.Log("Rewarded Video Closed");
	}
	void RewardedVideoAvailabilityChangedEvent(bool available)
	{
		Debug.Log("Rewarded Video Availability Changed");
	}
	void RewardedVideoAdStartedEvent ()
	{
		Debug.Log("Rewarded Video Started");
	}
	void RewardedVideoAdEndedEvent ()
	{
		Debug.Log("Rewarded Video Ended");
	}
	void RewardedVideoAdRewardedEvent (IronSourcePlacement placement)
	{
    isCompleted = true;
		Debug.Log("Rewarded Video Completed");
	}
	void RewardedVideoAdShowFailedEvent (IronSourceError error)
	{
    // Reports false directly instead of waiting for a close event.
    isCompleted = false;
    Manager.RewardVideoEnded(false);
    Debug.Log("Rewarded Video Failed To Show" + error.getDescription());
	}
  void IronSourceEvents_OnRewardedVideoAdClickedEvent(IronSourcePlacement placement)
  {
   
  }
}
