/*
 * Keeps the player's money and the prices of three tool upgrades, loads them from StatTracker in
 * Start and writes each change back. Every money change goes through ModifyMoney, which sets the
 * new total at once and animates the on-screen number over about a second. Money comes from
 * finished windows, paid half a second after WindowFinished, and from other managers' popups. Each
 * purchase spends money, raises that upgrade's price and grows its next price step by 35 percent,
 * while UpdateUI greys out upgrades the player cannot afford.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ZalviZo;

public class MoneyManager : Singleton<MoneyManager>
{
  int money = 0;
  /// <summary>
  /// Paid for each finished window; ProgressManager's levelUp broadcast sets it to 100 times the
  /// new level.
  /// </summary>
  int moneyPerWindow = 100;

  public Text moneyText;
  public Text upgrade_spongeSize_text;
  public Text upgrade_squeegeeSize_text;
  public Text upgrade_squeegeeSpeed_text;

  public SpongeController sponge;
  public SqueegeeController squeegee;

  public GameObject upgrade_spongeSize_disabled;
  public GameObject upgrade_squeegeeSize_disabled;
  public GameObject upgrade_squeegeeSpeed_disabled;

  public Transform upgradePopupContainer;
  public Transform upgradePopup;

  /// <summary>
  /// Each upgrade has a current price and a step added after each purchase; these values are
  /// defaults that Start replaces with saved ones.
  /// </summary>
  int upgradeCost_spongeSize = 50;
  int upgradeCostIncrease_spongeSize = 50;

  int upgradeCost_squeegeeSize = 100;
  int upgradeCostIncrease_squeegeeSize = 50;

  int upgradeCost_squeegeeSpeed = 150;
  int upgradeCostIncrease_squeegeeSpeed = 50;

  // Use this for initialization
  void Start ()
  {
    money = StatTracker.GetStat<int>(trackedStat.money, 0);
    moneyPerWindow = StatTracker.GetStat<int>(trackedStat.moneyPerWindow, 100);

    upgradeCost_spongeSize = StatTracker.GetStat<int>(trackedStat.spongeSizeCost, 50);
    upgradeCostIncrease_spongeSize = StatTracker.GetStat<int>(trackedStat.spongeSizeCostIncrease, 50);
    
    upgradeCost_squeegeeSize = StatTracker.GetStat<int>(trackedStat.squeegeeSizeCost, 100);
    upgradeCostIncrease_squeegeeSize = StatTracker.GetStat<int>(trackedStat.squeegeeSizeCostIncrease, 50);

    upgradeCost_squeegeeSpeed = StatTracker.GetStat<int>(trackedStat.squeegeeSpeedCost, 150);
    upgradeCostIncrease_squeegeeSpeed = StatTracker.GetStat<int>(trackedStat.squeegeeSpeedCostIncrease, 50);

    ProgressManager.levelUp += ProgressManager_LevelUp;
    GameManager.StateChanged += GameManager_StateChanged;
    // ModifyMoney(0) refreshes the money label and the upgrade buttons from the loaded total, and
    // also saves the unchanged value.
    ModifyMoney(0);
    upgrade_spongeSize_text.text = "$" + upgradeCost_spongeSize.ToString();
    upgrade_squeegeeSize_text.text = "$" + upgradeCost_squeegeeSize.ToString();
    upgrade_squeegeeSpeed_text.text = "$" + upgradeCost_squeegeeSpeed.ToString();
    UpdateUI();
  }

  void GameManager_StateChanged(GameState state)
  {
    switch(state)
    {
      case GameState.WindowReset:
        break;

      case GameState.WindowInProgress:
        break;

      case GameState.WindowFinished:
        // Invoke looks the method up by name, so renaming WindowComplete without changing this
        // string stops the payout.
        Invoke("WindowComplete", 0.5f);
        break;
    }
  }
  
  private void Update()
  {
    // Space grants 1000 money in the editor only, for testing.
    if(Application.isEditor && Input.GetKeyDown(KeyCode.Space))
    {
      ModifyMoney(1000);
    }
  }


  void WindowComplete()
  {
    ModifyMoney(moneyPerWindow);
  }


  public void ModifyMoney(int amount)
  {
    // Stopping an earlier count-up loses no money, because TickMoney updates money before its
    // first yield; only the old animation is cut short, and the new one counts from the updated
    // total.
    StopAllCoroutines();
    StartCoroutine(TickMoney(amount));
  }

  void ProgressManager_LevelUp(int currentLevel)
  {
    // Example: reaching level 4 sets 400 per window, saved so that Start reloads it.
    moneyPerWindow = 100 * currentLevel;
    StatTracker.trackStat(trackedStat.moneyPerWindow, moneyPerWindow);
  }

  public void PurchaseUpgrade_spongeSize()
  {
    if(money >= upgradeCost_spongeSize)
    {
      // The upgrade is applied before the money is taken; the returned size times 100 is formatted
      // with "###", which prints nothing when the rounded value is 0.
      AddUpgradePopup("Sponge Size:", (sponge.IncreaseSpongeSize() * 100f).ToString("###") + "cm");

      ModifyMoney(-upgradeCost_spongeSize);
      upgradeCost_spongeSize += upgradeCostIncrease_spongeSize;

      // Example with the defaults: price 50 and step 50; after one purchase the price is 100 and
      // the step 67.5 rounds to 68; after the next, the price is 168 and the step 92.
      upgradeCostIncrease_spongeSize = Mathf.RoundToInt(upgradeCostIncrease_spongeSize * 1.35f);
      UpdateUI();

      StatTracker.trackStat(trackedStat.spongeSizeCost, upgradeCost_spongeSize);
      StatTracker.trackStat(trackedStat.spongeSizeCostIncrease, upgradeCostIncrease_spongeSize);
    }
  }

  public void PurchaseUpgrade_squeegeeSize()
  {
    if(money >= upgradeCost_squeegeeSize)
    {
      AddUpgradePopup("Squeegee Size:", (squeegee.IncreaseSqueegeeSize() * 100f).ToString("###")  + "cm");

      ModifyMoney(-upgradeCost_squeegeeSize);
      upgradeCost_squeegeeSize += upgradeCostIncrease_squeegeeSize;

      upgradeCostIncrease_squeegeeSize = Mathf.RoundToInt(upgradeCostIncrease_squeegeeSize * 1.35f);
      UpdateUI();

      StatTracker.trackStat(trackedStat.squeegeeSizeCost, upgradeCost_squeegeeSize);
      StatTracker.trackStat(trackedStat.squeegeeSizeCostIncrease, upgradeCostIncrease_squeegeeSize);
    }
  }

  public void PurchaseUpgrade_squeegeeSpeed()
  {
    if(money >= upgradeCost_squeegeeSpeed)
    {
      // This popup has no unit suffix, unlike the two size popups.
      AddUpgradePopup("Squeegee Speed:", (squeegee.IncreaseSqueegeeSpeed() * 100f).ToString("###"));

      ModifyMoney(-upgradeCost_squeegeeSpeed);
      upgradeCost_squeegeeSpeed += upgradeCostIncrease_squeegeeSpeed;

      upgradeCostIncrease_squeegeeSpeed = Mathf.RoundToInt(upgradeCostIncrease_squeegeeSpeed * 1.35f);
      UpdateUI();

      StatTracker.trackStat(trackedStat.squeegeeSpeedCost, upgradeCost_squeegeeSpeed);
      StatTracker.trackStat(trackedStat.squeegeeSpeedCostIncrease, upgradeCostIncrease_squeegeeSpeed);
    }
  }

  void UpdateUI()
  {
    upgrade_spongeSize_disabled.SetActive(money < upgradeCost_spongeSize);
    // Reads the saved level on every refresh, so both squeegee upgrades stay locked at level 1
    // however much money the player has.
    upgrade_squeegeeSize_disabled.SetActive(money < upgradeCost_squeegeeSize || StatTracker.GetStat<int>(trackedStat.currentLevel, 1) == 1);
    upgrade_squeegeeSpeed_disabled.SetActive(money < upgradeCost_squeegeeSpeed || StatTracker.GetStat<int>(trackedStat.currentLevel, 1) == 1); 

    upgrade_spongeSize_text.text = "$" + upgradeCost_spongeSize.ToString();
    upgrade_squeegeeSize_text.text = "$" + upgradeCost_squeegeeSize.ToString();
    upgrade_squeegeeSpeed_text.text = "$" + upgradeCost_squeegeeSpeed.ToString();
  }

  void AddUpgradePopup(string title, string value)
  {
    // The popup prefab needs children named Text1 and Text2 that carry Text components; otherwise
    // Find returns null and the next call throws.
    Transform upgradeInstance = Instantiate(upgradePopup, upgradePopupContainer, false);
    upgradeInstance.Find("Text1").GetComponent<Text>().text = title;
    upgradeInstance.Find("Text2").GetComponent<Text>().text = value;
  }

  /// <summary>
  /// The count-up lasts about one second of frame time: t grows by Time.deltaTime each frame and
  /// the label shows the rounded lerp. Example: adding 100 to 200 at 60 fps raises the label by
  /// about 1.7 a frame over 60 frames.
  /// </summary>
  IEnumerator TickMoney(int amount)
  {
    float t = 0;
    int startVal = money;
    int endVal = money + amount;

    // The total and the saved stat change before any animation frame, so a purchase checked
    // mid-animation sees the final value.
    money = endVal;
    StatTracker.trackStat(trackedStat.money, money);

    UpdateUI();


    while(t < 1f)
    {
      t += Time.deltaTime;

      moneyText.text = (Mathf.RoundToInt(Mathf.Lerp(startVal, endVal, t))).ToString();
      yield return null;
    }

    moneyText.text = endVal.ToString();
    yield return null;
  }
}
