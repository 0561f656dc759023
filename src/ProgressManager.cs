/*
 * Tracks level progress in completed windows: each WindowFinished adds one, saves it through
 * StatTracker and animates a progress bar, and a level-up button appears once the count reaches
 * the target. LevelUp, called from that button, raises the level, resets the count, grows the
 * target by a step that widens with level, and opens a reward popup. Closing the popup pays 1000
 * times the level, or twice that after a successful rewarded video, and only then broadcasts
 * levelUp to listeners such as MoneyManager.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using ZalviZo;
using System;

public class ProgressManager : MonoBehaviour
{

  public static Action<int> levelUp;

  int completedWindows = 0;
  /// <summary>
  /// The count needed within the current level: completedWindows resets to 0 on each level-up while
  /// this target keeps growing.
  /// </summary>
  int windowsToNextLevel = 2;
  int windowIncrement = 2;
  int currentLevel = 1;


  public Image progressMetre;
  public GameObject levelUpButton;

  public Text ratioText;
  public Text currentLevelMetreText;
  public Text nextLevelMetreText;
  public Text currentLevelText;


  public GameObject levelUpPopup;
  public Text levelUpPopupLevelText;
  public Text levelUpPopupWindowRewardText;
  public Text levelUpPopupCollectText;
  public Text levelUpPopupDoubleText;

  void Start()
  {
    GameManager.StateChanged += GameManager_StateChanged;
    levelUpButton.SetActive(false);

    currentLevel = StatTracker.GetStat<int>(trackedStat.currentLevel, 1);
    completedWindows = StatTracker.GetStat<int>(trackedStat.windowsCompletedThisLevel, 0);
    windowsToNextLevel = StatTracker.GetStat<int>(trackedStat.windowsToNextLevel, 2);
    windowIncrement = StatTracker.GetStat<int>(trackedStat.currentWindowIncrement, 2);

    UpdateUI();

    // Shows the level-up button again if the target was already reached when the player last left.
    if(completedWindows >= windowsToNextLevel)
    {
      levelUpButton.SetActive(true);
      currentLevelText.text = "LEVEL UP";
    }
  }

  void UpdateUI()
  {
    // Restarting the coroutine leaves only the newest metre animation running.
    StopAllCoroutines();
    StartCoroutine(LerpMetreCR());

    currentLevelText.text = "LEVEL " + currentLevel.ToString();
    ratioText.text = completedWindows.ToString() + "/" + windowsToNextLevel.ToString();
    currentLevelMetreText.text = currentLevel.ToString();
    nextLevelMetreText.text = (currentLevel+1).ToString();
  }

  void GameManager_StateChanged(GameState state)
  {
    switch (state)
    {
        case GameState.WindowReset:
            break;

        case GameState.WindowInProgress:
            break;

        case GameState.WindowFinished:
            AddCompletedWindow();
            break;
    }
  }

  private void AddCompletedWindow()
  {
    completedWindows += 1;

    StatTracker.trackStat(trackedStat.windowsCompletedThisLevel, completedWindows);
    // The lifetime total is read back from storage and incremented there rather than kept in a
    // field.
    StatTracker.trackStat(trackedStat.totalWindowsCompleted, StatTracker.GetStat<int>(trackedStat.totalWindowsCompleted, 0) + 1);

    UpdateUI();

    if(completedWindows >= windowsToNextLevel)
    {
      levelUpButton.SetActive(true);
      currentLevelText.text = "LEVEL UP";
    }
  }

  public void LevelUp()
  {
    currentLevel += 1;
    completedWindows = 0;

    StatTracker.trackStat(trackedStat.windowsCompletedThisLevel, completedWindows);
    StatTracker.trackStat(trackedStat.currentLevel, currentLevel);

    Singleton<AnalyticsManager>.Instance.LevelUp(currentLevel);

    // Step by new level: below 5 adds 2 windows, below 10 adds 5, below 15 adds 10, below 20 adds
    // 20, below 25 adds 30, and from 25 on the last step is reused. Example: going from level 1
    // with target 2 to level 2 makes the target 4.
    if(currentLevel < 5)
    {
      windowIncrement = 2;
    }
    else if(currentLevel < 10)
    {
      windowIncrement = 5;
    }
    else if(currentLevel < 15)
    {
      windowIncrement = 10;
    }
    else if(currentLevel < 20)
    {
      windowIncrement = 20;
    }
    else if(currentLevel < 25)
    {
      windowIncrement = 30;
    }

    windowsToNextLevel += windowIncrement;

    StatTracker.trackStat(trackedStat.currentWindowIncrement, windowIncrement);
    StatTracker.trackStat(trackedStat.windowsToNextLevel, windowsToNextLevel);

    UpdateUI();

    levelUpButton.SetActive(false);

    levelUpPopupLevelText.text = currentLevel.ToString();
    // Shows the same 100 times level per window that MoneyManager sets once levelUp is broadcast.
    levelUpPopupWindowRewardText.text = "$" + (100 * currentLevel).ToString();
    levelUpPopupCollectText.text = "$" + (currentLevel * 1000).ToString();
    levelUpPopupDoubleText.text = "Double!\n$" + (currentLevel * 2000).ToString();

    levelUpPopup.SetActive(true);
    
  }

  public void LevelUpPopupClosed(bool doubled)
  {
    if(!doubled)
    {
      // Pays what the popup shows: going to level 3 pays 3000.
      Singleton<MoneyManager>.Instance.ModifyMoney(currentLevel * 1000);
      levelUpPopup.SetActive(false);

      // levelUp fires only once the popup is closed, so moneyPerWindow keeps the old rate until
      // then.
      if(levelUp != null)
      {
        levelUp(currentLevel);
      }

      Singleton<AchievementManager>.Instance.UpdateNotificationIcon();
      
    }
    else
    {
      Ads_Manager.RewardedVideoShown += Ads_Manager_RewardedVideoShown;
      Singleton<Ads_Manager>.Instance.ShowContinueVideo();
    }
  }

  void Ads_Manager_RewardedVideoShown(bool success)
  {
      // If the video fails, the popup stays open and nothing is paid; because the handler has
      // already unsubscribed, pressing a button again subscribes it afresh.
      Ads_Manager.RewardedVideoShown -= Ads_Manager_RewardedVideoShown;
    if(success)
    {
      // Doubled reward, as the popup shows: going to level 3 pays 6000.
      Singleton<MoneyManager>.Instance.ModifyMoney(currentLevel * 2000);
      levelUpPopup.SetActive(false);

      if(levelUp != null)
      {
        levelUp(currentLevel);
      }

      Singleton<AchievementManager>.Instance.UpdateNotificationIcon();
    }
  }



  IEnumerator LerpMetreCR()
  {
    float t = 0;
    // Bar width moves from the previous count to the current one on a 545-wide scale. Example: 1
    // of 4 windows goes from 0 to 136.25; with 0 completed the start fraction is -0.25, which Lerp
    // clamps to 0.
    float startVal = Mathf.Lerp(0f, 545f, ((float)completedWindows-1)/(float)windowsToNextLevel);
    float endVal = Mathf.Lerp(0f, 545f, ((float)completedWindows)/(float)windowsToNextLevel);


    while (t < 1f)
    {
      t += Time.deltaTime;
      
      progressMetre.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(startVal, endVal, t), progressMetre.rectTransform.sizeDelta.y);
      yield return null;
    }

    progressMetre.rectTransform.sizeDelta = new Vector2(endVal, progressMetre.rectTransform.sizeDelta.y);
    yield return null;
    

  }
}
