/*
 * Sends gameplay, purchase and ad events to several analytics back ends: Unity Analytics, the
 * Facebook SDK, Adjust and the Spitfire Davinci event logger. Each public method builds its own
 * payload and fires its events right away, and the methods share no state. Other managers reach it
 * through the Singleton base, as ProgressManager does with Singleton<AnalyticsManager>.Instance.
 * Start keeps the object across scene loads and logs an app-start event.
 */
using UnityEngine;
using ZalviZo;
using System.Collections.Generic;
using UnityEngine.Analytics;
using Facebook.Unity;
using SpitfireApi;
using com.adjust.sdk;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
  private void Awake()
  {

  }

  void Start()
  {
    DontDestroyOnLoad(this);

    Spitfire.Instance.DavinciEvents.LogEvent(DavinciEventType.AppStart, string.Empty, string.Empty, string.Empty);
  }

  public void StartLevel()
  {
    int level = 1;
    // The level sent here is always 1, whatever the player's progress; it goes to Unity Analytics
    // as a number and to Davinci as a string.
    UnityEngine.Analytics.Analytics.CustomEvent("startLevel", new Dictionary<string, object>
        {
            { "level", level}
        });

    var vars = DavinciConnector.TrackVars.Create();
    vars.Add("level", level.ToString());

    Spitfire.Instance.DavinciEvents.LogCustomEvent("startLevel", vars);
  }


  /// <summary>
  /// Uses the "startLevel" event name for both back ends, so a level-up is logged under the same
  /// name as StartLevel and differs only in the level value.
  /// </summary>
  public void LevelUp(int currentLevel)
  {
    UnityEngine.Analytics.Analytics.CustomEvent("startLevel", new Dictionary<string, object>
        {
            { "level", currentLevel}
        });

    var vars = DavinciConnector.TrackVars.Create();
    vars.Add("level", currentLevel.ToString());

    Spitfire.Instance.DavinciEvents.LogCustomEvent("startLevel", vars);
  }

  /// <summary>
  /// Unity Analytics gets "watchedVideo" and Davinci gets "continueUsed", both with level 1, and
  /// Adjust receives an event identified by a fixed token.
  /// </summary>
  public void WatchedVideo()
  {
    int level = 1;
    UnityEngine.Analytics.Analytics.CustomEvent("watchedVideo", new Dictionary<string, object>
        {
            { "level", level}
        });
        
    var vars = DavinciConnector.TrackVars.Create();
    vars.Add("level", level.ToString());

    Spitfire.Instance.DavinciEvents.LogCustomEvent("continueUsed", vars);

	  AdjustEvent adjustEvent = new AdjustEvent ("36gzj5");
	  // Track event
	  Adjust.trackEvent (adjustEvent);
  }

  /// <summary>
  /// The same purchase goes to three back ends: Unity Analytics as a transaction, Facebook as a
  /// purchase with the decimal price cast to float, and Davinci with product id, price and
  /// currency.
  /// </summary>
  public void PurchaseIAP(string id, decimal price, string currencyCode)
  {
    UnityEngine.Analytics.Analytics.Transaction(id, price, currencyCode);
    var param = new Dictionary<string ,object>();
         param["purchase_id"] = id;
         FB.LogPurchase((float)price, currencyCode, param);
         
    var vars = DavinciConnector.TrackVars.Create();
    vars.Add("productId", id);
    vars.Add("price", price);
    vars.Add("currencyCode", currencyCode);

    Spitfire.Instance.DavinciEvents.LogCustomEvent("purchaseIAP", vars);
  }
  
  /// <summary>
  /// The three ad methods share the "ShowAd" event name and differ only in ad_class; wasClicked
  /// selects "clicked" over "view", and generated_rev is always sent as true.
  /// </summary>
  public void AdBanner(bool wasClicked)
  {
    string adInfo = wasClicked ? "clicked" : "view";
    
     var vars = DavinciConnector.TrackVars.Create();
     vars.Add("ad_info", adInfo);
     vars.Add("ad_class", "banners");
     vars.Add("generated_rev", true);
     
     Spitfire.Instance.DavinciEvents.LogCustomEvent("ShowAd", vars);
  }
  
  public void AdInterstitial(bool wasClicked)
  {
    string adInfo = wasClicked ? "clicked" : "view";
    
     var vars = DavinciConnector.TrackVars.Create();
     vars.Add("ad_info", adInfo);
     vars.Add("ad_class", "interstitials");
     vars.Add("generated_rev", true);
     
     Spitfire.Instance.DavinciEvents.LogCustomEvent("ShowAd", vars);
  }

  public void AdRewardedVideo(bool wasClicked)
  {
    string adInfo = wasClicked ? "clicked" : "view";
    
     var vars = DavinciConnector.TrackVars.Create();
     vars.Add("ad_info", adInfo);
     vars.Add("ad_class", "videos");
     vars.Add("generated_rev", true);
     
     Spitfire.Instance.DavinciEvents.LogCustomEvent("ShowAd", vars);
  }
}
