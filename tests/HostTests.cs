/*
 * Runs the program the way a user would, through Program.Run command lines such as frames, show,
 * click, hold, release, press and mouse, and through Program.Main reading those lines from
 * standard input. The tests assert on the text that show prints for objects, labels, buttons,
 * boxes and textures, and on engine state reached through the GameTests helpers. Together they
 * cover the splash, the title and its pages, play, game over, Escape and Quit, with the best score
 * kept in PlayerPrefs.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs of the start: the host's own scenes and prefabs, driven by its typed commands
public class HostTests
{
    public HostTests()
    {
        // Every test starts from an empty engine, a fixed seed and a best score of 0; IsEditor is
        // false, so a finished splash moves on to the title instead of offering RESTART.
        Engine.Clear();
        Engine.Seed(3);
        Engine.IsEditor = false;
        Scenes.Register();
        PlayerPrefs.SetInt("BestScore", 0);
    }

    static string Run(params string[] lines)
    {
        // Feeds each line to Program.Run in order and returns everything written as one string, so
        // a test can step frames and then show in one call.
        StringWriter output = new StringWriter();
        foreach (string line in lines) Program.Run(line, output);
        return output.ToString();
    }

    // The program itself, from its start, with these lines typed
    static string Start(string input)
    {
        // Main reads its commands from standard input, so the given lines are fed in through a
        // reader and the standard output is captured.
        StringWriter output = new StringWriter();
        System.Console.SetIn(new StringReader(input));
        System.Console.SetOut(output);
        Program.Main();
        return output.ToString();
    }

    static GameObject Find(string name) { return Engine.Objects.First(o => o.name == name); }

    static Projectile[] Flying(bool playerOwned)
    {
        // Enabled projectiles are the flying ones, since pooled ones are disabled, and PlayerOwned
        // tells the player's bullets from the enemies'.
        return ((Projectile[])Object.FindObjectsOfType(typeof(Projectile))).Where(p => p.enabled && p.PlayerOwned == playerOwned).ToArray();
    }

    [Fact]
    public void TheSplashLandsItsPiecesWithTheirSoundsFadesAndLoadsMain()
    {
        // Helix starts at x = −30 and has landed at 0 by frame 32, with its sound playing, Tools
        // silent and no fade yet; by frame 62 Tools has landed with its sound and a white fade
        // over the 1280 × 720 screen has begun near alpha 0, and thirty frames later the title is
        // up.
        Engine.LoadScene("Splash");
        Assert.Contains("object \"Helix\" at (-30.00, 0.00, 2.00)", Run("frames 1", "show"));

        string landed = Run("frames 31", "show");
        Assert.Contains("object \"Helix\" at (0.00, 0.00, 2.00)", landed);
        Assert.True(Find("Helix").GetComponent<AudioSource>().isPlaying);
        Assert.False(Find("Tools").GetComponent<AudioSource>().isPlaying);
        Assert.DoesNotContain("texture", landed);

        string fading = Run("frames 30", "show");
        Assert.Contains("object \"Tools\" at (0.00, 0.00, -2.00)", fading);
        Assert.True(Find("Tools").GetComponent<AudioSource>().isPlaying);
        Assert.Contains("texture \"Fade\" [] at (0, 0) size (1280, 720) colour (1.00, 1.00, 1.00, 0.0", fading);
        Assert.Contains("label \"Protean\" [title]", Run("frames 30", "show"));
    }

    [Fact]
    public void InTheEditorTheSplashOffersRestartInsteadOfLoadingMain()
    {
        // In the editor the finished splash shows RESTART instead of the title, and clicking it
        // puts Helix back where it started.
        Engine.IsEditor = true;
        Engine.LoadScene("Splash");
        string finished = Run("frames 120", "show");
        Assert.Contains("button \"RESTART\"", finished);
        Assert.DoesNotContain("[title]", finished);
        Assert.Contains("object \"Helix\" at (-30.00, 0.00, 2.00)", Run("click RESTART", "frames 2", "show"));
    }

    [Fact]
    public void TheTitleMenuShowsTheBestScoreAndButtonsThatPlayTheirSound()
    {
        // The title reads the best score from the BestScore key, and a button plays Button Press
        // only once it is clicked.
        PlayerPrefs.SetInt("BestScore", 1234);
        Engine.LoadScene("Main");
        string title = Run("frames 2", "show");
        foreach (string shown in new[] { "label \"Protean\" [title]", "label \"Ludum Dare 24: \"Evolution\"\" [body-text]", "label \"Best Score: 1234\" [body-text-right]", "button \"Play\"", "button \"Tutorial\"", "button \"About\"", "button \"Quit\"" })
        {
            Assert.Contains(shown, title);
        }
        Assert.False(GameTests.Playing("Button Press"));
        Run("click About", "frames 1");
        Assert.True(GameTests.Playing("Button Press"));
    }

    [Fact]
    public void TutorialAndAboutShowTheirTextInAScrollViewAndBackReturnsToTheTitle()
    {
        Engine.LoadScene("Main");
        foreach (string page in new[] { "Tutorial", "About" })
        {
            // The expected text is read from the same files that the pages show, and show indents
            // every later line of a multi-line label by four spaces, hence the Replace.
            string text = File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Assets", "XNA_2_0", "Text", page + ".txt"));
            string shown = Run("frames 10", "click " + page, "frames 2", "show");
            Assert.Contains("scroll view", shown);
            Assert.Contains("label \"" + text.Replace("\n", "\n    ") + "\" [body-text]", shown);
            Assert.DoesNotContain("button \"Play\"", shown);

            // Ten frames let the page click's Button Press finish, so the sound checked after Back
            // comes from the Back click.
            Run("frames 10");
            Assert.False(GameTests.Playing("Button Press"));
            Assert.Contains("button \"Play\"", Run("click Back", "frames 2", "show"));
            Assert.True(GameTests.Playing("Button Press"));
        }
        Assert.Contains("WASD or the arrow keys", File.ReadAllText(Path.Combine(System.AppContext.BaseDirectory, "Assets", "XNA_2_0", "Text", "Tutorial.txt")));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // The program runs from Main on the typed lines; Quit ends it and empties the engine, so
        // the later show prints no labels.
        string output = Start("frames 100\nclick Quit\nframes 1\nshow\n");
        Assert.True(Engine.HasQuit);
        Assert.Empty(Engine.Objects);
        Assert.DoesNotContain("label", output);
    }

    [Fact]
    public void PlayBringsThePlayerTheInitialPopulationOffScreenAndTheHud()
    {
        Engine.LoadScene("Main");
        string shown = Run("frames 5", "click Play", "frames 2", "show");
        Assert.Contains("object \"Player (Clone)\" at (0.00, 0.00, 0.00)", shown);
        foreach (string hud in new[] { "label \"GENERATION: 1\"", "label \"SCORE: 0\"", "label \"HEALTH\"", "box \"\" [healthbar-fill] at (40, 664) size (400, 16)" })
        {
            Assert.Contains(hud, shown);
        }

        // There are six enemies from two genetic signatures, three each, all spawned beyond |x| 30
        // or |z| 18; the vignette is 30 tall and 30 × 1280 / 720 ≈ 53.33 wide.
        Actor[] enemies = GameTests.Enemies().Select(e => e.m_actor).ToArray();
        Assert.Equal(6, enemies.Length);
        Assert.Equal(new[] { 3, 3 }, enemies.GroupBy(e => e.GeneticSignature).Select(g => g.Count()));
        Assert.All(enemies, e => Assert.True(Mathf.Abs(e.transform.position.x) > 30 || Mathf.Abs(e.transform.position.z) > 18));
        Assert.Equal(53.33f, Find("Vignette").transform.localScale.x, 2);
        Assert.Equal(30, Find("Vignette").transform.localScale.y, 2);
    }

    [Fact]
    public void ThePlayerMovesWithWasdOrTheArrowsAndFiresTowardTheMouse()
    {
        Engine.LoadScene("Main");
        Run("frames 5", "click Play", "frames 2");
        Player player = GameTests.ThePlayer();
        Transform body = player.m_actor.transform;

        // Holding D for fifteen frames moves the body 2 to 4 units along +x, and the up arrow
        // moves it along +z.
        Run("hold D", "frames 15", "release D");
        Assert.InRange(body.position.x, 2, 4);
        Run("hold UpArrow", "frames 15", "release UpArrow", "frames 15");
        Assert.InRange(body.position.z, 2, 4.5f);

        // The mouse at (1280, 360) sits at the middle of the right edge, so auto-fire sends
        // bullets toward +x; at (0, 360), on the left edge, they go toward −x.
        Run("mouse 1280 360", "frames 10");
        Assert.NotEmpty(Flying(true));
        Assert.All(Flying(true), b => Assert.True(b.Velocity.x > 0));

        // With auto-fire off, the earlier bullets are gone after sixty frames, and none is fired
        // until Mouse0 is held.
        player.m_autoFire = false;
        Run("mouse 0 360", "frames 60");
        Assert.Empty(Flying(true));
        Run("hold Mouse0", "frames 5", "release Mouse0");
        Assert.NotEmpty(Flying(true));
        Assert.All(Flying(true), b => Assert.True(b.Velocity.x < 0));
    }

    [Fact]
    public void BulletsHitOnlyTheOtherSideKillsScoreByGenerationAndThePlayerCanDie()
    {
        Engine.LoadScene("Main");
        Run("frames 5", "click Play", "mouse 1280 360", "frames 10");
        Game game = Game.GetInstance();
        Actor hero = GameTests.ThePlayer().m_actor;
        Assert.NotEmpty(Flying(true));
        Assert.NotEmpty(Flying(false));
        Assert.Equal(hero.MaxHealth, hero.GetHealth());
        Assert.All(GameTests.Enemies(), e => Assert.Equal(e.m_actor.MaxHealth, e.m_actor.GetHealth()));

        // A second generation, and an enemy standing in the line of fire
        Actor elder = game.SpawnActor(1, Vector3.zero);
        elder.Generation = 2;
        game.SpawnEnemy(elder, new Vector3(0, 0, 30));
        Object.Destroy(elder.gameObject);
        Actor target = GameTests.Enemies()[0].m_actor;
        target.transform.position = new Vector3(6, 0, 0);
        target.MoveSpeed = 0;
        for (int i = 0; i < 60 && target; i++) Engine.Frame();
        string killed = Run("frames 1", "show");
        Assert.False(target);
        Assert.Contains("label \"SCORE: 200\"", killed);
        Assert.Contains("object \"Death FX (Clone)\"", killed);
        Assert.DoesNotContain("Death FX", Run("frames 30", "show"));

        // A 1000-damage bullet on the hero ends the game: the death sound plays, the GAME OVER
        // prompt appears and the health bar's back is drawn without its fill.
        GameTests.Fire(target.m_projectilePrefab, 1000, hero.transform.position);
        string over = Run("frames 2", "show");
        Assert.True(GameTests.Playing("Player Die"));
        Assert.Contains("label \"GAME OVER\n    [Escape] Main Menu\" [body-text-center]", over);
        Assert.Contains("healthbar-back", over);
        Assert.DoesNotContain("healthbar-fill", over);
    }

    [Fact]
    public void GenerationRisesWithinAMinuteAndTheBestTemplatesRefillThePopulation()
    {
        Engine.LoadScene("Main");
        Run("frames 5", "click Play", "frames 2");
        Game game = Game.GetInstance();
        // Runs of 30 frames, at most sixty of them, go on until generation 2 shows up.
        for (int second = 0; second < 60 && game.GetMaxGeneration() < 2; second++) Run("frames 30");
        Assert.InRange(game.GetMaxGeneration(), 2, 3);
        Assert.Contains("label \"GENERATION: " + game.GetMaxGeneration() + "\"", Run("frames 1", "show"));

        // A mate ceiling of 0 stops breeding; after all but two actors are destroyed, one frame
        // later only two are alive, and the next frame refills to m_repopulateCeiling, with
        // signatures taken from the actors parked at y = 100.
        game.m_mateCeiling = 0;
        foreach (Enemy enemy in GameTests.Enemies().Skip(2)) Object.Destroy(enemy.m_actor.gameObject);
        Run("frames 1");
        Assert.Equal(2, game.GetNumEnemiesAlive());
        Run("frames 1");
        Assert.Equal(game.m_repopulateCeiling, game.GetNumEnemiesAlive());
        int[] best = ((Actor[])Object.FindObjectsOfType(typeof(Actor))).Where(a => a.transform.position.y == 100).Select(a => a.GeneticSignature).ToArray();
        Assert.All(GameTests.Enemies().Skip(2), e => Assert.Contains(e.m_actor.GeneticSignature, best));
    }

    [Fact]
    public void EscapeSavesTheBestScoreClearsTheFieldAndTheTitleShowsItAfterARestart()
    {
        Engine.LoadScene("Main");
        Run("frames 5", "click Play", "frames 2");
        // Killing one enemy scores 100; Escape saves that as the best score, goes back to the
        // title and removes every actor and projectile, and a fresh start of the program still
        // shows it.
        GameTests.Enemies()[0].m_actor.ApplyDamage(1000);

        string title = Run("frames 1", "press Escape", "frames 2", "show");
        Assert.Contains("label \"Best Score: 100\"", title);
        Assert.DoesNotContain("GENERATION", title);
        Assert.Empty(Object.FindObjectsOfType(typeof(Actor)));
        Assert.Empty(Object.FindObjectsOfType(typeof(Projectile)));

        Assert.Contains("label \"Best Score: 100\"", Start("frames 100\nshow\n"));
    }
}
