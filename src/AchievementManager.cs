/*
 * Builds and refreshes the achievement list UI from the tracked stats, and records claims in
 * PlayerPrefs under each achievement's name. Each achievement is complete once its stat reaches
 * maxValue, and unclaimed while its PlayerPrefs value is still 0. UpdateNotificationIcon rebuilds
 * the unclaimed list and shows the icon when the list is non-empty. ShowAchievementsPopup rebuilds
 * one row per achievement, wires claim buttons to ClaimAchievement, and orders rows so unclaimed
 * come first and claimed come last.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using ZalviZo;

public class AchievementManager : Singleton<AchievementManager>
{

    public GameObject notificationIcon;

    public GameObject AchievementPopup;
    public Transform AchievementParentContainer;
    public Transform AchievementPrefab;

    [SerializeField] public List<Achievement> achievements;
    /// <summary>
    /// Stays null until CheckAchievements runs, so it is read only through UpdateNotificationIcon.
    /// </summary>
    private List<Achievement> unclaimedAchievements;

    void Start()
    {
        UpdateNotificationIcon();
    }

    void Update()
    {
       
    }

    private void CheckAchievements()
    {
        unclaimedAchievements = new List<Achievement>();
        foreach (Achievement achievement in achievements)
        {
            // A missing stat defaults to -1, so it never meets a maxValue of 0 or more.
            if (achievement.maxValue <= StatTracker.GetStat<int>(achievement.statToCheck, -1) && PlayerPrefs.GetInt(achievement.name, 0) == 0)
            {
                unclaimedAchievements.Add(achievement);
            }
        }
    }

    public void UpdateNotificationIcon()
    {
        // Rebuilds the list first, so the count reflects current stats and claims.
        CheckAchievements();

        notificationIcon.SetActive(unclaimedAchievements.Count > 0);
    }

    public void ShowAchievementsPopup()
    {
        UpdateNotificationIcon();

        AchievementPopup.SetActive(true);
        
        // Clears the previous rows so that reopening the popup does not duplicate them.
        foreach (Transform t in AchievementParentContainer)
        {
            Destroy(t.gameObject);
        }

        List<Transform> unclaimed = new List<Transform>();
        List<Transform> claimed = new List<Transform>();
        

        foreach (Achievement achievement in achievements)
        {

            Transform t = Instantiate(AchievementPrefab, AchievementParentContainer, false);
            t.Find("Description").GetComponent<Text>().text = achievement.name;
            t.Find("RewardAmount").GetComponent<Text>().text = achievement.reward.ToString();

            // Progress is stat divided by maxValue; for example, 3 of 10 gives a fill of 0.3 and
            // the text "3/10".
            t.Find("ProgressBar").Find("ProgressFill").GetComponent<Image>().fillAmount = ((float)StatTracker.GetStat<int>(achievement.statToCheck, 0) / (float)achievement.maxValue);
            t.Find("ProgressBar").Find("ProgressNumber").GetComponent<Text>().text = StatTracker.GetStat<int>(achievement.statToCheck, 0).ToString() + "/" + achievement.maxValue.ToString();

            if (achievement.maxValue <= StatTracker.GetStat<int>(achievement.statToCheck, 0))
            {
                t.Find("ProgressBar").gameObject.SetActive(false);
                if (PlayerPrefs.GetInt(achievement.name, 0) == 0)
                {
                    unclaimed.Add(t);
                    t.Find("Button").gameObject.SetActive(true);
                    // The lambda captures this row's achievement and transform, so each button
                    // claims only its own entry.
                    t.Find("Button").Find("ButtonBG").GetComponent<Button>().onClick.AddListener(() =>
                    {
                        ClaimAchievement(achievement, t);
                    });
                }
                else
                {
                    claimed.Add(t);
                    t.Find("Completed").gameObject.SetActive(true);
                }
            }
        }

        // Rows that are neither complete nor claimed keep their creation order between the two
        // moved groups.
        foreach (Transform t in claimed)
        {
            t.SetAsLastSibling();
        }
        foreach (Transform t in unclaimed)
        {
            // Each call moves the row to the front, so unclaimed rows end up in reverse list
            // order.
            t.SetAsFirstSibling();
        }


    }

    public void ClaimAchievement(Achievement achievement, Transform item)
    {
        // Any non-zero value marks the claim; CheckAchievements and the popup test only for 0.
        PlayerPrefs.SetInt(achievement.name, 2);
        MoneyManager.Instance.ModifyMoney(achievement.reward);

        item.Find("FX_CoinsAwarded").gameObject.SetActive(true);
        item.Find("Button").gameObject.SetActive(false);
        item.Find("Completed").gameObject.SetActive(true);

    }

    [System.Serializable]
    public class Achievement
    {
        /// <summary>
        /// Serves both as the displayed description and as the PlayerPrefs claim key.
        /// </summary>
        public string name;
        public trackedStat statToCheck;

        public int maxValue;
        public int reward;
    }
}
