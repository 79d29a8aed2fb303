/*
 * These tests drive the game through the host's text commands and then check GameManager state,
 * the active objects, PlayerPrefs and the captured console output. The constructor points
 * PlayerPrefs at a new temp file before Program.Start and waits four seconds, so each test begins
 * at the main menu with no saved data. Do runs the commands in order and returns what they
 * printed, such as sounds, ads, analytics and look output. Open and Win chain Do calls into whole
 * purchases and level finishes. Parallel runs are turned off because Engine, Console output and
 * PlayerPrefs.Path are static and shared by every test.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the host with empty PlayerPrefs at the game's main menu and plays through
/// its commands.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Looked up on each access rather than cached, so it follows whichever GameManager exists
    /// after a scene change or a restart of the host.
    /// </summary>
    GameManager GM => Object.FindObjectOfType<GameManager>();
    /// <summary>
    /// Reads the displayed text, so tests compare formatted strings such as "$:01,50" rather than a
    /// number of cents.
    /// </summary>
    string Money => GM.MoneyInVendingMachineTxt.text;

    public GameTests()
    {
        // Set before Program.Start, so anything the start loads from PlayerPrefs comes from this
        // new, empty file.
        PlayerPrefs.Path = Path.GetTempFileName();
        Program.Start();
        // Four seconds is past the splash, since the first test sees scene 0 at 3.2 seconds and
        // scene 1 at 4.2.
        Do("wait 4");
    }

    /// <summary>
    /// A new StringWriter replaces Console output on each call, so the returned string holds only
    /// what these commands printed. The redirect stays in place until the next call.
    /// </summary>
    static string Do(params string[] commands)
    {
        StringWriter output = new StringWriter();
        System.Console.SetOut(output);
        foreach (string command in commands)
        {
            Program.Run(command);
        }
        return output.ToString();
    }

    /// <summary>
    /// Inactive objects are skipped, so Find and Shown report only what is currently visible in the
    /// hierarchy.
    /// </summary>
    static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);

    static bool Shown(string name) => Find(name) != null;

    // Buys row n's front egg, brings it to review and opens it.
    static string Open(int n) => Do("key Keypad1", "key Keypad1", "click Button_" + n, "click Drop_" + n, "click ItemReviewPos");

    /// <summary>
    /// ToList reads IsLevelItem for all four rows before any egg is opened. If only row 3 is
    /// marked, this sends Open(3), then waits one second so the result panel can appear, and
    /// returns all the output.
    /// </summary>
    string Win()
    {
        string output = string.Concat(Enumerable.Range(1, 4).Where(n => GM.VendingRows[n - 1].IsLevelItem).ToList().Select(Open));
        return output + Do("wait 1");
    }

    [Fact]
    public void StartShowsSplashThenMainMenu()
    {
        // Written before the restart below, so the start loads skin 1 as selected and unlocked.
        PlayerPrefs.SetInt("SelectedMaterial", 1);
        PlayerPrefs.SetInt("VendingMachineSkin_1_Unlocked", 1);
        // Restarts the host after the constructor's start so these prefs are read.
        Program.Start();
        // At 3.2 seconds the splash is still up and the fader has not fully cleared.
        Do("wait 3.2");
        Assert.Equal(0, Engine.Scene);
        Assert.True(Find("Fader").GetComponent<Image>().color.a > 0);
        string look = Do("wait 1", "look");
        Assert.Equal(1, Engine.Scene);
        Assert.Contains("panel MainMenu[Play Endless Levels HouseAd]", look);
        Assert.Contains("text MoneyText: $:00,00", look);
        Assert.Contains("text Price_4: $:02,00", look);
        // Twelve objects tagged Item are loaded while still at the menu.
        Assert.Equal(12, Engine.Objects.Count(o => o.CompareTag("Item")));
        Assert.Contains("skin Skin_1", look);
        Assert.Contains("camera FrontView (0.0, 0.0, -10.0)", look);
    }

    [Fact]
    public void CoinsAddTheirValueOnlyInALevel()
    {
        // At the main menu a coin key leaves the money at zero.
        Do("key Keypad1");
        Assert.Equal("$:00,00", Money);
        Do("press Play", "wait 1", "key Keypad1", "key Keypad3");
        Assert.Equal("$:01,50", Money);
        // Clicking a loose coin adds ten cents, $1.50 to $1.60, and returns the coin to its pool
        // inactive.
        Do("click Coin_10c");
        Assert.Equal("$:01,60", Money);
        Assert.DoesNotContain(GM.Pool_Coins_10c, c => c.activeSelf);
    }

    [Fact]
    public void ClearCashEmptiesTheMachine()
    {
        Do("press Play", "wait 1", "key Keypad1");
        Transform button = Find("ClearCash").transform;
        Vector3 up = button.position;
        Assert.Contains("Sound: ClearCash", Do("click ClearCash"));
        Assert.Equal("$:00,00", Money);
        // The button is pushed in along z and is back at its starting position 0.2 seconds later.
        Assert.True(button.position.z > up.z);
        Do("wait 0.2");
        Assert.Equal(up, button.position);
    }

    [Fact]
    public void NumberButtonBuysTheFrontEggWhenPaid()
    {
        // Pays $1.50. Button_2 leaves $0.50, so row 2's egg costs $1.00.
        Do("press Play", "wait 1", "key Keypad1", "key Keypad3");
        string output = Do("click Button_2");
        Assert.Contains("Sound: Click", output);
        Assert.Contains("Sound: BuyItem", output);
        Assert.Contains("Sound: PushItem", output);
        Assert.Equal("$:00,50", Money);
        GameObject egg = Assert.Single(GM.DroppedItems);
        Assert.True(egg.GetComponent<VendingItem>().Bought);
        Assert.Equal(Find("Drop_2").transform.position, egg.transform.position);
        // After the front egg drops, an item sits at the row's Back_2 position.
        Assert.Contains(Engine.Objects, o => o.CompareTag("Item") && o.transform.position.Equals(Find("Back_2").transform.position));
        HandleRotation handle = Object.FindObjectOfType<HandleRotation>();
        // The handle turns only while the buy runs and is off again a second later.
        Assert.True(handle.enabled);
        Do("wait 1");
        Assert.False(handle.enabled);
        // Row 4 costs $2.00, as Price_4 shows on the menu, so $0.50 buys nothing.
        Assert.DoesNotContain("BuyItem", Do("click Button_4"));
        Assert.Equal("$:00,50", Money);
        Assert.Single(GM.DroppedItems);
    }

    [Fact]
    public void BoughtEggIsReviewedThenOpened()
    {
        // Clicking Drop_1 moves the first bought egg to the review position.
        Do("press Play", "wait 1", "key Keypad1", "key Keypad1", "click Button_1", "click Button_2", "click Drop_1");
        GameObject first = GM.DroppedItems[0];
        Assert.Equal(GM.ItemReviewPos.position, first.transform.position);
        Do("click Drop_2");
        // Unity's overloaded equality makes a destroyed object compare equal to null, so this
        // checks that Drop_2 destroyed the egg under review.
        Assert.True(first == null);
        GameObject egg = Assert.Single(GM.DroppedItems);
        Do("click ItemReviewPos");
        // Opening hides the egg's Shell child and shows its Toy child.
        Assert.False(egg.transform.Find("Shell").gameObject.activeSelf);
        Assert.True(egg.transform.Find("Toy").gameObject.activeSelf);
    }

    [Fact]
    public void OpeningTheMarkedEggFinishesTheLevel()
    {
        Do("press Play", "wait 1");
        Assert.Equal(0, GM.CurrentLevel);
        Assert.Equal("$:00,00", Money);
        Assert.Single(GM.VendingRows, r => r.Arrow.activeSelf);
        string output = Win();
        Assert.Contains("Sound: Finish", output);
        Assert.Contains("Banner hidden", output);
        Assert.Contains("Ad: video", output);
        Assert.True(Shown("LevelFinished"));
        Assert.Equal("Next Level", GM.NextContinueLevelButton.text);
        // Finishing level 0 unlocks a second level.
        Assert.Equal(2, PlayerPrefs.GetInt("Game_LevelsUnlocked"));
        Do("press Next");
        Assert.Equal(1, GM.CurrentLevel);
        Assert.Single(GM.VendingRows, r => r.Arrow.activeSelf);

        // A new level forgets the rows of the one before.
        GM.CurrentLevel = 4;
        GM.ShowLevel();
        GM.CurrentLevel = 0;
        GM.ShowLevel();
        // After level 4 is shown, returning to level 0 leaves one row marked, not the union of
        // both levels' rows.
        Assert.Single(GM.VendingRows, r => r.IsLevelItem);
    }

    [Fact]
    public void WrongEggFailsAndReplayKeepsTheLevel()
    {
        Do("press Play", "wait 1");
        // Opens the first row that is not the level item, which fails the level.
        string output = Open(Enumerable.Range(1, 4).First(n => !GM.VendingRows[n - 1].IsLevelItem)) + Do("wait 1");
        Assert.Contains("Sound: GameOver", output);
        Assert.True(Shown("LevelFailed"));
        // Taken before Replay so the marked rows can be compared afterwards.
        bool[] arrows = GM.VendingRows.Select(r => r.Arrow.activeSelf).ToArray();
        Do("press Replay", "wait 1");
        Assert.True(Shown("InGame"));
        Assert.Equal(arrows, GM.VendingRows.Select(r => r.Arrow.activeSelf));
        // Nothing is left to review after Replay, so the dropped list stays empty.
        Do("click ItemReviewPos");
        Assert.Empty(GM.DroppedItems);
    }

    [Fact]
    public void EndlessModeCountsAnyEgg()
    {
        Do("press Endless", "wait 1");
        // Endless mode marks no row, and opening any egg finishes.
        Assert.DoesNotContain(GM.VendingRows, r => r.Arrow.activeSelf);
        Open(3);
        Do("wait 1");
        Assert.Equal("Continue", GM.NextContinueLevelButton.text);
        Do("press Next");
        Assert.True(GM.EndlessMode);
        Assert.Equal(0, GM.CurrentLevel);
        // An endless finish does not change the unlock count, which stays at one.
        Assert.Equal(1, PlayerPrefs.GetInt("Game_LevelsUnlocked"));
    }

    [Fact]
    public void LevelSelectionOpensUnlockedLevels()
    {
        // Pressing a locked level keeps the selection panel open.
        Do("press Levels", "press Level_2", "wait 1");
        Assert.True(Shown("LevelSelection"));
        Assert.False(Find("Level_1").transform.Find("LevelLock").gameObject.activeSelf);
        Assert.True(Find("Level_2").transform.Find("LevelLock").gameObject.activeSelf);
        // A copy of a level button keeps its lock active.
        GameObject copy = (GameObject)Object.Instantiate(Find("Level_2"));
        Assert.True(copy.transform.Find("LevelLock").gameObject.activeSelf);
        Do("press Level_1", "wait 1");
        Win();
        Do("press Menu", "press Levels");
        Assert.False(Find("Level_2").transform.Find("LevelLock").gameObject.activeSelf);
        Do("press Level_2", "wait 1");
        Assert.True(Shown("InGame"));
        Assert.Equal(1, GM.CurrentLevel);
    }

    [Fact]
    public void ClearItemsRemovesDroppedEggs()
    {
        Do("press Play", "wait 1", "key Keypad1", "click Button_1");
        GameObject egg = GM.DroppedItems[0];
        // Escape pauses first, and ClearItems both destroys the dropped eggs and unpauses.
        Do("key Escape", "press ClearItems");
        Assert.True(egg == null);
        Assert.Empty(GM.DroppedItems);
        Assert.True(Shown("InGame"));
        Assert.False(GM.PauseGame);
    }

    [Fact]
    public void EscapePausesOnlyInALevel()
    {
        // Escape at the main menu and at level selection never opens the pause menu.
        Do("key Escape", "press Levels", "key Escape");
        Assert.False(Shown("PauseMenu"));
        Do("press Menu", "press Play", "wait 1");
        // Pausing hides the banner and resuming shows it again.
        Assert.Contains("Banner hidden", Do("key Escape"));
        Assert.True(Shown("PauseMenu"));
        Assert.Contains("Banner shown", Do("key Escape"));
        Assert.True(Shown("InGame"));
        Do("press Pause", "press Resume");
        Assert.False(GM.PauseGame);
        Assert.Contains("Banner hidden", Do("press Pause", "press Menu"));
        Assert.True(Shown("MainMenu"));
    }

    [Fact]
    public void CameraViewsAndTheirUnlock()
    {
        Transform camera = Camera.main.transform;
        Do("key K");
        Assert.Equal(GM.Cam_Top.position, camera.position);
        // The top view also parents the camera to Cam_Top.
        Assert.True(camera.parent == GM.Cam_Top);
        Do("key L");
        Assert.Equal(GM.Cam_Front.position, camera.position);
        Do("press Play", "wait 1");
        // The first press plays a rewarded video, logs the unlock, stores 2 as the reward,
        // switches to the top view and marks the button Unlocked. The second press has no ad and
        // switches back to the front view.
        string output = Do("press Camera");
        Assert.Contains("Ad: rewardedVideo", output);
        Assert.Contains("Analytics: Ads / Reward video / Called: unlock Camera mode / 1", output);
        Assert.Equal(2, PlayerPrefs.GetInt("RewardVideoReward"));
        Assert.Equal(GameManager.CameraMode.TopView, GM.CurrentCameraMode);
        Assert.Equal("Unlocked", Find("Camera").GetComponent<Text>().text);
        Assert.DoesNotContain("Ad:", Do("press Camera"));
        Assert.Equal(GameManager.CameraMode.FrontView, GM.CurrentCameraMode);
    }

    [Fact]
    public void SkinsUnlockThroughTheVideoAndStaySelected()
    {
        Do("press Play", "wait 1", "press Skins");
        Assert.True(GM.PauseGame);
        // Skin_0 needs no video.
        Assert.DoesNotContain("Ad:", Do("press Skin_0"));
        Assert.Equal("Skin_0", GM.VendingMachineRenderer.materials[0].name);
        Assert.Contains("Ad: rewardedVideo", Do("press Skin_1"));
        // Skin unlocks store 1 as the reward, while the camera unlock stores 2.
        Assert.Equal(1, PlayerPrefs.GetInt("RewardVideoReward"));
        Assert.Equal("Skin_1", GM.VendingMachineRenderer.materials[0].name);
        Assert.True(GM.NewSkinsTextObject.activeSelf);
        Do("press Skin_2", "press Close");
        Assert.False(GM.NewSkinsTextObject.activeSelf);
        Assert.True(Shown("InGame"));
        // The restart keeps the same prefs file, so the last selected skin, Skin_2, is loaded
        // again.
        Program.Start();
        Do("wait 4");
        Assert.Equal("Skin_2", GM.VendingMachineRenderer.materials[0].name);
    }

    [Fact]
    public void TutorialStepsThroughItsPanelsAndHidesItself()
    {
        Do("press Play", "wait 1", "press Tutorial", "press Next");
        Assert.True(Shown("Tut_1"));
        Do("key Keypad1", "key Keypad1");
        for (int n = 2; n <= 5; n++)
        {
            Do("press Next");
            Assert.True(Shown("Tut_" + n));
        }
        Do("press Next");
        Assert.False(GM.UI_Tutorial.activeSelf);
        // A reopened tutorial is still visible at 10.5 seconds and gone by 11.5.
        Do("press Tutorial", "wait 10.5");
        Assert.True(GM.UI_Tutorial.activeSelf);
        Do("wait 1");
        Assert.False(GM.UI_Tutorial.activeSelf);
    }

    [Fact]
    public void StartGameSwitchesPanelsBehindTheFader()
    {
        Image fader = Find("Fader").GetComponent<Image>();
        Do("press Play");
        Assert.True(fader.color.a > 0);
        Assert.True(Shown("MainMenu"));
        // Panels switch while the fader still covers the screen, and it is fully clear by 1.6
        // seconds.
        Do("wait 0.6");
        Assert.True(Shown("InGame"));
        Assert.True(fader.color.a > 0);
        Do("wait 1");
        Assert.Equal(0, fader.color.a);
    }

    [Fact]
    public void HouseAdGrowsAndShrinks()
    {
        Transform ad = Find("HouseAd").transform;
        // Samples the scale after each of 80 zero-length waits. The lowest sample must be near 1
        // and the highest near 1.1.
        float[] scales = Enumerable.Range(0, 80).Select(i =>
        {
            Do("wait 0");
            return ad.localScale.x;
        }).ToArray();
        Assert.InRange(scales.Min(), 1, 1.005f);
        Assert.InRange(scales.Max(), 1.095f, 1.1f);
    }

    [Fact]
    public void ClawGrabsFromTheFrontViewOnly()
    {
        Do("press Play", "wait 1");
        Assert.True(Shown("ControlsMenu"));
        ClawController claw = GM.GetComponent<ClawController>();
        // In the top view a click on a row leaves the claw at height 3.
        Do("key K", "click Row_1", "key L");
        Assert.Equal(3, claw.Claw.position.y);
        // Two clicks 0.2 seconds apart lower the claw with the hook motors at -50. After 0.9
        // seconds they turn to 50, and two seconds later the claw is back at 3 with the motors at
        // -50.
        Do("click Row_1", "wait 0.2", "click Row_1");
        Assert.True(claw.Claw.position.y < 3);
        Assert.All(claw.Hooks, h => Assert.Equal(-50, h.HJ.motor.targetVelocity));
        Do("wait 0.9");
        Assert.All(claw.Hooks, h => Assert.Equal(50, h.HJ.motor.targetVelocity));
        Do("wait 2");
        Assert.Equal(3, claw.Claw.position.y);
        Assert.All(claw.Hooks, h => Assert.Equal(-50, h.HJ.motor.targetVelocity));
    }

    [Fact]
    public void MoneyShowsAsDollarsAndCents()
    {
        // Cents are split into zero-padded dollars and cents, so 1234 becomes "$:12,34" and 5
        // becomes "$:00,05".
        Assert.Equal("$:12,34", GM.CentsToString(1234));
        Assert.Equal("$:00,05", GM.CentsToString(5));
        Assert.Equal("$:01,00", GM.CentsToString(100));
        // Adding 10000 cents shows "$: 99,99", with a space after the colon.
        GM.AddMoney(10000);
        Assert.Equal("$: 99,99", Money);
    }

    [Fact]
    public void EveryThirdFinishAsksForARatingAndLevelFourShowsTheInterstitial()
    {
        Do("press Play", "wait 1");
        // Five levels are won in a row, with Next pressed after each.
        string[] finishes = new string[5];
        for (int i = 0; i < 5; i++)
        {
            finishes[i] = Win();
            Do("press Next");
        }
        // Only the third finish opens the rating page, and the fourth shows an interstitial in
        // place of the video ad.
        Assert.DoesNotContain("Open URL", finishes[0] + finishes[1]);
        Assert.Contains("Open URL: https://example.com/rate", finishes[2]);
        Assert.Contains("Interstitial: 0", finishes[3]);
        Assert.DoesNotContain("Ad: video", finishes[3]);
        // Next after the last level plays that level again.
        Assert.Equal(4, GM.CurrentLevel);
        // Level 4 marks three rows.
        Assert.Equal(3, GM.VendingRows.Count(r => r.Arrow.activeSelf));
    }
}
