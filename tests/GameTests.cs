/*
 * Each test builds its own scene, feeds it lines through Program.Execute as a player would type
 * them, and then reads the results straight from the scene list, the controller's Animator, the
 * texts and the clips recorded in AudioSource.played. The field initializers run before the
 * constructor body, so the scene is built and its player and camera found first; the PlayerPrefs
 * files are then deleted before the first frame runs the scripts' Start. Print is never called, so
 * the recorded sounds build up over the whole test from the Clear in BuildScene.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

// Each test plays a fresh scene with no saved PlayerPrefs; one class, so none runs in parallel.
public class GameTests
{
    private readonly GameController gc = Program.BuildScene();
    /// <summary>
    /// FindGameObjectWithTag skips hidden objects, so the player is looked up here while it is
    /// still shown and is kept for after it dies.
    /// </summary>
    private readonly GameObject player = GameObject.FindGameObjectWithTag("Player");
    private readonly Transform camera = Camera.main.transform;

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Scene.RunFrame();
    }

    /// <summary>
    /// Only shown enemies count; destroyed ones stay in the list until the end of the frame in
    /// which they were destroyed.
    /// </summary>
    private static GameObject[] Enemies => GameObject.FindGameObjectsWithTag("Enemy");
    /// <summary>
    /// Read from the scene list by clone name, so hidden explosions are counted too.
    /// </summary>
    private static GameObject[] Explosions => Scene.objects.Where(o => o.name == "Explosion(Clone)").ToArray();
    private static string[] Sounds => AudioSource.played.Select(clip => clip.name).ToArray();
    private static string Text(string name) => Scene.objects.Find(o => o.name == name).GetComponent<TMP_Text>().text;
    /// <summary>
    /// Only x and y; z is ignored.
    /// </summary>
    private static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

    private void Run(string line) => Program.Execute(gc, line);

    // Plays until the start amount of enemies flies
    private void PlayWithEnemies()
    {
        // At most 60 one-frame steps, stopping early once the three enemies of the start amount
        // are shown.
        Run("play");
        for (int i = 0; i < 60 && Enemies.Length < 3; i++)
            Run("frames 1");
    }

    // Moves the first enemy and the other object to one point
    private void Collide(GameObject other, float x, float y)
    {
        // The triggers fire in the first frame's overlap test, which runs after Update; an enemy
        // moves at most 3 units per second, or 0.05 per frame, so the two circles still overlap
        // then (radii 0.3 + 0.3 or 0.3 + 0.4).
        Enemies[0].transform.position = other.transform.position = new Vector3(x, y, 0);
        Run("frames 2");
    }

    [Fact]
    public void MenuAtStartShowsVersionNoHighscoreAndThePalette()
    {
        Assert.Equal("Example Studio - V1.0", Text("InfoText"));
        // Empty because the constructor deleted every saved score.
        Assert.Equal("", Text("HighscoreText"));
        var color = player.GetComponent<SpriteRenderer>().color;
        Assert.Equal(color, player.GetComponent<ParticleSystem>().main.startColor);
        Assert.Equal(color, Scene.objects.Find(o => o.name == "InfoText").GetComponent<TMP_Text>().faceColor);
    }

    [Fact]
    public void PlayShowsThePlayerAndSpawnsTheStartAmountOffScreen()
    {
        PlayWithEnemies();
        Assert.True(gc.anim.GetBool("StartGame") && player.activeSelf);
        // With an orthographic size of 5 on a 1920 by 1080 screen, the view reaches about 5 × 1920
        // / 1080 ≈ 8.9 units to each side, so beyond 12 is off screen.
        Assert.Equal(3, Enemies.Count(enemy => Math.Abs(enemy.transform.position.x) > 12));
    }

    [Fact]
    public void MouseAndTouchSteerThePlayer()
    {
        Run("play");
        Run("mouse 1500 800");
        Run("frames 60");
        // Screen to world at 108 pixels a unit: (1500 − 960) / 108 = 5 and (800 − 540) / 108 ≈
        // 2.41, with the camera at the origin.
        Assert.True(Distance(new Vector3(5, 2.41f, 0), player.transform.position) < 0.1f);
        Run("touch 420 270");
        Run("frames 60");
        // Likewise (420 − 960) / 108 = −5 and (270 − 540) / 108 = −2.5.
        Assert.True(Distance(new Vector3(-5, -2.5f, 0), player.transform.position) < 0.1f);
    }

    [Fact]
    public void EnemiesTurnTowardsThePlayerAndFlyForward()
    {
        PlayWithEnemies();
        var enemies = Enemies;
        Run("frames 180");
        // Enemies that collided during the 180 frames have left the scene and are skipped.
        foreach (var enemy in enemies.Where(Scene.objects.Contains))
        {
            var before = enemy.transform.position;
            Run("frames 1");
            var closer = Distance(before, player.transform.position) - Distance(enemy.transform.position, player.transform.position);
            // An enemy flying straight at the player closes the gap by nearly its whole step, so
            // 90% of the step is the bar.
            Assert.True(closer > 0.9f * Distance(before, enemy.transform.position));
        }
    }

    [Fact]
    public void EnemiesCollidingScoreOnScreenAndAreOnlyDestroyedOffScreen()
    {
        PlayWithEnemies();
        var color = Enemies[0].GetComponent<SpriteRenderer>().color;
        Collide(Enemies[1], 3, 3);
        Assert.Equal("2", Text("ScoreText"));
        Assert.All(Explosions, explosion => Assert.Equal(color, explosion.GetComponent<ParticleSystem>().main.startColor));
        // The click comes from the play button; then one explosion sound for each of the two
        // enemies.
        Assert.Equal(new[] { "Click", "Explosion", "Explosion" }, Sounds);
        Assert.NotEqual(new Vector3(0, 0, -10), camera.position);
        PlayWithEnemies();
        // At x = −20 the enemies are off screen, so the explosion count and the score must stay as
        // they were.
        Collide(Enemies[1], -20, 0);
        Assert.Equal(2, Explosions.Length);
        Assert.Equal("2", Text("ScoreText"));
    }

    [Fact]
    public void EveryTenPointsOneMoreEnemyAndANewPaletteAndFromFortyAdvancedEnemies()
    {
        // Destroying the enemies each frame lets new ones spawn
        string[] Spawned() => Enumerable.Range(0, 40).SelectMany(_ =>
        {
            Run("frames 1");
            Array.ForEach(Enemies, UnityEngine.Object.Destroy);
            return Enemies.Select(enemy => enemy.name);
        }).ToArray();
        PlayWithEnemies();
        var background = Camera.main.backgroundColor;
        gc.AddScore(10);
        // Execute always returns true here; the ternary only lets the frame run inside Max, which
        // takes the largest count over 20 frames.
        Assert.Equal(4, Enumerable.Range(0, 20).Max(_ => Program.Execute(gc, "frames 1") ? Enemies.Length : 0));
        Assert.NotEqual(background, Camera.main.backgroundColor);
        // 10 + 29 = 39, one short of 40.
        gc.AddScore(29);
        Assert.DoesNotContain("AdvancedEnemy(Clone)", Spawned());
        gc.AddScore(1);
        Assert.Contains("AdvancedEnemy(Clone)", Spawned());
    }

    [Fact]
    public void EnemyHittingThePlayerEndsTheGameAndItsShakeAndExplosionsDieAway()
    {
        PlayWithEnemies();
        gc.AddScore(12);
        Collide(player, 0, 0);
        Assert.True(gc.anim.GetBool("IsDead") && !player.activeSelf);
        Assert.Empty(Enemies);
        // Two explosions are expected from the collision.
        Assert.Equal(2, Explosions.Length);
        Assert.NotEqual(new Vector3(0, 0, -10), camera.position);
        Assert.Equal("Score:12", Text("ScoreEndText"));
        Assert.Equal("Highscore:12", Text("HighscoreText"));
        // The shake is expected to be over within 10 frames, after which the camera must stay put
        // for 300 more.
        Run("frames 10");
        var settled = camera.position;
        Run("frames 300");
        Assert.Equal(settled, camera.position);
        Assert.Equal(-10, settled.z);
        // Every explosion is expected to be gone by 310 frames.
        Assert.Empty(Explosions);
        Run("retry");
        Assert.Equal("0", Text("ScoreText"));
    }

    [Fact]
    public void RetryMenuAndAboutSetTheAnimator()
    {
        // Retry pressed from the menu, before any game has been played.
        Run("retry");
        Assert.True(gc.anim.GetBool("RetryTrigger"));
        Assert.False(gc.anim.GetBool("IsDead") || gc.anim.GetBool("StartGame"));
        Run("play");
        Run("menu");
        Assert.True(gc.isDead && gc.anim.GetBool("ReturnTrigger"));
        Assert.False(gc.anim.GetBool("StartGame"));
        Run("about");
        Assert.True(gc.anim.GetBool("OpenAbout"));
    }

    [Fact]
    public void WhileMutedNothingIsHeard()
    {
        Run("mute");
        PlayWithEnemies();
        Collide(Enemies[1], 3, 3);
        Collide(player, 0, 0);
        Run("mute");
        Run("about");
        Assert.Equal("Score:2", Text("ScoreEndText"));
        // Each button plays its click before its action, so the first mute's click is heard and
        // the about click comes after the second mute; the clicks of play and of the second mute
        // fall while muted, as do the explosions.
        Assert.Equal(new[] { "Click", "Click" }, Sounds);
    }

    [Fact]
    public void ClearSavesAHigherScoreOnlyAndARestartReadsItBack()
    {
        Run("play");
        gc.AddScore(7);
        Run("clear");
        Assert.Equal("0", Text("ScoreText"));
        gc.AddScore(3);
        Run("clear");
        // BuildScene does not touch PlayerPrefs, so the saved score survives into the new scene
        // and its first frame.
        Program.BuildScene();
        Scene.RunFrame();
        Assert.Equal("Highscore:7", Text("HighscoreText"));
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        // The exit line raises Application.quitting inside Execute, so Main stops before it reads
        // play; Main builds its own scene, replacing the test's.
        Console.SetIn(new StringReader("exit\nplay\n"));
        Program.Main();
        Assert.False(GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().anim.GetBool("StartGame"));
    }
}
