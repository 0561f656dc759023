using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using Xunit;

public class GameTests
{
    [Fact]
    public void AFirstStartShowsTheStartingValuesAndTheTutorialHandUntilTheFirstTouch()
    {
        GameScene scene = Host.NewGame();
        Assert.Equal(GameState.WindowInProgress, GameManager.GetCurrentState());
        Assert.Equal("0", Host.Text(scene, "MoneyText"));
        Assert.Equal("LEVEL 1", Host.Text(scene, "LevelText"));
        Assert.NotNull(scene.Find("TutorialHand"));

        Input.SetPointer(new Vector3(10f, 10f, 0f), true);
        scene.Play(1f / 60f);
        Input.SetPointer(new Vector3(10f, 10f, 0f), false);
        Assert.Null(scene.Find("TutorialHand"));
    }

    [Fact]
    public void FacebookIsInitialisedOnTheFirstStartAndOnlyActivatedOnALaterLoad()
    {
        // A new process: the SDK is not up yet.
        typeof(FB).GetProperty("IsInitialized").SetValue(null, false);
        string first = Host.Output(() => Host.NewGame());
        string later = Host.Output(() => Host.Restart());
        Assert.Equal(new[] { "[Facebook] Init", "[Facebook] ActivateApp" }, FacebookLines(first));
        Assert.Equal(new[] { "[Facebook] ActivateApp" }, FacebookLines(later));
    }

    private static string[] FacebookLines(string output)
    {
        return Array.FindAll(output.Split('\n'), line => line.StartsWith("[Facebook]"));
    }

    [Fact]
    public void WipingTheWholeWindowFinishesIt()
    {
        GameScene scene = Host.NewGame();
        scene.Drag(new Vector3(40f, 480f, 0f), new Vector3(500f, 480f, 0f));
        scene.Play(0.2f);
        Assert.Equal(GameState.WindowInProgress, GameManager.GetCurrentState());
        Assert.Null(scene.Find("WindowCompleteEffect"));
        Host.WipeWindow(scene);
        scene.Play(0.1f);
        Assert.Equal(GameState.WindowFinished, GameManager.GetCurrentState());
        Assert.NotNull(scene.Find("WindowCompleteEffect"));
    }

    [Fact]
    public void AFinishedWindowPaysHalfASecondLaterAndTheMoneyTextCountsUp()
    {
        GameScene scene = Host.NewGame();
        Host.WipeWindow(scene);
        scene.Play(0.1f);
        Assert.Equal(0, PlayerPrefs.GetInt("money"));
        scene.Play(0.5f);
        Assert.Equal(100, PlayerPrefs.GetInt("money"));
        scene.Play(0.5f);
        Assert.InRange(int.Parse(Host.Text(scene, "MoneyText")), 1, 99);
        scene.Play(0.6f);
        Assert.Equal("100", Host.Text(scene, "MoneyText"));
    }

    [Fact]
    public void AFinishedWindowMovesToTheNextRoom()
    {
        GameScene scene = Host.NewGame();
        RoomController oldRoom = scene.Find("Room").GetComponent<RoomController>();
        Host.WipeWindow(scene);
        scene.Play(0.2f);
        Assert.True(oldRoom.characterAnim.IsPlaying("GenericDance"));
        Assert.Null(scene.Find("Sponge"));

        scene.Play(3f);
        RoomController newRoom = scene.Find("Room(Clone)").GetComponent<RoomController>();
        Assert.True(oldRoom.transform.position.y > 0f);
        Assert.True(newRoom.transform.position.y < 0f);
        Assert.Same(newRoom.maskCam, scene.Checker.maskCam);

        scene.Play(1.3f);
        Assert.True(oldRoom == null);
        Assert.Equal(Vector3.zero, newRoom.transform.position);
        Assert.Equal(GameState.WindowInProgress, GameManager.GetCurrentState());
        Assert.Equal(0f, scene.Wiped());
        Assert.NotNull(scene.Find("Sponge"));
        Assert.Null(scene.Find("WindowCompleteEffect"));
    }

