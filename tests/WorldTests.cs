/*
 * Plays levels and steers the snake onto water, quicksand, ice and a spawned tree, and across a
 * chunk border. The speed modifier is read from the head's PlayerController. Nearest picks the
 * closest tagged box collider whose parent is a chunk, and Flat measures distance on the ground
 * plane, ignoring height. The border test checks that the head, trail and clouds are shifted, that
 * a 3×3 set of chunks is rebuilt and that pooled objects are parked away.
 */
using System;
using System.Linq;
using Ara;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static SessionSteps;

public class WorldTests
{
    static float Modifier => Snake.BodyParts[0].GetComponent<PlayerController>().lastSpeedModifier;

    /// <summary>
    /// Tagged colliders whose direct parent has no ChunkGenerator are skipped.
    /// </summary>
    static Vector3 Nearest(string tag) => UnityEngine.Object.FindObjectsOfType<BoxCollider>()
        .Where(c => c.CompareTag(tag) && c.transform.parent?.GetComponent<ChunkGenerator>() != null)
        .Select(c => c.transform.position).OrderBy(p => (p - Head).magnitude).First();

    static float Flat(Vector3 v) => MathF.Sqrt(v.x * v.x + v.z * v.z);

    /// <summary>
    /// Each case has its own seed, which sets the generated layout.
    /// </summary>
    [Theory]
    [InlineData("Water", 0.75f, 1)]
    [InlineData("Quicksand", 0.5f, 2)]
    public void WaterAndQuicksandSlowTheSnake(string tag, float modifier, int seed)
    {
        using var s = new Session(seed);
        s.PlayLevel();
        var target = Nearest(tag);
        // Steers for up to 15 s until the modifier equals the expected value.
        s.SteerTo(() => target, 15, () => Modifier == modifier);
        Assert.Equal(modifier, Modifier);
        var from = Head;
        s.Run("wait 0.2");
        // The upper bound is 2.5 × modifier × 0.2 s plus a tolerance: for water, 2.5 × 0.75 × 0.2
        // + 0.01 = 0.385.
        Assert.InRange(Flat(Head - from), 0.01f, 2.5f * modifier * 0.2f + 0.01f);
    }

    [Fact]
    public void AnObstacleStopsTheHeadOrTurnsItAside()
    {
        using var s = new Session();
        s.PlayLevel();
        // Stick (0.5, 0.5) points along world +x, so the tree is placed 1.5 units ahead of the
        // head and 1 unit lower.
        s.Run("stick 0.5 0.5", "wait 0.5");
        var tree = Head + new Vector3(1.5f, -1, 0);
        s.Spawn(WorldObjects.BlockType.Tree, tree);
        s.Run("wait 1.5");
        var stopped = Head;
        s.Run("wait 0.5");
        // The head stays still and short of the tree.
        Assert.Equal(stopped, Head);
        Assert.True(Head.x < tree.x - 0.3f);

        // Stick (0, 1) turns the head diagonally. It must slide past without entering the 0.3
        // square around the tree and end beyond tree.z + 0.5.
        s.Run("stick 0 1");
        for (int i = 0; i < 10; i++)
        {
            s.Run("wait 0.1");
            Assert.False(Math.Abs(Head.x - tree.x) < 0.3f && Math.Abs(Head.z - tree.z) < 0.3f, $"head inside the tree at {Head}");
        }
        Assert.True(Head.z > tree.z + 0.5f);
    }

    [Fact]
    public void IceSpeedsTheSnakeUpInAPurchasedLevel()
    {
        using var s = new Session();
        // The purchase comes first so that level 4, three Next clicks on, can be played.
        IAPManager.Instance.ProcessPurchase(new PurchaseEventArgs(new Product("com.map.package")));
        s.Run("wait 0.1", "click Next", "wait 0.5", "click Next", "wait 0.5", "click Next", "wait 0.5");
        Assert.Equal("Level 4", Text("LevelName"));
        s.PlayLevel();
        Assert.Equal("level4", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        var ground = Nearest("Ice");
        s.SteerTo(() => ground, 10, () => Modifier > 1);
        s.Run("wait 1.5");
        Assert.Equal(1.15f, Modifier);
        var from = Head;
        s.Run("wait 0.2");
        // On ice the head covers more than the base 2.5 × 0.2 = 0.5 units in 0.2 s.
        Assert.True((Head - from).magnitude > 2.5f * 0.2f);
    }

    [Fact]
    public void CrossingABorderRecentresTheWorldAndRecyclesChunks()
    {
        using var s = new Session();
        s.PlayLevel();
        var clouds = UnityEngine.Object.FindObjectsOfType<RandomCloudFloating>().Select(c => c.transform).ToList();
        var cloudsBefore = clouds.Select(c => c.position).ToList();
        var trail = Snake.BodyParts[0].GetComponent<AraTrail>();
        // Steers along +x at the current z. Until currentLocation.x becomes 1, each check saves
        // the cloud positions, so cloudsBefore holds the positions from just before the recentre.
        s.SteerTo(() => new Vector3(20, 0, Head.z), 15, () =>
        {
            if (MapGenerator.Instance.currentLocation.x == 1) return true;
            cloudsBefore = clouds.Select(c => c.position).ToList();
            return false;
        });
        Assert.Equal(1, MapGenerator.Instance.currentLocation.x);
        // After recentring, the head is shifted back to between 0 and 2 on x, and the trail points
        // are shifted with it, all within 8 units behind.
        Assert.InRange(Head.x, 0, 2);
        Assert.All(trail.points, p => Assert.InRange(p.position.x, Head.x - 8, Head.x + 0.01f));
        Assert.All(clouds.Zip(cloudsBefore), c =>
        {
            float dx = c.First.position.x - c.Second.x;
            // Each cloud is either moved back 15 with the world or moved forward 30.
            Assert.True(Math.Abs(dx + 15) < 0.5f || Math.Abs(dx - 30) < 0.5f, $"cloud moved {dx}");
        });

        s.Run("wait 1");
        var chunks = UnityEngine.Object.FindObjectsOfType<ChunkGenerator>();
        // Around the new centre x = 1 there are 9 chunks in columns 0, 1 and 2, each rebuilt with
        // at least 225 blocks, and the pool's direct children are parked at x = -1000.
        Assert.Equal(9, chunks.Length);
        Assert.Equal(new[] { 0f, 1f, 2f }, chunks.Select(c => c.GetChunk().x).Distinct().OrderBy(x => x));
        Assert.All(chunks, c => Assert.True(c.chunkBlocks.Count >= 225));
        var pool = WorldObjects.Instance.transform;
        var pooled = pool.GetComponentsInChildren<Transform>().Where(t => t.parent == pool).ToList();
        Assert.NotEmpty(pooled);
        Assert.All(pooled, t => Assert.Equal(-1000, t.position.x));
    }
}
