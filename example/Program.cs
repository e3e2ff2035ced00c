// The start, playing Unity's part: it builds the scene, turns typed lines into mouse, touch and button presses,
// runs the frames and prints what a player would see and hear.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Printed whenever a line matches no command.
    /// </summary>
    private const string Help = "commands: mouse X Y, touch X Y, release, frames N, play, retry, menu, about, mute, clear, exit";
    /// <summary>
    /// One clip for every button, played before the button's action.
    /// </summary>
    private static readonly AudioClip click = new("Click");

    public static void Main()
    {
        bool running = true;
        // Execute raises this during the exit line, so the loop neither prints after that line nor
        // reads another.
        Application.quitting += () => running = false;
        var gc = BuildScene();
        // One frame runs first so each shown script has had Start before anything is printed.
        Scene.RunFrame();
        Print(gc);
        // ReadLine gives null at the end of input, which also ends the loop.
        while (running && Console.ReadLine() is string line)
        {
            if (!Execute(gc, line))
                Console.WriteLine(Help);
            else if (running)
                Print(gc);
        }
    }

    // Serialized fields are set as Unity's scene loading sets them; prefabs stay out of the scene
    public static GameController BuildScene()
    {
        Scene.Clear();
        // The MainCamera tag is how Camera.main finds it; at z = −10 the world-to-screen mapping
        // is centred on x = 0, y = 0.
        var camera = Add("Main Camera", "MainCamera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraShake>();

        // Instantiate copies these three components, fields and all, into each clone named
        // Explosion(Clone).
        var explosion = new GameObject("Explosion");
        explosion.AddComponent<ParticleSystem>();
        explosion.AddComponent<AudioSource>();
        explosion.AddComponent<Destroy>();

        var player = Add("Player", "Player");
        player.AddComponent<SpriteRenderer>();
        // With enemy radius 0.3, the player and an enemy overlap when their centres are less than
        // 0.7 apart.
        player.AddComponent<Collider2D>().radius = 0.4f;
        // The trail is the player's own particle system, on the same object.
        Serialize(player.AddComponent<Player>(), ("lerpSpeed", 5f), ("particleTrail", player.AddComponent<ParticleSystem>()),
            ("explosionPrefab", explosion), ("deathAudio", new AudioClip("PlayerExplosion")));

        var controller = Add("GameController", "GameController");
        controller.AddComponent<AudioSource>();
        var gc = controller.AddComponent<GameController>();
        // Set directly, unlike the fields Serialize fills by name.
        gc.anim = controller.AddComponent<Animator>();
        // The texts share the GUI_Color tag with the panel; the enemy prefabs are kept out of the
        // scene.
        Serialize(gc, ("highscoreText", Text("HighscoreText")), ("infoText", Text("InfoText")), ("scoreText", Text("ScoreText")),
            ("scoreEndText", Text("ScoreEndText")), ("startAmount", 3), ("maxEnemies", 3),
            ("default_enemy", EnemyPrefab("Enemy", new Color(1, 0.3f, 0.3f, 1), explosion)),
            ("advance_enemy", EnemyPrefab("AdvancedEnemy", new Color(0.6f, 0.3f, 1, 1), explosion, 2, 3)));
        Add("Panel", "GUI_Color").AddComponent<Image>();
        return gc;
    }

    // Applies one typed line and runs its frames; false when the line is no command
    public static bool Execute(GameController gc, string line)
    {
        var buttons = new Dictionary<string, Action>
        {
            ["play"] = gc.PlayGame, ["retry"] = gc.Retry, ["menu"] = gc.ReturnMenu, ["about"] = gc.ToggleAbout,
            ["mute"] = gc.ToggleMute, ["clear"] = gc.ClearScore, ["exit"] = gc.Exit,
        };
        int frames = 1;
        // The list patterns take only the exact word counts shown; any other shape falls to
        // default.
        switch (line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // A touch also moves mousePosition and lets the mouse button go; for example, touch
            // 420 270 leaves mouseButtonHeld false, mousePosition at (420, 270, 0) and one touch
            // at (420, 270).
            case [var device and ("mouse" or "touch"), var column, var row] when float.TryParse(column, out var x) && float.TryParse(row, out var y):
                Input.mouseButtonHeld = device == "mouse";
                Input.mousePosition = new Vector3(x, y, 0);
                Input.touch = Input.mouseButtonHeld ? null : new Touch(new Vector2(x, y));
                break;
            case ["release"]:
                Input.mouseButtonHeld = false;
                Input.touch = null;
                break;
            // A count that fails to parse, or one of 0 or less, fails the guard and falls through
            // to default, so the overwritten count is never used.
            case ["frames", var count] when int.TryParse(count, out frames) && frames > 0:
                break;
            case [var button] when buttons.ContainsKey(button):
                // The scene's buttons play a click first
                gc.PlaySound(click);
                buttons[button]();
                break;
            default:
                return false;
        }
        // Every accepted line advances the scene at least one frame.
        for (int i = 0; i < frames; i++)
            Scene.RunFrame();
        return true;
    }

    private static void Print(GameController gc)
    {
        // The implicit bool on Object leaves out objects that have no text.
        var texts = Scene.objects.Where(o => o.GetComponent<TMP_Text>()).Select(o => $"{o.name} \"{o.GetComponent<TMP_Text>().text}\"");
        // A parameter that was never set reads as off.
        var states = new[] { "StartGame", "IsDead", "OpenAbout", "RetryTrigger", "ReturnTrigger" }.Select(name => name + (gc.anim.GetBool(name) ? " on" : " off"));
        // Searched in the scene list rather than by tag, because the tag search skips the player
        // once it is hidden.
        var player = Scene.objects.Find(o => o.tag == "Player");
        Console.WriteLine(string.Join(", ", texts));
        Console.WriteLine($"dead {gc.isDead}, muted {gc.isMuted}; {string.Join(", ", states)}");
        // The enemy count uses the tag search, so it counts only shown enemies; explosions are
        // counted by clone name.
        Console.WriteLine($"enemies {GameObject.FindGameObjectsWithTag("Enemy").Length}, explosions {Scene.objects.Count(o => o.name == "Explosion(Clone)")}; "
            + $"player {(player.activeSelf ? "shown" : "hidden")} at {player.transform.position} in {player.GetComponent<SpriteRenderer>().color}");
        Console.WriteLine($"camera at {Camera.main.transform.position} on {Camera.main.backgroundColor}; sounds: "
            + string.Join(", ", AudioSource.played.Select(clip => clip.name).DefaultIfEmpty("none")));
        // Cleared so that each print lists only the sounds since the previous one.
        AudioSource.played.Clear();
    }

    private static GameObject Add(string name, string tag)
    {
        var obj = new GameObject(name) { tag = tag };
        Scene.objects.Add(obj);
        return obj;
    }

    private static TMP_Text Text(string name) => Add(name, "GUI_Color").AddComponent<TMP_Text>();

    // The advanced enemy starts faster
    private static GameObject EnemyPrefab(string name, Color color, GameObject explosion, float minSpeed = 1, float maxSpeed = 2)
    {
        var enemy = new GameObject(name) { tag = "Enemy" };
        enemy.AddComponent<SpriteRenderer>().color = color;
        enemy.AddComponent<Collider2D>().radius = 0.3f;
        // Rotation speeds share the movement bounds: 1 to 2 for the plain enemy, 2 to 3 for the
        // advanced one.
        Serialize(enemy.AddComponent<Enemy>(), ("explosionPrefab", explosion), ("deathAudio", new AudioClip("Explosion")),
            ("minMovSpeed", minSpeed), ("maxMovSpeed", maxSpeed), ("minRotSpeed", minSpeed), ("maxRotSpeed", maxSpeed));
        return enemy;
    }

    /// <summary>
    /// Fields are looked up by name on the script's own type; a name that does not match gives a
    /// null FieldInfo and so a NullReferenceException, and a value of the wrong type makes SetValue
    /// throw.
    /// </summary>
    private static void Serialize(object script, params (string field, object value)[] values)
    {
        foreach (var (field, value) in values)
            script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
    }
}