    [Fact]
    public void FinishedWindowsLeadToALevelUpWhosePopupPaysWhatItShows()
    {
        GameScene scene = Host.NewGame(() => PlayerPrefs.SetInt("windowsCompletedThisLevel", 1));
        Assert.Equal("1/2", Host.Text(scene, "RatioText"));
        Assert.Null(scene.Find("LevelUpButton"));
        Host.FinishWindow(scene);
        Assert.Equal("2/2", Host.Text(scene, "RatioText"));
        Assert.Equal("LEVEL UP", Host.Text(scene, "LevelText"));
        Assert.Equal(545f, scene.Find("ProgressMetre").GetComponent<UnityEngine.UI.Image>().rectTransform.sizeDelta.x);

        Assert.Null(scene.Tap("LevelUpButton"));
        Assert.Equal("$2000", Host.Text(scene, "LevelUpCollect"));
        Assert.Equal("Double!\n$4000", Host.Text(scene, "LevelUpDouble"));
        Assert.Equal("$200", Host.Text(scene, "LevelUpPopupWindowReward"));
        Assert.Equal("0/4", Host.Text(scene, "RatioText"));

        Assert.Null(scene.Tap("LevelUpCollect"));
        Assert.Null(scene.Find("LevelUpPopup"));
        Assert.Equal(100 + 2000, PlayerPrefs.GetInt("money"));
        Assert.Equal(200, PlayerPrefs.GetInt("moneyPerWindow"));
        Assert.Equal(4, PlayerPrefs.GetInt("windowsToNextLevel"));

        Host.FinishWindow(scene);
        Assert.Equal(100 + 2000 + 200, PlayerPrefs.GetInt("money"));
    }

    [Fact]
    public void TheDoubledLevelUpRewardPaysTwiceThroughARewardedVideo()
    {
        GameScene scene = Host.NewGame(() =>
        {
            PlayerPrefs.SetInt("windowsCompletedThisLevel", 4);
            PlayerPrefs.SetInt("windowsToNextLevel", 4);
            PlayerPrefs.SetInt("currentLevel", 2);
        });
        Assert.Null(scene.Tap("LevelUpButton"));
        Assert.Equal("Double!\n$6000", Host.Text(scene, "LevelUpDouble"));
        string output = Host.Output(() => scene.Tap("LevelUpDouble"));
        Assert.Contains("[ironSource] showRewardedVideo", output);
        Assert.Equal(6000, PlayerPrefs.GetInt("money"));
        Assert.Equal(3, PlayerPrefs.GetInt("currentLevel"));
    }

    [Fact]
    public void FromLevelTwoTheSqueegeeWipesColumnsAndMovesToOneWithDirt()
    {
        GameScene scene = Host.NewGame();
        Assert.Null(scene.Find("Squeegee"));

        scene = Host.NewGame(() => PlayerPrefs.SetInt("currentLevel", 2));
        GameObject squeegee = scene.Find("Squeegee");
        Assert.NotNull(squeegee);
        // The left half of the window is wiped by hand; the squeegee's column must be on the right.
        for (int y = 280; y <= 680; y += 20)
        {
            scene.Drag(new Vector3(40f, y, 0f), new Vector3(270f, y, 0f));
        }
        scene.Play(2.5f);
        Assert.True(squeegee.transform.position.x > 0f, "at " + squeegee.transform.position);
        float wiped = scene.Wiped();
        scene.Play(2f);
        Assert.True(scene.Wiped() > wiped);
    }

    [Fact]
    public void TheSpongeUpgradeBuysWhenAffordable()
    {
        GameScene scene = Host.NewGame(() => PlayerPrefs.SetInt("money", 60));
        SpongeController sponge = scene.Find("Sponge").GetComponent<SpongeController>();
        Assert.Null(scene.Find("SpongeSizeDisabled"));
        Assert.Null(scene.Tap("SpongeSizeUpgrade"));
        Assert.Equal(10, PlayerPrefs.GetInt("money"));
        Assert.Equal("$100", Host.Text(scene, "SpongeSizeCost"));
        Assert.Equal("32cm", Host.Text(scene, "Text2"));
        Assert.Equal(0.32f, PlayerPrefs.GetFloat("spongeSize"), 3);
        Assert.Equal(0.32f, sponge.transform.localScale.x, 3);
        Assert.Equal(100, PlayerPrefs.GetInt("spongeSizeCost"));

        Assert.NotNull(scene.Find("SpongeSizeDisabled"));
        Assert.Equal("SpongeSizeUpgrade is disabled", scene.Tap("SpongeSizeUpgrade"));
        MoneyManager.Instance.PurchaseUpgrade_spongeSize();
        Assert.Equal(10, PlayerPrefs.GetInt("money"));
    }

