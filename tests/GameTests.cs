/*
 * Steps the Main scene frame by frame and checks how actors behave: enemies moving in timed spurts
 * toward the player, fire in bursts with spread, repulsion, damage with invulnerability and death,
 * and breeding under the mate ceiling. Each test starts from Play and spawns enemies through
 * SpawnEnemy, from a first-generation template with the test's own genes. Actor and Enemy check
 * their timers only once per frame, so the timing asserts allow about a frame of slack.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Actor, Enemy and AttributeRange, through Game, Player and Projectile as the Main scene joins them
public class GameTests
{
    /// <summary>
    /// Clears the engine's shared state and seeds its random source, so spawn spots, error angles
    /// and gene draws repeat from run to run.
    /// </summary>
    public GameTests()
    {
        Engine.Clear();
        Engine.Seed(2);
        Engine.IsEditor = false;
        Scenes.Register();
    }

    // The Main scene with Play clicked, the player holding fire
    internal static Game Play()
    {
        // Five frames let the title come up before Play is clicked, and two more give the player
        // and the first enemies time to appear.
        Engine.LoadScene("Main");
        HelixToolsTests.Frames(5);
        Engine.Click("Play");
        HelixToolsTests.Frames(2);
        ThePlayer().m_autoFire = false;
        return Game.GetInstance();
    }

    internal static Player ThePlayer() { return (Player)Object.FindObjectOfType(typeof(Player)); }
    internal static Enemy[] Enemies() { return (Enemy[])Object.FindObjectsOfType(typeof(Enemy)); }

    internal static bool Playing(string sound)
    {
        AudioMixer mixer = (AudioMixer)Object.FindObjectOfType(typeof(AudioMixer));
        return mixer.gameObject.GetComponentsInChildren<AudioSource>().Any(s => s.isPlaying && s.clip.name == sound);
    }

    // The flying bullets of an actor, known by its colour
    static Projectile[] BulletsOf(Actor actor)
    {
        // Shoot gives each bullet its actor's Color, so colour picks out one actor's bullets;
        // disabled projectiles are pooled ones, not flying ones, and are skipped.
        return ((Projectile[])Object.FindObjectsOfType(typeof(Projectile))).Where(p => p.enabled && p.Color.Equals(actor.Color)).ToArray();
    }

    static float Angle(Vector3 a, Vector3 b)
    {
        // Takes degrees from the normalised dot product; the clamp keeps rounding from pushing the
        // cosine past ±1, where Acos would return NaN.
        return (float)System.Math.Acos(Mathf.Clamp((a.x * b.x + a.y * b.y + a.z * b.z) / (a.magnitude * b.magnitude), -1, 1)) * Mathf.Rad2Deg;
    }

    // An enemy of the first generation, made as Game makes them, with a few attributes of the test's
    static Actor SpawnEnemy(Game game, Vector3 position, System.Action<Actor> genes)
    {
        // SpawnEnemy makes the enemy from the template, and the template is then destroyed, just
        // as Enemy.Breed destroys its child after SpawnEnemy.
        Actor template = game.SpawnActor(1, position);
        genes(template);
        Actor actor = game.SpawnEnemy(template, position).m_actor;
        Object.Destroy(template.gameObject);
        return actor;
    }

    [Fact]
    public void EnemiesCloseInByMovesAndRestsOffByTheirErrorAngleAndFireBurstsAtThePlayer()
    {
        Game game = Play();
        Vector3 target = ThePlayer().m_actor.transform.position;
        Actor actor = SpawnEnemy(game, new Vector3(0, 0, 15), a =>
        {
            // Time.deltaTime / 0.001 is far above 1 and Vector3.Lerp clamps it, so velocity jumps
            // straight to full speed or to zero and resting frames show no step at all; moves and
            // rests of 0.5 s each split the 60 frames roughly in half.
            a.MoveSpeed = 3; a.MoveErrorAngle = 20; a.MoveTime = 0.5f; a.MoveWaitTime = 0.5f; a.MoveBlendTime = 0.001f; a.RotateSpeed = 360;
            // Two shots at 10 a second and then a 10 s wait, so the run fires a single burst of
            // two bullets.
            a.ShotsInBurst = 2; a.ShotsPerSec = 10; a.BurstWaitTime = 10; a.BulletsAtOnce = 1; a.BulletSpeed = 5;
        });

        int moving = 0, resting = 0;
        for (int i = 0; i < 60; i++)
        {
            Vector3 before = actor.transform.position;
            Engine.Frame();
            Vector3 step = actor.transform.position - before;
            if (step.magnitude < 1e-4f)
            {
                resting++;
                continue;
            }
            moving++;
            // A move heads at most 20 degrees off the player, and the bound of 25 leaves slack for
            // the repulsion that Move adds to the step.
            Assert.InRange(Angle(step, target - before), 0, 25);
        }
        Assert.InRange(moving, 20, 40);
        Assert.InRange(resting, 20, 40);
        // Starting 15 units out at 3 units a second, about 1 s of moving leaves the enemy no more
        // than 13 units away, even with its error angle.
        Assert.InRange((target - actor.transform.position).magnitude, 0, 13);

        // While it has a target, Move does not turn the actor, but Shoot turns it every frame at
        // 360 degrees a second, so it ends up facing the player.
        Assert.InRange(Angle(actor.transform.rotation * new Vector3(0, 0, 1), target - actor.transform.position), 0, 1);
        Projectile[] burst = BulletsOf(actor);
        Assert.Equal(2, burst.Length);
        Assert.All(burst, b => Assert.InRange(Angle(b.Velocity, target - b.transform.position), 0, 5));
    }

    [Fact]
    public void RepulsionKeepsActorsApart()
    {
        Game game = Play();
        // MoveTime 0 sets m_moveEndTime to the current time, so Move always gets a zero direction
        // and only repulsion, scaled by MoveSpeed 3, moves the pair; they start 0.1 apart and must
        // end 0.85 to 3 apart.
        System.Action<Actor> resting = a => { a.MoveTime = 0; a.MoveWaitTime = 10; a.MoveSpeed = 3; };
        Actor one = SpawnEnemy(game, new Vector3(0, 0, 10), resting), other = SpawnEnemy(game, new Vector3(0.1f, 0, 10), resting);

        HelixToolsTests.Frames(30);
        Assert.InRange((one.transform.position - other.transform.position).magnitude, 0.85f, 3);
    }

    internal static Projectile Fire(Projectile prefab, int damage, Vector3 position)
    {
        // The bullet is made at rest, so it hits whatever stands at that spot, which lets a test
        // land a hit exactly.
        Projectile bullet = (Projectile)ObjectManager.Create(prefab, position, Quaternion.identity);
        bullet.Damage = damage;
        bullet.Velocity = Vector3.zero;
        return bullet;
    }

    [Fact]
    public void BulletsHurtAndKillActorsAndPlayerAndGameHearOfIt()
    {
        Game game = Play();
        Player player = ThePlayer();
        Actor hero = player.m_actor, victim = Enemies()[0].m_actor;
        int alive = game.GetNumEnemiesAlive();

        // An enemy-prefab bullet of damage 3 on the hero must lower its health by 3 and play the
        // hit sound, and one frame later the camera is shaken off x = 0.
        Fire(victim.m_projectilePrefab, 3, hero.transform.position);
        Engine.Frame();
        Assert.Equal(hero.MaxHealth - 3, hero.GetHealth());
        Assert.True(Playing("Player Take Hit"));
        Engine.Frame();
        Assert.NotEqual(0, Camera.main.transform.position.x);

        Vector3 where = victim.transform.position;
        // 1000 damage drops health to 0 or below, so ApplyDamage spawns the death effect where the
        // victim stood and destroys it; a first-generation kill scores 100.
        Fire(hero.m_projectilePrefab, 1000, where);
        Engine.Frame();
        Assert.False(victim);
        Assert.Equal(alive - 1, game.GetNumEnemiesAlive());
        Engine.Frame();
        Assert.Contains(Engine.Gui, e => e.Text == "SCORE: 100");
        Assert.Contains(Engine.Objects, o => o.name == "Death FX (Clone)" && o.GetComponent<ParticleEmitter>().enabled && (o.transform.position - where).magnitude < 1);

        // The hero's first hit opened its invulnerable window; the killing bullet comes 20 frames
        // later and must remove the Player along with its actor.
        HelixToolsTests.Frames(20);
        Fire(victim.m_projectilePrefab, 1000, hero.transform.position);
        Engine.Frame();
        Assert.False(hero);
        Assert.False(player);
        Assert.True(Playing("Player Die"));
    }

    [Fact]
    public void AnActorIgnoresDamageForItsInvulnerableTimeAfterAHit()
    {
        Play();
        Actor hero = ThePlayer().m_actor;
        hero.InvulnerableTime = 0.5f;

        // With InvulnerableTime 0.5, the second hit at the same instant is ignored.
        hero.ApplyDamage(2);
        hero.ApplyDamage(2);
        Assert.Equal(hero.MaxHealth - 2, hero.GetHealth());
        // 14 frames (about 0.47 s) are still inside the window and 16 (about 0.53 s) are past it,
        // so only the last hit counts.
        HelixToolsTests.Frames(14);
        hero.ApplyDamage(2);
        Assert.Equal(hero.MaxHealth - 2, hero.GetHealth());
        HelixToolsTests.Frames(2);
        hero.ApplyDamage(2);
        Assert.Equal(hero.MaxHealth - 4, hero.GetHealth());
    }

    [Fact]
    public void AnActorFiresItsBurstAtItsRateThenWaitsAndSpreadsEachShot()
    {
        Game game = Play();
        Actor gunner = game.SpawnActor(1, new Vector3(0, 0, -50));
        gunner.ShotsPerSec = 10;
        gunner.ShotsInBurst = 3;
        gunner.BurstWaitTime = 1;
        gunner.BulletsAtOnce = 2;
        // Two bullets over 90 degrees sit at 90 × ((i + 0.5) / 2 − 0.5), that is −22.5 and +22.5
        // degrees; turning (0, 0, 1) by those at speed 10 gives x = ±10 × sin 22.5° ≈ ±3.83, the
        // values checked on the first shot.
        gunner.AimDistributionAngle = 90;
        gunner.BulletSpeed = 10;

        List<float> shots = new List<float>();
        for (int i = 0; i < 60; i++)
        {
            int before = BulletsOf(gunner).Length;
            gunner.Shoot(new Vector3(0, 0, 1));
            int fired = BulletsOf(gunner).Length - before;
            if (fired > 0)
            {
                Assert.Equal(2, fired);
                shots.Add(Time.time);
            }
            if (shots.Count == 1 && fired > 0)
            {
                Assert.Equal(new[] { -3.83f, 3.83f }, BulletsOf(gunner).Select(b => (float)System.Math.Round(b.Velocity.x, 2)).OrderBy(x => x));
            }
            Engine.Frame();
        }
        // Over 60 frames (about 2 s) the gun fires at 0, 0.1 and 0.2 s, waits BurstWaitTime, then
        // fires at 1.2, 1.3 and 1.4 s, six shots in all; each upper bound adds a frame, because a
        // shot can only land on a frame.
        Assert.Equal(6, shots.Count);
        Assert.InRange(shots[1] - shots[0], 0.099f, 0.135f);
        Assert.InRange(shots[2] - shots[1], 0.099f, 0.135f);
        Assert.InRange(shots[3] - shots[2], 0.999f, 1.035f);
        Assert.InRange(shots[4] - shots[3], 0.099f, 0.135f);
    }

    // Only two breeders of the test's genes are left, who breed every 0.2 s
    static Actor[] Breeders(Game game)
    {
        // With the repopulate floor at 0 and every actor destroyed, one frame lets each Enemy see
        // that its actor is gone and destroy itself; the two breeders then carry genes 10 and 20,
        // so a child's values show which parent each one came from.
        game.m_repopulateFloor = 0;
        foreach (Enemy enemy in Enemies()) Object.Destroy(enemy.m_actor.gameObject);
        Engine.Frame();
        return new[] { 10, 20 }.Select(gene => SpawnEnemy(game, new Vector3(gene - 15, 0, 10), a =>
        {
            a.MoveSpeed = a.BulletSpeed = gene;
            a.MaxHealth = a.BulletDamage = gene;
            a.MateInterval = 0.2f;
            a.NumOffspring = 1;
        })).ToArray();
    }

    [Fact]
    public void EnemiesBreedChildrenOfTheNextGenerationWithTheirParentsGenesMutationsAndANewColour()
    {
        Game game = Play();
        game.m_mutationsPerGeneration = 0;
        // With two alive and a ceiling of 3, the first Breed adds one child and every later Breed
        // returns early; a mate is drawn from indices 0 to Length − 2, and the last enemy is taken
        // when the draw hits the breeder itself.
        game.m_mateCeiling = 3;
        Actor[] parents = Breeders(game);

        HelixToolsTests.Frames(8);
        Assert.Equal(3, game.GetNumEnemiesAlive());
        Assert.Equal(2, game.GetMaxGeneration());
        Actor child = Enemies().Select(e => e.m_actor).Single(a => a.Generation == 2);
        Assert.Contains(child.MoveSpeed, new[] { 10f, 20f });
        Assert.Contains(child.BulletSpeed, new[] { 10f, 20f });
        Assert.Contains(child.MaxHealth, new[] { 10, 20 });
        Assert.Contains(child.BulletDamage, new[] { 10, 20 });
        Assert.DoesNotContain(child.Color, parents.Select(p => p.Color));

        // Mutations draw new values from the ranges, grown for the generation
        game.m_mutationsPerGeneration = 40;
        Actor mutant = game.SpawnActor(parents[0], parents[1], Vector3.zero);
        Assert.InRange(mutant.MoveSpeed, game.MoveSpeed.Min + game.MoveSpeed.PerGeneration, game.MoveSpeed.Max + game.MoveSpeed.PerGeneration);
        // Random.Range(2, 2) is 2, plus 0.5 × (4 − 1) = 3.5.
        Assert.Equal(3.5f, new AttributeRange { Min = 2, Max = 2, PerGeneration = 0.5f }.GetValue(4));
    }

    [Fact]
    public void EnemiesStopBreedingAtTheMateCeiling()
    {
        Game game = Play();
        // With a ceiling of 2 and two alive, Breed always returns early; at a ceiling of 4,
        // breeding resumes, children included, until four are alive.
        game.m_mateCeiling = 2;
        Breeders(game);

        HelixToolsTests.Frames(20);
        Assert.Equal(2, game.GetNumEnemiesAlive());
        game.m_mateCeiling = 4;
        HelixToolsTests.Frames(20);
        Assert.Equal(4, game.GetNumEnemiesAlive());
    }
}
