/*
 * Pays the player for time away: on pause it saves the current time in PlayerPrefs, and on resume
 * it turns the minutes since then into earnings and shows a popup. PopupClosed either pays at once
 * or asks Ads_Manager for a rewarded video and pays double if the video succeeds.
 */
using UnityEngine;
using ZalviZo;
using UnityEngine.UI;
using System;

public class OfflineManager : MonoBehaviour {

  public GameObject offlineEarningsPopup;
  public Text earningsText;
  public Text windowRewardText;
  int earnings;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

  private void OnApplicationPause(bool pause)
  {
    if(pause)
    {
      PlayerPrefs.SetString("PAUSED_DATE", DateTime.Now.ToString());
    }
    
    
    else
    {
      // With no saved time the default is now, so no time has passed and nothing is paid.
      DateTime timeSinceQuit = DateTime.Parse(PlayerPrefs.GetString("PAUSED_DATE", DateTime.Now.ToString()));
      if((DateTime.Now - timeSinceQuit).TotalMinutes >= 1f)
      {
        // 20 per whole minute, capped at 10000 times the saved level. Example: 30 minutes at level
        // 2 gives 600, while 2000 minutes gives 40000, capped to 20000.
        earnings = Mathf.Clamp( Mathf.RoundToInt((int)((DateTime.Now - timeSinceQuit).TotalMinutes)) * 20, 0, 10000 * StatTracker.GetStat<int>(trackedStat.currentLevel, 1));

        if(earnings > 10)
        {
          earningsText.text = earnings.ToString();
          offlineEarningsPopup.SetActive(true);
        }
      }
    }
  }


  public void PopupClosed( bool doubled )
  {
    if(!doubled)
    {
      Singleton<MoneyManager>.Instance.ModifyMoney(earnings);
      offlineEarningsPopup.SetActive(false);
    }
    else
    {
      Ads_Manager.RewardedVideoShown += Ads_Manager_RewardedVideoShown;
      Singleton<Ads_Manager>.Instance.ShowContinueVideo();
    }
  }


    void Ads_Manager_RewardedVideoShown(bool success)
  {
      Ads_Manager.RewardedVideoShown -= Ads_Manager_RewardedVideoShown;
    if(success)
    {
      Singleton<MoneyManager>.Instance.ModifyMoney(earnings * 2);
      offlineEarningsPopup.SetActive(false);
    }
  }

}