    [Fact]
    public void TheSqueegeeUpgradesStayDisabledAtLevelOneAndBuyFromLevelTwo()
    {
        GameScene scene = Host.NewGame(() => PlayerPrefs.SetInt("money", 1000));
        Assert.NotNull(scene.Find("SqueegeeSizeDisabled"));
        Assert.Equal("SqueegeeSpeedUpgrade is disabled", scene.Tap("SqueegeeSpeedUpgrade"));

        scene = Host.NewGame(() =>
        {
            PlayerPrefs.SetInt("money", 1000);
            PlayerPrefs.SetInt("currentLevel", 2);
        });
        Assert.Null(scene.Tap("SqueegeeSizeUpgrade"));
        Assert.Equal("45cm", Host.Text(scene, "Text2"));
        Assert.Equal(0.45f, scene.Find("Blade").GetComponent<SpriteRenderer>().size.x, 3);
        Assert.Null(scene.Tap("SqueegeeSpeedUpgrade"));
        Assert.Equal(1000 - 100 - 150, PlayerPrefs.GetInt("money"));
        Assert.Equal("$150", Host.Text(scene, "SqueegeeSizeCost"));
        Assert.Equal("$200", Host.Text(scene, "SqueegeeSpeedCost"));
        Assert.Equal(0.4f, PlayerPrefs.GetFloat("squeegeeSpeed"), 3);
    }

