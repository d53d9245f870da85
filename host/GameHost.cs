using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

/// <summary>
/// Plays Unity's part: registers the build scenes, starts at scene 0 and runs frames as it reads commands.
/// </summary>
public class GameHost
{
    public bool quit;

    public GameHost(bool screenshotMode = false)
    {
        Engine.Reset();
        Scenes.Register(screenshotMode);
        Application.quitting += () => quit = true;
        Engine.Start();
        Engine.Frame();
    }

    static bool Number(string text, out float value) =>
        float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);

    static T OnScreen<T>(string name) where T : Behaviour =>
        UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.enabled && c.name == name);

    /// <summary>Runs one command line.</summary>
    public void Execute(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        float x = 0, y = 0;
        switch (w[0])
        {
            case "click" when w.Length == 2:
                var button = OnScreen<Button>(w[1]);
                if (button == null) { Console.WriteLine($"no button {w[1]} on the screen"); return; }
                EventSystem.current.SetSelectedGameObject(button.gameObject);
                button.onClick.Invoke();
                return;
            case "slide" when w.Length == 3 && Number(w[2], out x) && x >= 0 && x <= 1:
                var slider = OnScreen<Slider>(w[1]);
                if (slider == null) { Console.WriteLine($"no slider {w[1]} on the screen"); return; }
                slider.normalizedValue = x;
                return;
            case "stick" when w.Length == 3 && Number(w[1], out x) && Number(w[2], out y) && Math.Abs(x) <= 1 && Math.Abs(y) <= 1:
                if (GameObject.Find("Joystick") == null) { Console.WriteLine("no joystick on the screen"); return; }
                CrossPlatformInputManager.SetAxis("Horizontal", x);
                CrossPlatformInputManager.SetAxis("Vertical", y);
                return;
            case "touch" when w.Length == 3 && Number(w[1], out x) && Number(w[2], out y):
                Input.Press(new Vector2(x, y));
                return;
            case "lift" when w.Length == 1:
                Input.Lift();
                return;
            case "wait" when w.Length == 2 && Number(w[1], out x) && x >= 0:
                for (int i = 0; i < Math.Round(x / Engine.FrameTime) && !quit; i++) Engine.Frame();
                return;
            case "send" when w.Length == 3:
                Send(w[1], w[2]);
                return;
            case "show" when w.Length == 1:
                Show();
                return;
        }
        Console.WriteLine($"not understood: {line}");
    }

    /// <summary>Calls a public method with no arguments, as an inspector button does.</summary>
    static void Send(string name, string method)
    {
        var target = GameObject.Find(name);
        var call = target?.GetComponentsInChildren<Component>().Where(c => c.gameObject == target)
            .Select(c => (c, m: c.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes)))
            .FirstOrDefault(p => p.m != null);
        if (call?.m == null) { Console.WriteLine($"no method {method} on {name} on the screen"); return; }
        call.Value.m.Invoke(call.Value.c, null);
    }

    static void Show()
    {
        var scene = SceneManager.GetActiveScene();
        Console.WriteLine($"scene {scene.name}, time scale {Time.timeScale:0.##}");
        foreach (var t in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => t.enabled))
            Console.WriteLine($"text {t.name}: {t.text.Replace("\n", " / ")}");
        foreach (var b in UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.enabled))
            Console.WriteLine($"button {b.name}");
        foreach (var s in UnityEngine.Object.FindObjectsOfType<Slider>().Where(s => s.enabled))
            Console.WriteLine($"slider {s.name}: {s.normalizedValue:0.00}");
        var snake = UnityEngine.Object.FindObjectOfType<SnakeMovement>();
        if (snake != null)
        {
            Console.WriteLine($"snake: head {snake.BodyParts[0].position}, {snake.BodyParts.Count} parts, speed modifier " +
                              $"{snake.BodyParts[0].GetComponent<PlayerController>().lastSpeedModifier:0.00}");
            var chunks = UnityEngine.Object.FindObjectsOfType<ChunkGenerator>();
            Console.WriteLine($"map: chunk {MapGenerator.Instance.currentLocation}, {chunks.Length} chunks, " +
                              $"{chunks.Sum(c => c.chunkBlocks.Count)} pooled objects in use");
        }
        var music = AudioController.Instance?.GetComponentsInChildren<AudioSource>().FirstOrDefault(s => s.loop && s.isPlaying);
        Console.WriteLine($"music: {(music == null ? "none" : $"{music.clip.name} at volume {music.volume:0.00}")}; effects volume {AudioListener.volume:0.00}");
    }
}
