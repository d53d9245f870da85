/*
 * Drives the game through an in-process Session with text commands and checks live scene state:
 * loading a level and its countdown, joystick and touch steering, picking something up, and
 * finding chunks. Each test uses its own Session in a using block, so console capture ends and the
 * temporary save folder is deleted when the test finishes. Most tests start a level through
 * PlayLevel, whose waits of 1.2, 8 and 6 seconds match the stages the first test walks through one
 * at a time.
 */
using System;
using System.IO;
using System.Linq;
using Ara;
using UnityEngine;
using Xunit;
using static SessionSteps;

public class LevelTests
{
    [Fact]
    public void PlayingALevelLoadsReloadsCountsDownAndRuns()
    {
        using var s = new Session();
        // After 1.2 s the level scene is active but still loading, with the snake speed at 50 and
        // time running normally.
        s.Run("click Play", "wait 1.2");
        Assert.Equal("level1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("Loading...", Text("Loading"));
        Assert.Equal(50, Snake.speed);
        Assert.Equal(1, Time.timeScale);

        // At 9.2 s the countdown has started: time is frozen at scale 0 and the snake has its
        // playing speed of 2.5.
        Assert.Contains("music: music1 at volume 0.15", s.Run("wait 8", "show"));
        Assert.Equal(2.5f, Snake.speed);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal("3", Text("Countdown"));
        Assert.Contains("sound: start", s.Run("wait 2.7"));
        Assert.Equal("2", Text("Countdown"));

        // 2.7 + 3.5 = 6.2 s into the countdown, just past the 6 s PlayLevel allows, so the
        // countdown text is gone and time runs again.
        var printed = s.Run("wait 3.5", "show");
        Assert.Contains("music: music1 at volume 0.15", printed);
        Assert.DoesNotContain("text Countdown", printed);
        Assert.Equal(1, Time.timeScale);
        Assert.True(GameManager.Instance.gameRunning && SessionManager.Instance.levelFullyLoaded);
        // A loose threshold of 0.5 units in 0.5 s only confirms that the head really moves.
        var head = Head;
        s.Run("wait 0.5");
        Assert.True((Head - head).magnitude > 0.5f);
    }

    [Fact]
    public void TheJoystickSteersTheHead()
    {
        using var s = new Session();
        s.PlayLevel();
        // Stick (1, 0) maps to the world direction (1, 0, -1), the same mapping SteerTo inverts:
        // for d = (1, 0, -1), h = (1 + 1) / 2 = 1 and v = 0.
        s.Run("stick 1 0", "wait 1");
        Assert.True(Vector3.Dot(Snake.BodyParts[0].forward, new Vector3(1, 0, -1).normalized) > 0.99f);
        // A small input of about 0.07 in length must leave the heading unchanged.
        s.Run("stick 0.05 -0.05", "wait 0.5");
        Assert.True(Vector3.Dot(Snake.BodyParts[0].forward, new Vector3(1, 0, -1).normalized) > 0.99f);
    }

    [Fact]
    public void WithTouchControlsTheJoystickIsGoneAndATouchSteers()
    {
        using var s = new Session();
        // Clicking Controls in Settings switches input from Joystick to Touch before the level
        // starts.
        s.Run("click Settings", "wait 0.5", "click Controls", "wait 0.5", "click Back", "wait 0.5");
        s.PlayLevel();
        Assert.Contains("no joystick on the screen", s.Run("stick 1 0"));
        s.Run("touch 1000 960", "wait 1");
        Assert.True(Vector3.Dot(Snake.BodyParts[0].forward, new Vector3(1, 0, -1).normalized) > 0.9f);
        // A tree whose top is under the finger: the snake keeps to the ground there.
        var ray = Camera.main.ScreenPointToRay(new Vector2(1000, 960));
        // The scalar (origin.y - 3.4) / -direction.y is the ray distance at which the finger ray
        // reaches height 3.4. For example, origin.y = 10 and direction.y = -0.5 give 13.2. The
        // point is then lowered by 2.93 before the tree is placed.
        s.Spawn(WorldObjects.BlockType.Tree, ray.origin + ray.direction * ((ray.origin.y - 3.4f) / -ray.direction.y) - new Vector3(0, 2.93f, 0));
        s.Run("wait 0.2");
        // The tighter 0.99 check shows that the heading set by the touch holds while the tree is
        // under the finger.
        Assert.True(Vector3.Dot(Snake.BodyParts[0].forward, new Vector3(1, 0, -1).normalized) > 0.99f);
        // The first touch is lifted before the next one, which steers toward (1, 0, 1).
        s.Run("lift", "touch 540 1400", "wait 1.5");
        Assert.True(Vector3.Dot(Snake.BodyParts[0].forward, new Vector3(1, 0, 1).normalized) > 0.9f);
    }

    [Fact]
    public void APickupGrowsTheTailAddsTimeAndIsNotSpawnedThereAgain()
    {
        using var s = new Session();
        s.PlayLevel();
        // Takes the nearest enabled pickup lying below height 1.5.
        var pickup = UnityEngine.Object.FindObjectsOfType<SphereCollider>()
            .Where(c => c.enabled && c.CompareTag("Pickup") && c.transform.position.y < 1.5f)
            .OrderBy(c => (c.transform.position - Head).magnitude).First();
        var spot = pickup.transform.position;
        var chunk = pickup.transform.parent.GetComponent<ChunkGenerator>();
        int seconds = (int)pickup.GetComponent<Pickup>().GetTimeAdd();
        // The first three characters of the timer text are skipped before its number is parsed.
        float timeLeft = float.Parse(Text("Timer").Substring(3));

        // Steers for at most 10 s and stops as soon as the body has more than five parts.
        var printed = s.SteerTo(() => spot, 10, () => Snake.BodyParts.Count > 5);
        Assert.Equal(6, Snake.BodyParts.Count);
        Assert.Equal(7, Snake.numOfPositionsToMaintain);
        Assert.Contains("sound: pickup", printed);
        // Up to 10 s of steering may have passed. For example, 60 s left plus a 5 s pickup must
        // read between 55 and 65.
        Assert.InRange(float.Parse(Text("Timer").Substring(3)), timeLeft + seconds - 10, timeLeft + seconds);
        var popup = UnityEngine.Object.FindObjectsOfType<PopupText>().Single();
        Assert.Equal($"+{seconds}s", popup.GetComponent<TMPro.TextMeshPro>().text);
        Assert.Equal(chunk.transform, popup.transform.parent);
        // The taken pickup leaves its chunk's block list, and the map records the spot so it isn't
        // spawned there again.
        Assert.DoesNotContain(pickup.gameObject, chunk.chunkBlocks);
        Assert.True(MapGenerator.Instance.PickupTakenHere(spot));
        // The popup is gone within 1.2 s.
        s.Run("wait 1.2");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<PopupText>());
    }

    [Fact]
    public void ChunksAreFoundOnBothSidesOfTheCentre()
    {
        using var s = new Session();
        s.Run("click Play", "wait 1.2");
        // Maps a world point to the coordinates of the chunk that contains it.
        Vector2 ChunkAt(float x, float z) => MapGenerator.Instance.GetChunkAt(new Vector3(x, 0, z)).GetComponent<ChunkGenerator>().GetChunk();
        var centre = MapGenerator.Instance.currentLocation;
        // Points just below zero on x or z fall into the lower neighbour chunk, and z = 14.9 still
        // falls in the centre chunk.
        Assert.Equal(new Vector2(centre.x - 1, centre.y), ChunkAt(-3, 2));
        Assert.Equal(new Vector2(centre.x + 1, centre.y - 1), ChunkAt(20, -0.5f));
        Assert.Equal(new Vector2(centre.x, centre.y), ChunkAt(0, 14.9f));
    }
}
