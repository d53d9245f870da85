/*
 * Exercises the main menu through a Session: browsing levels with saved scores and lock state,
 * ignoring taps during the press animation, settings kept across two sessions that share one save
 * folder, credits, leaderboard reports on sign-in, unlocking through a purchase, quitting,
 * rejected commands and a response-status helper. A button counts as shown only while a Button
 * object with that name exists, and texts are read by object name. Saved scores are seeded through
 * beforeStart so they are in place when the game starts.
 */
using System.IO;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static SessionSteps;

public class MenuTests
{
    [Fact]
    public void BrowsingLevelsShowsNameScoreAndButtonsWithinBounds()
    {
        // The saved 12.345 for level 2 is shown as 12345, the stored value times 1000.
        using var s = new Session(beforeStart: () => PlayerPrefs.SetFloat("level2", 12.345f));
        Assert.Equal(("Level 1", "000000"), (Text("LevelName"), Text("LevelScore")));
        // Level 1 can be played and has no Previous button. Level 2 is locked and shows Purchase
        // instead of Play.
        Assert.True(Shows("Play") && !Shows("Purchase") && !Shows("Previous"));
        Assert.Contains("no button Previous on the screen", s.Run("click Previous"));

        s.Run("click Next", "wait 0.5");
        Assert.Equal(("Level 2", "12345"), (Text("LevelName"), Text("LevelScore")));
        Assert.True(Shows("Purchase") && !Shows("Play") && Shows("Previous"));

        // Nine clicks from level 2 would pass level 10, but at level 10 there is no Next button,
        // so the last click changes nothing.
        for (int i = 0; i < 9; i++) s.Run("click Next", "wait 0.5");
        Assert.Equal("Level 10", Text("LevelName"));
        Assert.False(Shows("Next"));

        // A 700 px drag to the right goes back one level. The 100 px drag that follows leaves the
        // level unchanged.
        s.Run("touch 200 900", "wait 0.1", "touch 900 900", "wait 0.1", "lift", "wait 0.1");
        Assert.Equal("Level 9", Text("LevelName"));
        s.Run("touch 500 900", "wait 0.1", "touch 600 900", "wait 0.1", "lift", "wait 0.1");
        Assert.Equal("Level 9", Text("LevelName"));
    }

    [Fact]
    public void TapsDuringThePressAnimationAreIgnored()
    {
        using var s = new Session();
        // The second click comes 0.1 s after the first, while the press is still animating, so
        // only one step is taken.
        s.Run("click Next", "wait 0.1", "click Next", "wait 0.5");
        Assert.Equal("Level 2", Text("LevelName"));
    }

    [Fact]
    public void SettingsAreSavedAndAppliedOnTheNextStart()
    {
        // With a given dataPath the Session keeps the folder, so the second session can read it
        // and the test deletes it at the end.
        var data = Directory.CreateTempSubdirectory().FullName;
        using (var s = new Session(dataPath: data))
        {
            s.Run("click Settings", "wait 0.5");
            Assert.True(Shows("Back") && !Shows("Play"));
            Assert.Equal("Input: Joystick", Text("Controls"));
            // The slider values are not the printed volumes: Music 0.8 and Effects 0.2 print as
            // 0.55 and 0.01.
            s.Run("slide Music 0.8", "slide Effects 0.2", "click Controls", "wait 0.5");
            Assert.Equal("Input: Touch", Text("Controls"));
            Assert.Contains("music: music1 at volume 0.55; effects volume 0.01", s.Run("show"));
            s.Run("click Back", "wait 0.5");
            Assert.True(Shows("Play") && !Shows("Back"));
        }
        // A new session on the same folder applies the saved volumes at start, before any menu
        // opens.
        using (var s = new Session(dataPath: data))
        {
            Assert.Contains("music: music1 at volume 0.55; effects volume 0.01", s.Run("show"));
            s.Run("click Settings", "wait 0.5");
            Assert.Contains("slider Music: 0.80", s.Run("show"));
            Assert.Equal("Input: Touch", Text("Controls"));
        }
        Directory.Delete(data, true);
    }

