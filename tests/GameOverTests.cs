/*
 * Drives whole games through Session and the stub engine, and reads the printed output for sounds,
 * logs, shares and leaderboard reports. The tests check each way a run ends: the timer beeping,
 * turning red and running out, or the snake hitting its tail or an enemy. They also check the high
 * score kept in PlayerPrefs, the Restart, Menu and Share buttons, screenshot mode and the
 * inspector buttons. Each test opens its own Session in a using declaration, so it is disposed
 * when the test returns.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static SessionSteps;

public class GameOverTests
{
    /// <summary>
    /// Places an Enemy2 block 0.9 units ahead of the head, along the first body part's forward and
    /// 0.4 lower. It then waits half a second so the snake runs into it, and returns what was
    /// printed meanwhile.
    /// </summary>
    static string HitEnemy(Session s)
    {
        s.Spawn(WorldObjects.BlockType.Enemy2, Head + Snake.BodyParts[0].forward * 0.9f + new Vector3(0, -0.4f, 0));
        return s.Run("wait 0.5");
    }

    [Fact]
    public void TheTimerBeepsTurnsRedAndRunsOut()
    {
        using var s = new Session();
        s.PlayLevel();
        var beeps = new int[31];
        string printed = "";
        // At most 400 circles of 0.1 seconds, about 40 seconds of play, and the loop stops as soon
        // as the game is over.
        for (int i = 0; i < 400 && GameManager.Instance.gameRunning; i++)
        {
            printed = s.Circle(0.1f);
            // Skips the first three characters of the timer text and reads the rest as the whole
            // seconds shown, which must stay below 31 to index beeps.
            int shown = int.Parse(Text("Timer").Substring(3));
            // Beeps printed during this step are counted under the second shown at its end.
            beeps[shown] += Regex.Matches(printed, "sound: beep").Count;
            var red = UnityEngine.Object.FindObjectOfType<Timer>().GetComponent<TMPro.TMP_Text>().color.Equals(Color.red);
            Assert.Equal(shown < 6, red);
        }
        Assert.All(beeps.Skip(11), b => Assert.Equal(0, b));
        // Read by second shown: four beeps at 0, 1 and 2, two at 3, 4 and 5, one at 6 to 10, and
        // none from 11 up.
        Assert.Equal(new[] { 4, 4, 4, 2, 2, 2, 1, 1, 1, 1, 1 }, beeps.Take(11));
        Assert.Contains("sound: time-out", printed);
        Assert.True(Shows("Restart"));
        // Game over leaves the game paused.
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void HittingTheTailOrAnEnemyEndsTheGameAndKeepsTheHighScore()
    {
        using var s = new Session();
        s.PlayLevel();
        // Six tail pieces are added and the snake keeps circling, so it runs into its own tail.
        s.Circle(2);
        for (int i = 0; i < 6; i++) s.Run("send Snake AddTailPiece");
        var printed = s.Circle(5);
        Assert.Contains("PLAYER COLLISION", printed);
        Assert.Contains("sound: tail-hit", printed);
        Assert.True(Shows("Restart") && Shows("Menu") && Shows("Share"));
        float saved = PlayerPrefs.GetFloat("level1");
        Assert.InRange(saved, 1, 6);
        // The shown score is the saved value times 1000, truncated: a saved 3.2 shows "Score:
        // 3200".
        Assert.Equal($"Score: {(int)(saved * 1000)}\nNEW HIGHSCORE", Text("FinalScore"));
        Assert.Contains($"leaderboard YOUR_LEVEL_1_LEADERBOARD_ID: reported {(int)(saved * 1000)}", printed);

        // The six-second wait lets the countdown end before the next run.
        s.Run("click Restart", "wait 1.2", "wait 6");
        printed = HitEnemy(s);
        Assert.Contains("ENEMY COLLISION", printed);
        Assert.Contains("sound: enemy-hit", printed);
        Assert.DoesNotContain("NEW HIGHSCORE", Text("FinalScore"));
        // The second run lasts about half a second and is shorter than the saved one, so it
        // neither claims a high score nor changes the stored value.
        Assert.Equal(saved, PlayerPrefs.GetFloat("level1"));
    }

    [Fact]
    public void RestartSkipsTheLoadingRunAndMenuReturnsToTheLevel()
    {
        using var s = new Session();
        // Next then Previous returns the menu to level 1 before it is played.
        s.Run("click Next", "wait 0.5", "click Previous", "wait 0.5");
        s.PlayLevel();
        HitEnemy(s);
        s.Run("click Restart", "wait 1.2");
        // Restart goes straight to the countdown at 3, with the snake back at its starting speed
        // and no loading text.
        Assert.Equal("3", Text("Countdown"));
        Assert.DoesNotContain("text Loading", s.Run("show"));
        Assert.Equal(2.5f, Snake.speed);
        s.Run("wait 6");
        Assert.True(GameManager.Instance.gameRunning);

        HitEnemy(s);
        s.Run("click Menu", "wait 1.2");
        Assert.Equal("Menu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // The menu lists level 1 with its saved score times 1000.
        Assert.Equal(("Level 1", ((int)(PlayerPrefs.GetFloat("level1") * 1000)).ToString()), (Text("LevelName"), Text("LevelScore")));
        Assert.Equal(1, Time.timeScale);
        Assert.False(SessionManager.Instance.levelPlayed);
    }

    [Fact]
    public void ShareSendsTheScreenshotWithTheLine()
    {
        using var s = new Session();
        s.PlayLevel();
        HitEnemy(s);
        var printed = s.Run("click Share", "wait 0.5");
        // The screenshot is written under the session's data folder.
        var shot = Path.Combine(s.dataPath, "snakeScout.png");
        Assert.True(File.Exists(shot));
        Assert.Contains($"If you can beat my high score in SnakeScout, I'll buy you dinner.", printed);
        // The NativeShare stub prints the file path and its mime type.
        Assert.Contains($"with {shot} (image/png)", printed);
    }

    [Fact]
    public void ScreenshotModeHidesTheTimerTheSnakeAndWhatCanBeHit()
    {
        // Screenshot mode blanks the timer and hides every snake renderer, and its chunks hold no
        // pickup or enemy blocks but still hold water.
        using var s = new Session(screenshotMode: true);
        s.PlayLevel();
        Assert.Equal("", Text("Timer"));
        Assert.All(Snake.GetComponentsInChildren<MeshRenderer>(), r => Assert.False(r.enabled));
        var chunks = UnityEngine.Object.FindObjectsOfType<ChunkGenerator>();
        Assert.DoesNotContain(chunks.SelectMany(c => c.chunkBlocks), b => b.CompareTag("Pickup") || b.CompareTag("Enemy"));
        Assert.Contains(chunks.SelectMany(c => c.chunkBlocks), b => b.CompareTag("Water"));
    }

    [Fact]
    public void InspectorButtonsRunTheirMethods()
    {
        // The level1 key exists from the start, so the final HasKey check shows that the wipe
        // removed it.
        using var s = new Session(beforeStart: () => PlayerPrefs.SetFloat("level1", 3));
        s.PlayLevel();
        // A send to a method that Snake lacks prints an error instead of throwing.
        Assert.Contains("no method Fly on Snake", s.Run("send Snake Fly"));
        s.Run("send Snake AddTailPiece");
        Assert.Equal(6, Snake.BodyParts.Count);
        var tester = UnityEngine.Object.FindObjectOfType<ObjectPoolTester>();
        s.Run("send ObjectPoolTester SpawnObjectHere", "send ObjectPoolTester SpawnObject");
        // The two spawn buttons each place a Pickup at testLocation, and just one of them parents
        // it to the tester.
        var spawned = UnityEngine.Object.FindObjectsOfType<Pickup>().Where(p => p.transform.position == tester.testLocation).ToList();
        Assert.Equal(2, spawned.Count);
        Assert.Single(spawned, p => p.transform.parent == tester.transform);
        Assert.Contains("current free:", s.Run("send WorldObjects DumpChunksInfo"));
        // Line breaks are turned into " | " so the entry for the -1, -1 key can be matched with
        // the end of its line.
        Assert.Contains("-1+-1 |", s.Run("send MapGenerator DumpHashtableData").Replace("\n", " | "));
        s.Run("send MenuController WipePlayerPrefs");
        Assert.False(PlayerPrefs.HasKey("level1"));
    }
}