    [Fact]
    public void AReachedAchievementIsListedAndClaimedOnce()
    {
        GameScene scene = Host.NewGame(() => PlayerPrefs.SetInt("totalWindowsCompleted", 1));
        Assert.NotNull(scene.Find("AchievementIcon"));
        Assert.Null(scene.Tap("AchievementsButton"));
        List<Transform> rows = Rows(scene);
        Assert.Equal(3, rows.Count);
        Transform first = rows[0];
        Assert.Equal("Clean 1 window", first.Find("Description").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal("1/5", rows[1].Find("ProgressBar").Find("ProgressNumber").GetComponent<UnityEngine.UI.Text>().text);
        Assert.Equal(0.2f, rows[1].Find("ProgressBar").Find("ProgressFill").GetComponent<UnityEngine.UI.Image>().fillAmount);

        Assert.Null(scene.Tap("ButtonBG"));
        Assert.Equal(500, PlayerPrefs.GetInt("money"));
        Assert.True(first.Find("Completed").gameObject.activeSelf);
        Assert.True(first.Find("FX_CoinsAwarded").gameObject.activeSelf);
        Assert.Equal("no button ButtonBG on screen", scene.Tap("ButtonBG"));

        Assert.Null(scene.Tap("AchievementPopupClose"));
        Assert.Null(scene.Tap("AchievementsButton"));
        Assert.Null(scene.Find("AchievementIcon"));
        rows = Rows(scene);
        Assert.Equal(3, rows.Count);
        Transform claimed = rows[2];
        Assert.Equal("Clean 1 window", claimed.Find("Description").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(claimed.Find("Completed").gameObject.activeSelf);
        Assert.Null(scene.Find("ButtonBG"));
    }

    private static List<Transform> Rows(GameScene scene)
    {
        List<Transform> rows = new List<Transform>();
        foreach (Transform row in scene.Find("AchievementList").transform)
        {
            rows.Add(row);
        }
        return rows;
    }

    [Fact]
    public void OfflineEarningsAreOfferedOnResumeAndCanBeDoubled()
    {
        GameScene scene = Host.NewGame();
        Engine.Pause(true);
        Engine.Pause(false);
        Assert.Null(scene.Find("OfflinePopup"));

        PausedFor(TimeSpan.FromMinutes(5.5));
        Assert.Equal("100", Host.Text(scene, "OfflineEarnings"));
        Assert.Null(scene.Tap("OfflineCollect"));
        Assert.Null(scene.Find("OfflinePopup"));
        Assert.Equal(100, PlayerPrefs.GetInt("money"));

        PausedFor(TimeSpan.FromDays(30));
        Assert.Equal("10000", Host.Text(scene, "OfflineEarnings"));
        Assert.Null(scene.Tap("OfflineDouble"));
        Assert.Null(scene.Find("OfflinePopup"));
        Assert.Equal(100 + 20000, PlayerPrefs.GetInt("money"));
    }

    /// <summary>
    /// Pauses, sets the saved pause date back instead of waiting, and resumes.
    /// </summary>
    private static void PausedFor(TimeSpan time)
    {
        Engine.Pause(true);
        PlayerPrefs.SetString("PAUSED_DATE", (DateTime.Now - time).ToString());
        Engine.Pause(false);
    }

    [Fact]
    public void TheSpaceKeyAddsNothingOutsideTheEditor()
    {
        GameScene scene = Host.NewGame();
        Input.PressKey(KeyCode.Space);
        scene.Play(1.1f);
        Assert.Equal("0", Host.Text(scene, "MoneyText"));
    }

    [Fact]
    public void ASecondStartGoesOnFromTheSavedProgressUntilThePrefsAreCleared()
    {
        GameScene scene = Host.NewGame(() =>
        {
            PlayerPrefs.SetInt("money", 1000);
            PlayerPrefs.SetInt("currentLevel", 2);
        });
        scene.Tap("SpongeSizeUpgrade");
        scene.Tap("SqueegeeSizeUpgrade");
        scene.Tap("SqueegeeSpeedUpgrade");

        scene = Host.Restart();
        Assert.Equal("700", Host.Text(scene, "MoneyText"));
        Assert.Equal("LEVEL 2", Host.Text(scene, "LevelText"));
        Assert.Equal("$100", Host.Text(scene, "SpongeSizeCost"));
        Assert.Equal("$200", Host.Text(scene, "SqueegeeSpeedCost"));
        Assert.Equal(0.32f, scene.Find("Sponge").transform.localScale.x, 3);
        Assert.Equal(0.45f, scene.Find("Blade").GetComponent<SpriteRenderer>().size.x, 3);

        scene.Find("GameManager").GetComponent<GameManager>().ClearPlayerPrefs();
        scene = Host.Restart();
        Assert.Equal("0", Host.Text(scene, "MoneyText"));
        Assert.Equal("LEVEL 1", Host.Text(scene, "LevelText"));
        Assert.Equal("$50", Host.Text(scene, "SpongeSizeCost"));
    }

    [Fact]
    public void AColumnIsCleanOnlyWhenItsAverageOverEveryPixelPasses()
    {
        GameScene scene = Host.NewGame();
        scene.Play(0.2f);
        for (int i = 0; i < scene.Mask.pixels.Length; i++)
        {
            scene.Mask.pixels[i] = new Color32(255, 255, 255, 255);
        }
        // Three dirty pixels in column 100 of 256: an average of 0.988.
        for (int y = 0; y < 3; y++)
        {
            scene.Mask.pixels[y * 256 + 100] = new Color32(0, 0, 0, 255);
        }
        scene.Play(0.2f);
        Vector3 dirty = scene.Checker.maskCam.ScreenToWorldPoint(new Vector3(100f, 0f, 0f));
        Vector3 clean = scene.Checker.maskCam.ScreenToWorldPoint(new Vector3(50f, 0f, 0f));
        Assert.False(scene.Checker.CheckRemainingColumn(dirty));
        Assert.True(scene.Checker.CheckRemainingColumn(clean));
        Assert.True(scene.Checker.CheckColumn(dirty));
        Assert.False(scene.Checker.CheckColumn(clean));
    }
}