    [Fact]
    public void CreditsOpenAndClose()
    {
        using var s = new Session();
        s.Run("click Credits", "wait 0.5");
        Assert.Contains("text CreditsText:", s.Run("show"));
        Assert.False(Shows("Play"));
        s.Run("click Back", "wait 0.5");
        Assert.DoesNotContain("text CreditsText:", s.Run("show"));
        Assert.True(Shows("Play"));
    }

    [Fact]
    public void SignInReportsSavedScoresAndTheTotalAndShowsTheBoards()
    {
        using var s = new Session(beforeStart: () =>
        {
            PlayerPrefs.SetFloat("level1", 10.5f);
            PlayerPrefs.SetFloat("level3", 4f);
        });
        // Signing in reports each saved level as its score times 1000 and reports the total: 10.5
        // + 4 = 14.5 gives 14500. Level 2, which has no save, is left out.
        var printed = s.Run("click Leaderboards", "wait 0.5");
        Assert.Contains("leaderboards:", printed);
        Assert.Contains("YOUR_LEVEL_1_LEADERBOARD_ID: 10500", printed);
        Assert.Contains("YOUR_LEVEL_3_LEADERBOARD_ID: 4000", printed);
        Assert.Contains("YOUR_TOTAL_LEADERBOARD_ID: 14500", printed);
        Assert.DoesNotContain("YOUR_LEVEL_2_LEADERBOARD_ID", printed);
    }

    [Fact]
    public void UnpaidPurchaseKeepsLevelsLockedAndAPaidOneOpensThem()
    {
        using var s = new Session();
        // Clicking Purchase only starts the purchase, so the level stays locked and nothing is
        // saved under "package".
        var printed = s.Run("click Next", "wait 0.5", "click Purchase", "wait 0.5");
        Assert.Contains("Purchasing product asychronously: 'com.map.package'", printed);
        Assert.True(Shows("Purchase") && !Shows("Play"));
        Assert.False(PlayerPrefs.HasKey("package"));

        // A completed purchase is simulated by calling ProcessPurchase directly with the product
        // id.
        IAPManager.Instance.ProcessPurchase(new PurchaseEventArgs(new Product("com.map.package")));
        s.Run("wait 0.1");
        Assert.True(Shows("Play") && !Shows("Purchase"));
        Assert.Equal(1, PlayerPrefs.GetInt("package"));
        // Eight clicks from level 2 reach level 10, which can be played, so one package unlocks
        // all the later levels.
        for (int i = 0; i < 8; i++) s.Run("click Next", "wait 0.5");
        Assert.Equal("Level 10", Text("LevelName"));
        Assert.True(Shows("Play"));
    }

    [Fact]
    public void ExitQuitsTheGame()
    {
        using var s = new Session();
        s.Run("click Exit");
        // The host records the quit in a flag, so the test process keeps running.
        Assert.True(s.host.quit);
    }

    [Fact]
    public void CommandsThatAreNotUnderstoodChangeNothing()
    {
        using var s = new Session();
        // Unknown verbs and out-of-range slider values print "not understood", and commands aimed
        // at absent controls print "no … on the screen". Either way the menu stays on level 1.
        Assert.Contains("not understood: jump", s.Run("jump"));
        Assert.Contains("not understood: slide Music 2", s.Run("slide Music 2"));
        Assert.Contains("no slider Music on the screen", s.Run("slide Music 0.3"));
        Assert.Contains("no joystick on the screen", s.Run("stick 1 0"));
        Assert.Equal("Level 1", Text("LevelName"));
    }

    [Fact]
    public void OnlyPositiveStatusesAreSuccesses()
    {
        Assert.True(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Success));
        Assert.True(CommonTypesUtil.StatusIsSuccess(ResponseStatus.SuccessWithStale));
        // A status of 0 is not a success.
        Assert.False(CommonTypesUtil.StatusIsSuccess((ResponseStatus)0));
        Assert.False(CommonTypesUtil.StatusIsSuccess(ResponseStatus.Timeout));
    }
}
