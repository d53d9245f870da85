using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A host in process, with its own save folder and a fixed seed, whose printed lines are kept.</summary>
sealed class Session : IDisposable
{
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;
    readonly bool ownData;
    public readonly string dataPath;
    public readonly GameHost host;

    /// <summary>Saved values in beforeStart are there when the game starts; a given dataPath is kept.</summary>
    public Session(int seed = 1, bool screenshotMode = false, Action beforeStart = null, string dataPath = null)
    {
        Console.SetOut(output);
        ownData = dataPath == null;
        this.dataPath = Application.persistentDataPath = dataPath ?? Directory.CreateTempSubdirectory().FullName;
        beforeStart?.Invoke();
        UnityEngine.Random.InitState(seed);
        host = new GameHost(screenshotMode);
    }

    /// <summary>Runs the commands and returns what they printed.</summary>
    public string Run(params string[] commands)
    {
        int from = output.GetStringBuilder().Length;
        foreach (var c in commands) host.Execute(c);
        return output.ToString().Substring(from);
    }

    public void Dispose()
    {
        Console.SetOut(console);
        if (ownData) Directory.Delete(dataPath, true);
    }
}

static class SessionSteps
{
    public static string Text(string name) => UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().First(t => t.name == name).text;
    public static bool Shows(string button) => UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Button>().Any(b => b.name == button);

    /// <summary>Places a pooled object with the scene's ObjectPoolTester, as its inspector does.</summary>
    public static string Spawn(this Session s, WorldObjects.BlockType type, Vector3 at)
    {
        var tester = UnityEngine.Object.FindObjectOfType<ObjectPoolTester>();
        tester.blockType = type;
        tester.testLocation = at;
        return s.Run("send ObjectPoolTester SpawnObject");
    }

    public static SnakeMovement Snake => UnityEngine.Object.FindObjectOfType<SnakeMovement>();
    public static Vector3 Head => Snake.BodyParts[0].position;

    /// <summary>From the menu into a running level: the loading run, the reload and 3-2-1-GO.</summary>
    public static string PlayLevel(this Session s) => s.Run("click Play", "wait 1.2", "wait 8", "wait 6");

    static float circleAngle;

    /// <summary>Turns the joystick round, a full turn every 1.5 s, so that the snake circles where it is.</summary>
    public static string Circle(this Session s, float seconds)
    {
        var printed = new System.Text.StringBuilder();
        for (float t = 0; t < seconds - 0.01f; t += 0.1f)
        {
            circleAngle += 24 * Mathf.Deg2Rad;
            float dx = MathF.Cos(circleAngle), dz = MathF.Sin(circleAngle);
            printed.Append(s.Run(FormattableString.Invariant($"stick {(dx - dz) / 2:0.###} {(dx + dz) / 2:0.###}"), "wait 0.1"));
        }
        return printed.ToString();
    }

    /// <summary>Holds the joystick toward a world point for up to the given time, or until reached.</summary>
    public static string SteerTo(this Session s, Func<Vector3> target, float seconds, Func<bool> done)
    {
        var printed = new System.Text.StringBuilder();
        for (float t = 0; t < seconds && !done(); t += 0.1f)
        {
            Vector3 d = target() - Head;
            float h = (d.x - d.z) / 2, v = (d.x + d.z) / 2, m = Math.Max(Math.Abs(h), Math.Abs(v));
            printed.Append(s.Run(FormattableString.Invariant($"stick {h / m:0.###} {v / m:0.###}"), "wait 0.1"));
        }
        return printed.ToString();
    }
}
