/*
 * Bootstraps the IronSource SDK at Awake, locating the scene's Ads_Manager and initialising
 * banner, interstitial and rewarded wrappers with one app key, and forwards application pause
 * state to the SDK.
 */
using UnityEngine;

using UnityEngine.Events;


public class Ads : MonoBehaviour
{
	[SerializeField] string androidAppKey;
	[SerializeField] string iosAppKey;

	private string appKey;

	public static Ads_Manager Manager;

	private IronSource_Banners Banners;
	private IronSource_Interstitials Interstitials;
	private IronSource_Rewarded Rewarded;



	private void Awake()
	{
		Manager = (Ads_Manager)FindObjectOfType(typeof(Ads_Manager));

		// The app key is always taken from androidAppKey, whatever the platform.
		appKey = androidAppKey;
		
		Banners = new IronSource_Banners();
		Banners.Initialise(appKey);

		Interstitials = new IronSource_Interstitials();
		Interstitials.Initialise(appKey);

		Rewarded = new IronSource_Rewarded();
		Rewarded.Initialise(appKey);

	}

	void OnApplicationPause(bool pause)
	{
		IronSource.Agent.onApplicationPause(pause);
	}


}
