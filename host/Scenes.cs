// Does Unity's part for Protean: builds in code what the game's scenes and prefabs hold, with blank
// placeholder art and silent clips, and registers the scenes with the stand-in engine.
using System;
using System.IO;
using UnityEngine;

public static class Scenes
{
    /// <summary>
    /// The collision table in Physics is indexed by these numbers and holds layers 0 to 31.
    /// Register's collision rules are written in terms of them.
    /// </summary>
    public const int PlayerLayer = 8, EnemyLayer = 9, PlayerBulletLayer = 10, EnemyBulletLayer = 11;

    /// <summary>
    /// This must run before the first LoadScene, which looks scenes up by name. The ignored layer
    /// pairs live in Physics and not in a scene, so Clear leaves them in place and they hold across
    /// every scene load.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Splash", BuildSplash);
        Engine.RegisterScene("Main", BuildMain);

        // Player bullets hit only enemies, enemy bullets only the player
        Physics.IgnoreLayerCollision(PlayerBulletLayer, PlayerLayer);
        // Bullets also pass through bullets of either side, so among these four layers a bullet
        // can touch only an actor of the other side.
        Physics.IgnoreLayerCollision(PlayerBulletLayer, PlayerBulletLayer);
        Physics.IgnoreLayerCollision(PlayerBulletLayer, EnemyBulletLayer);
        Physics.IgnoreLayerCollision(EnemyBulletLayer, EnemyLayer);
        Physics.IgnoreLayerCollision(EnemyBulletLayer, EnemyBulletLayer);
    }

    /// <summary>
    /// Each call makes a new material, so no two prefabs share one, and its colour starts white.
    /// </summary>
    static Material Blank() { return new Material { name = "Blank" }; }

    /// <summary>
    /// The camera is pitched 90 degrees to look straight down the y axis, so screen x maps to world
    /// x and screen y to world z. An orthographicSize of 15 makes the view 30 world units tall.
    /// </summary>
    static Camera TopDownCamera(float height)
    {
        Camera camera = new GameObject("Main Camera").AddComponent<Camera>();
        camera.transform.position = new Vector3(0, height, 0);
        camera.transform.rotation = Quaternion.Euler(90, 0, 0);
        camera.orthographicSize = 15;
        return camera;
    }

    static void BuildSplash()
    {
        TopDownCamera(10);
        // The pieces start at x -30 and x 30 and slide to x 0, one at z 2 and the other at z -2,
        // so they end side by side; Helix gets the shorter delay.
        SplashPiece("Helix", new Vector3(-30, 0, 2), new Vector3(0, 0, 2), 0.5f);
        SplashPiece("Tools", new Vector3(30, 0, -2), new Vector3(0, 0, -2), 1.25f);

        HelixSplashManager manager = new GameObject("Splash Manager").AddComponent<HelixSplashManager>();
        // This must be a name given to RegisterScene, or LoadScene's dictionary lookup throws
        // KeyNotFoundException.
        manager.m_nextScene = "Main";
        manager.m_delayBeforeAdvancing = 1;
        manager.m_fadeExponent = 2;
        manager.m_fadeTexture = new Texture { name = "Fade" };
    }

    static void SplashPiece(string name, Vector3 from, Vector3 to, float delay)
    {
        GameObject piece = new GameObject(name);
        piece.AddComponent<MeshRenderer>().material = Blank();
        AudioSource sound = piece.AddComponent<AudioSource>();
        sound.clip = new AudioClip(name + " Lands", 0.5f);
        sound.playOnAwake = false;
        HelixSplashComponent component = piece.AddComponent<HelixSplashComponent>();
        component.m_initialPosition = from;
        component.m_finalPosition = to;
        component.m_delayBeforeAnimating = delay;
        component.m_animationDuration = 0.5f;
        component.m_animationExponent = 0.5f;
    }

    static void BuildMain()
    {
        CameraShake shake = TopDownCamera(30).gameObject.AddComponent<CameraShake>();
        shake.m_maxKicks = 4;
        shake.m_frequency = 12;
        shake.m_translateScale = 0.3f;
        shake.m_rotateScale = 2;
        shake.m_testStrength = 1;
        shake.m_testDuration = 0.5f;

        GameObject vignette = new GameObject("Vignette");
        vignette.transform.position = new Vector3(0, 20, 0);
        vignette.AddComponent<MeshRenderer>().material = Blank();
        vignette.AddComponent<Vignette>();

        AudioMixer mixer = new GameObject("Audio Mixer").AddComponent<AudioMixer>();
        mixer.m_masterVolume = 1;
        mixer.m_voicesVolumeScale = 1;
        mixer.m_duckingAttack = 0.1f;
        mixer.m_duckingRelease = 0.5f;
        // Only "Player Die" has a duck time above zero, so it alone ducks the music.
        mixer.m_voices = new[] { Voice("Button Press", 0.2f, 0.6f, 0), Voice("Player Take Hit", 0.3f, 0.8f, 0), Voice("Player Die", 1.5f, 1, 1) };

        MusicMixer music = new GameObject("Music Mixer").AddComponent<MusicMixer>();
        music.m_autoStart = true;
        music.m_playlist = new[] { new AudioClip("Track 1", 95), new AudioClip("Track 2", 120) };

        // Player bullets expire after 1.5 seconds and enemy bullets after 4, through each prefab's
        // Timeout.
        Projectile playerBullet = Bullet("Player Bullet", PlayerBulletLayer, true, 1.5f);
        Projectile enemyBullet = Bullet("Enemy Bullet", EnemyBulletLayer, false, 4);
        GameObject deathFX = Engine.Prefab("Death FX");
        deathFX.AddComponent<ParticleEmitter>();
        deathFX.AddComponent<Timeout>().m_duration = 1;

        // Away from the play field, where the pool keeps its objects
        ObjectManager objects = new GameObject("Object Manager").AddComponent<ObjectManager>();
        objects.transform.position = new Vector3(0, 0, -100);
        objects.m_preallocateMaxPerFrame = 30;
        objects.m_preallocateList = new[] { Preallocate(playerBullet.gameObject, 20), Preallocate(enemyBullet.gameObject, 60), Preallocate(deathFX, 10) };

        GUISkin skin = new GUISkin { name = "Protean" };
        // Each custom style holds only its name, which is what Show prints in brackets for a GUI
        // entry drawn with it.
        skin.customStyles = Array.ConvertAll(new[] { "title", "body-text", "body-text-right", "body-text-center", "shell-button", "label-right", "healthbar-back", "healthbar-fill" }, n => new GUIStyle { name = n });

        Shell shell = new GameObject("Shell").AddComponent<Shell>();
        shell.m_gamePrefab = GamePrefab(skin, playerBullet, enemyBullet, deathFX);
        shell.m_guiSkin = skin;
        shell.m_tutorialText = Text("Tutorial.txt");
        shell.m_aboutText = Text("About.txt");
    }

    /// <summary>
    /// Each voice gets one silent clip of the given length, two channels, cut-off allowed and a
    /// minInterval of 0.05.
    /// </summary>
    static VoiceInfo Voice(string name, float length, float volume, float duckTime)
    {
        return new VoiceInfo { name = name, clips = new[] { new AudioClip(name, length) }, numChannels = 2, allowCutoff = true, volume = volume, minInterval = 0.05f, duckTime = duckTime, duckMusic = duckTime > 0 };
    }

    static PreallocateEntry Preallocate(GameObject prefab, int count) { return new PreallocateEntry { prefab = prefab, count = count }; }

    /// <summary>
    /// The file is read when Main is built, from Assets/XNA_2_0/Text next to the executable. A
    /// missing file throws an IOException, which Main's catch does not handle, so the program
    /// stops.
    /// </summary>
    static TextAsset Text(string file) { return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "XNA_2_0", "Text", file))); }

    static Projectile Bullet(string name, int layer, bool playerOwned, float lifetime)
    {
        GameObject bullet = Engine.Prefab(name);
        bullet.layer = layer;
        // The engine's overlap test takes localScale as the box size, so a bullet's box is 0.3
        // units on each side.
        bullet.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        bullet.AddComponent<MeshRenderer>().material = Blank();
        Projectile projectile = bullet.AddComponent<Projectile>();
        projectile.PlayerOwned = playerOwned;
        bullet.AddComponent<Timeout>().m_duration = lifetime;
        return projectile;
    }

    static Actor ActorPrefab(string name, int layer, Projectile bullet, float size)
    {
        GameObject body = Engine.Prefab(name);
        body.layer = layer;
        // The height stays 1 and only the footprint scales; for example, a Blob of size 1.2 gets a
        // 1.2 by 1.2 box.
        body.transform.localScale = new Vector3(size, 1, size);
        body.AddComponent<MeshRenderer>().material = Blank();
        Actor actor = body.AddComponent<Actor>();
        actor.m_projectilePrefab = bullet;
        // Actor's RequireComponent attributes must have added the Repulsor when Actor was added.
        // Without it, GetComponent returns null and the next line throws.
        Repulsor repulsor = body.GetComponent<Repulsor>();
        repulsor.m_width = repulsor.m_height = size;
        return actor;
    }

    static Player PlayerPrefab(Projectile bullet)
    {
        Actor actor = ActorPrefab("Player", PlayerLayer, bullet, 1);
        actor.MoveSpeed = 8;
        actor.MoveBlendTime = 0.1f;
        actor.RotateSpeed = 720;
        actor.BulletDamage = 1;
        actor.BulletSpeed = 25;
        actor.BulletsAtOnce = 1;
        // Actor.Shoot spaces the eight shots of a burst 1/8 = 0.125 seconds apart, and after the
        // eighth it waits BurstWaitTime, also 0.125. The player therefore fires a steady 8 shots a
        // second.
        actor.ShotsPerSec = 8;
        actor.ShotsInBurst = 8;
        actor.BurstWaitTime = 0.125f;
        // After each hit, 0.5 seconds of invulnerability means at most two hits a second take
        // health. At 1 damage a hit, 20 health lasts through hits at 0, 0.5 and so on up to 9.5
        // seconds.
        actor.MaxHealth = 20;
        actor.InvulnerableTime = 0.5f;
        Player player = actor.gameObject.AddComponent<Player>();
        player.m_actor = actor;
        return player;
    }

    static Game GamePrefab(GUISkin skin, Projectile playerBullet, Projectile enemyBullet, GameObject deathFX)
    {
        Game game = Engine.Prefab("Game").AddComponent<Game>();
        game.m_initialSpeciesCount = 2;
        game.m_initialEnemyCount = 6;
        game.m_actorPrefabs = new[] { ActorPrefab("Blob", EnemyLayer, enemyBullet, 1.2f), ActorPrefab("Spike", EnemyLayer, enemyBullet, 0.9f) };
        game.m_mutationsPerGeneration = 2;
        game.m_repopulateFloor = 3;
        game.m_repopulateCeiling = 6;
        game.m_mateCeiling = 16;
        game.m_playerPrefab = PlayerPrefab(playerBullet);
        game.m_actorDeathFX = deathFX;
        game.m_guiSkin = skin;

        // Each range goes to AttributeRange.GetValue, which returns a random value between Min and
        // Max plus PerGeneration for each generation after the first. MoveSpeed in generation 3,
        // for example, lies between 2.5 and 4.5.
        game.MoveSpeed = Range(2, 4, 0.25f);
        game.MoveErrorAngle = Range(10, 45, 0);
        game.MoveTime = Range(0.6f, 1.5f, 0.05f);
        // A negative step shrinks the value: MoveWaitTime in generation 5 lies between 0.1 and 1.0
        // seconds.
        game.MoveWaitTime = Range(0.3f, 1.2f, -0.05f);
        game.MoveBlendTime = Range(0.2f, 0.5f, 0);
        game.RotateSpeed = Range(120, 240, 15);
        game.BulletDamage = Range(1, 1.99f, 0.25f);
        game.BulletSpeed = Range(6, 9, 0.5f);
        game.BulletsAtOnce = Range(1, 2.5f, 0.25f);
        game.ShotsPerSec = Range(2, 4, 0.25f);
        game.ShotsInBurst = Range(1, 3.99f, 0.25f);
        game.BurstWaitTime = Range(1.5f, 3, -0.1f);
        game.AimDistributionAngle = Range(10, 30, 2);
        game.MaxHealth = Range(2, 4.99f, 0.5f);
        game.InvulnerableTime = Range(0.05f, 0.15f, 0);
        // MateInterval starts between 4 and 8 seconds and drops by 0.2 for each later generation.
        game.MateInterval = Range(4, 8, -0.2f);
        game.NumOffspring = Range(1, 2.99f, 0);
        return game;
    }

    static AttributeRange Range(float min, float max, float perGeneration) { return new AttributeRange { Min = min, Max = max, PerGeneration = perGeneration }; }
}
