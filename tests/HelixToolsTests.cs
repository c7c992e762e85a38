/*
 * Tests the helper components on hand-built objects: the audio and music mixers, the object pool
 * with its timeout and preallocation, camera shake, repulsors, the HSV colour type and the world
 * popup. Each test builds only what it needs instead of loading a scene, steps the engine with
 * Frames or Engine.Frame, and asserts on state after a counted number of frames. The frame counts
 * fit frames of about a thirtieth of a second, for example 14 frames staying short of 0.5 s and 16
 * passing it. Frames is also how GameTests steps the Main scene.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine is one global state: tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The Helix Tools components, on objects set up as a scene would hold them
public class HelixToolsTests
{
    /// <summary>
    /// Resets the global engine and seeds it with 1, so random picks such as shake offsets and
    /// music tracks repeat between runs.
    /// </summary>
    public HelixToolsTests()
    {
        Engine.Clear();
        Engine.Seed(1);
    }

    internal static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    static VoiceInfo Voice(string name, float volume)
    {
        // Each voice has a single one-second clip, so a channel that plays it stays busy for the
        // next several frames.
        return new VoiceInfo { name = name, clips = new[] { new AudioClip(name, 1) }, numChannels = 2, volume = volume };
    }

    static AudioMixer Mixer(params VoiceInfo[] voices)
    {
        // A MusicMixer is made alongside so that MusicMixer.GetInstance has one to return; the 0.1
        // s attack and 0.2 s release are what the ducking test's frame counts are set against.
        new GameObject("Music").AddComponent<MusicMixer>();
        AudioMixer mixer = new GameObject("Mixer").AddComponent<AudioMixer>();
        mixer.m_voicesVolumeScale = 1;
        mixer.m_duckingAttack = 0.1f;
        mixer.m_duckingRelease = 0.2f;
        mixer.m_voices = voices;
        Engine.Frame();
        return mixer;
    }

    [Fact]
    public void AudioMixerPlaysTheNamedVoiceOnItsNextChannelAtNormalisedVolume()
    {
        AudioSource[] channels = Mixer(Voice("Shot", 0.5f), Voice("Boom", 0.25f)).gameObject.GetComponentsInChildren<AudioSource>();
        // Two voices of two channels each make four channels, and each volume is the voice's
        // volume over the loudest: 0.5 / 0.5 = 1 and 0.25 / 0.5 = 0.5, times a scale of 1.
        Assert.Equal(new[] { 1f, 1f, 0.5f, 0.5f }, channels.Select(c => c.volume));

        // Each play of a voice goes to its next channel, so the second Shot lands on channel 1.
        AudioMixer.PlaySound("Shot");
        Assert.True(channels[0].isPlaying);
        Assert.False(channels[1].isPlaying);
        Engine.Frame();
        AudioMixer.PlaySound("Shot");
        Assert.True(channels[1].isPlaying);
        Assert.False(channels[2].isPlaying);
    }

    [Fact]
    public void AudioMixerDropsRepeatsWithinTheIntervalAndOnBusyChannelsAndWarnsOfUnknownNames()
    {
        // Quick may not repeat within 0.5 s, and Busy's single channel is still playing its
        // one-second clip a frame later, so each second play is dropped; the console is redirected
        // to catch the warning about an unknown name.
        VoiceInfo quick = Voice("Quick", 1);
        quick.minInterval = 0.5f;
        quick.allowCutoff = true;
        VoiceInfo busy = Voice("Busy", 1);
        busy.numChannels = 1;
        Mixer(quick, busy);
        StringWriter log = new StringWriter();
        System.Console.SetOut(log);

        AudioMixer.PlaySound("Quick");
        AudioMixer.PlaySound("Busy");
        Engine.Frame();
        AudioMixer.PlaySound("Quick");
        AudioMixer.PlaySound("Busy");
        AudioMixer.PlaySound("Nobody");
        Assert.Equal(1, quick.GetDropCount());
        Assert.Equal(1, busy.GetDropCount());
        Assert.Contains("Couldn't find sound 'Nobody'", log.ToString());

        // Fifteen more frames put Quick sixteen frames, about 0.53 s, after its first play, past
        // its 0.5 s interval, so this play is not dropped.
        Frames(15);
        AudioMixer.PlaySound("Quick");
        Assert.Equal(1, quick.GetDropCount());
    }

    [Fact]
    public void AudioMixerDucksTheOtherVoicesAndTheMusicUntilTheRelease()
    {
        // Shout ducks the other voice and the music for 0.5 s; six frames in (about 0.2 s) Hum's
        // channel, index 2, and the music are below half while Shout's own channel stays at 1, and
        // twenty more frames pass the hold and the 0.2 s release.
        VoiceInfo shout = Voice("Shout", 1);
        shout.duckTime = 0.5f;
        shout.duckMusic = true;
        AudioSource[] channels = Mixer(shout, Voice("Hum", 1)).gameObject.GetComponentsInChildren<AudioSource>();
        AudioSource music = MusicMixer.GetInstance().audio;

        AudioMixer.PlaySound("Shout");
        Frames(6);
        Assert.True(channels[2].volume < 0.5f);
        Assert.True(music.volume < 0.5f);
        Assert.Equal(1, channels[0].volume);

        Frames(20);
        Assert.Equal(1, channels[2].volume);
        Assert.Equal(1, music.volume);
    }

    [Fact]
    public void MusicMixerPlaysRandomTracksNeverTheSameTwiceInARowUntilStopped()
    {
        MusicMixer music = new GameObject("Music").AddComponent<MusicMixer>();
        music.m_autoStart = true;
        music.m_playlist = new[] { new AudioClip("A", 0.01f), new AudioClip("B", 0.01f), new AudioClip("C", 0.01f) };

        // Each track ends within a frame, so each frame picks the next
        List<AudioClip> played = new List<AudioClip>();
        // With tracks of 0.01 s, each frame starts a new pick, and sixty picks under the fixed
        // seed are enough for all three tracks to appear.
        for (int i = 0; i < 60; i++)
        {
            Engine.Frame();
            played.Add(music.audio.clip);
        }
        Assert.Equal(3, played.Distinct().Count());
        for (int i = 1; i < played.Count; i++) Assert.NotSame(played[i - 1], played[i]);

        MusicMixer.Stop();
        Frames(3);
        Assert.False(music.audio.isPlaying);
        Assert.Same(played[played.Count - 1], music.audio.clip);
    }

    [Fact]
    public void ObjectManagerReusesWhatItDisablesAndTimeoutDisablesAfterItsDuration()
    {
        GameObject prefab = Engine.Prefab("Spark");
        // A Timeout of 0.5 s on the prefab makes every pooled copy switch itself off half a second
        // after Create.
        prefab.AddComponent<Timeout>().m_duration = 0.5f;

        GameObject first = ObjectManager.Create(prefab, new Vector3(1, 2, 3), Quaternion.identity);
        Assert.Equal(2, first.transform.position.y);
        // Disabling also turns off the Timeout, and the next Create of the same prefab returns
        // that very object, enabled again and moved to the new spot.
        ObjectManager.Disable(first);
        Assert.False(first.GetComponent<Timeout>().enabled);
        GameObject second = ObjectManager.Create(prefab, new Vector3(4, 5, 6), Quaternion.identity);
        Assert.Same(first, second);
        Assert.True(second.GetComponent<Timeout>().enabled);
        Assert.Equal(5, second.transform.position.y);

        // 14 frames are inside the 0.5 s duration and 16 are past it; after that the object is
        // free again, so one Create reuses it and the next, finding it in use, makes a new one.
        Frames(14);
        Assert.True(second.GetComponent<Timeout>().enabled);
        Frames(2);
        Assert.False(second.GetComponent<Timeout>().enabled);
        Assert.Same(second, ObjectManager.Create(prefab, Vector3.zero, Quaternion.identity));
        Assert.NotSame(second, ObjectManager.Create(prefab, Vector3.zero, Quaternion.identity));
    }

    [Fact]
    public void ObjectManagerPreallocatesOverFramesAndCountsImportantPools()
    {
        GameObject bullet = Engine.Prefab("Bullet");
        GameObject spark = Engine.Prefab("Spark");
        ObjectManager manager = new GameObject("Objects").AddComponent<ObjectManager>();
        // Three objects at most per frame: frame 1 makes the three bullets, frame 2 the two
        // sparks, and IsReady turns true only on frame 3.
        manager.m_preallocateMaxPerFrame = 3;
        manager.m_preallocateList = new[] { new PreallocateEntry { prefab = bullet, count = 3, important = true }, new PreallocateEntry { prefab = spark, count = 2 } };
        System.Func<string, int> count = name => Engine.Objects.Count(o => o.name == name + " (Clone)");

        Engine.Frame();
        Assert.Equal(3, count("Bullet"));
        Assert.Equal(0, count("Spark"));
        Engine.Frame();
        Assert.Equal(2, count("Spark"));
        Assert.False(ObjectManager.IsReady());
        Engine.Frame();
        Assert.True(ObjectManager.IsReady());
        Assert.Equal(0, manager.GetActiveImportantCount());

        // Only the bullet pool is marked important, so the count takes in the two bullets and not
        // the spark, and the bullets come from the preallocated three, leaving three clones.
        ObjectManager.Create(bullet, Vector3.zero, Quaternion.identity);
        ObjectManager.Create(bullet, Vector3.zero, Quaternion.identity);
        ObjectManager.Create(spark, Vector3.zero, Quaternion.identity);
        Assert.Equal(2, manager.GetActiveImportantCount());
        Assert.Equal(3, count("Bullet"));
    }

    static CameraShake ShakingCamera(float x, float yaw)
    {
        // The camera looks straight down from a height of 30; m_testStrength and m_testDuration
        // are what the Z key uses, and only while m_useDebug is set.
        GameObject camera = new GameObject("Camera");
        camera.transform.position = new Vector3(x, 30, 0);
        camera.transform.rotation = Quaternion.Euler(90, yaw, 0);
        CameraShake shake = camera.AddComponent<CameraShake>();
        shake.m_maxKicks = 2;
        shake.m_frequency = 2;
        shake.m_translateScale = 1;
        shake.m_rotateScale = 10;
        shake.m_testStrength = 1;
        shake.m_testDuration = 1;
        return shake;
    }

    [Fact]
    public void CameraShakeMovesAndTurnsTheCameraFadingOutAndTheZKeyShakesIt()
    {
        CameraShake shake = ShakingCamera(0, 0);
        GameObject camera = shake.gameObject;
        Engine.Frame();
        System.Func<int, float> largest = frames => Enumerable.Range(0, frames).Max(i => { Engine.Frame(); return Mathf.Abs(camera.transform.position.x); });

        // A shake of strength 1 for 1 s turns the yaw while the pitch stays at 90; the offset is
        // smaller in the second ten frames than in the first, and after thirty frames the camera
        // is back exactly at rest.
        CameraShake.Shake(1, 1);
        Engine.Frame();
        Assert.True(camera.transform.rotation.eulerAngles.y != 0);
        Assert.Equal(90, camera.transform.rotation.eulerAngles.x, 2);
        float early = largest(10), late = largest(10);
        Assert.True(early > late && late > 0);
        Frames(10);
        Assert.Equal(0, largest(1));
        Assert.Equal(0, camera.transform.rotation.eulerAngles.y);

        // Without m_useDebug the Z key does nothing, and with it Z shakes at the test strength and
        // duration.
        Engine.Press(KeyCode.Z);
        Assert.Equal(0, largest(10));
        shake.m_useDebug = true;
        Engine.Press(KeyCode.Z);
        Assert.True(largest(10) > 0.3f);
    }

    [Fact]
    public void CameraShakeOffsetsTheCameraFromWhereItWasPlaced()
    {
        // The camera is placed at x = 5 with a yaw of 30, and a shake stays within
        // m_translateScale 1 and m_rotateScale 10 of that placement rather than of the origin.
        GameObject camera = ShakingCamera(5, 30).gameObject;
        Frames(2);
        Assert.Equal(5, camera.transform.position.x);
        Assert.Equal(30, camera.transform.rotation.eulerAngles.y, 2);

        CameraShake.Shake(1, 1);
        Frames(2);
        Assert.InRange(camera.transform.position.x, 4, 6);
        Assert.NotEqual(5, camera.transform.position.x);
        Assert.InRange(camera.transform.rotation.eulerAngles.y, 20, 40);
    }

    static Repulsor Repulsor(float x, float z = 0)
    {
        Repulsor repulsor = new GameObject("Repulsor").AddComponent<Repulsor>();
        repulsor.transform.position = new Vector3(x, 0, z);
        return repulsor;
    }

    [Fact]
    public void RepulsorsThatOverlapPushEachOtherApartAcrossGridCells()
    {
        // Left and right stand 0.8 apart, on either side of x = 5, and push each other outward,
        // while far feels nothing; corner is pushed toward −x by the unnamed repulsor half a unit
        // on its +x side.
        Repulsor left = Repulsor(4.6f), right = Repulsor(5.4f), far = Repulsor(-20), corner = Repulsor(-60, -60);
        Repulsor(-59.5f, -60);
        Engine.Frame();
        Assert.True(corner.AggregateRepulsionVectors().x < 0);

        Assert.True(left.AggregateRepulsionVectors().x < 0);
        Assert.True(right.AggregateRepulsionVectors().x > 0);
        Assert.Equal(0, far.AggregateRepulsionVectors().magnitude);

        // Pooled off and on again in the same cell, it joins the grid again
        left.enabled = false;
        left.enabled = true;
        Engine.Frame();
        Assert.True(right.AggregateRepulsionVectors().x > 0);
    }

    [Fact]
    public void ColorHsvTurnsIntoAColourAndBack()
    {
        // HSV (120°, 0.5, 0.8) gives v = 0.8 for the top channel and v × (1 − s) = 0.4 for the
        // others, with green on top, and converting back gives the same values; red with half blue
        // has hue 330, and a grey has zero saturation, with its hue printed as −1.
        Color green = new ColorHSV(120, 0.5f, 0.8f).ToColor();
        Assert.Equal(new[] { 0.4f, 0.8f, 0.4f }, new[] { green.r, green.g, green.b }.Select(v => (float)System.Math.Round(v, 3)));
        Assert.Equal("h: 120.00, s: 0.50, v: 0.80, a: 1.00", new ColorHSV(green).ToString());
        Assert.Equal("h: 330.00, s: 1.00, v: 1.00, a: 1.00", new ColorHSV(new Color(1, 0, 0.5f)).ToString());
        Assert.Equal("h: -1.00, s: 0.00, v: 0.50, a: 1.00", new ColorHSV(new Color(0.5f, 0.5f, 0.5f)).ToString());
    }

    [Fact]
    public void WorldPopupGrowsHoldsShrinksAndGoesBackToThePool()
    {
        Font font = new Font { material = new Material() };
        // The popup's scale rises over the first frames, holds at 2, shrinks, and is disabled
        // after 25 frames; the next Create reuses the same object with the new text.
        WorldPopup popup = WorldPopup.Create(font, 12, new Vector3(1, 2, 3), "+100", 0.5f, 2);
        Assert.Equal("+100", popup.GetComponent<TextMesh>().text);
        Assert.Equal(3, popup.transform.position.z);

        Frames(3);
        Assert.InRange(popup.transform.localScale.x, 0.1f, 1.9f);
        Frames(10);
        Assert.Equal(2, popup.transform.localScale.x);
        Frames(8);
        Assert.InRange(popup.transform.localScale.x, 0.1f, 1.9f);
        Frames(4);
        Assert.False(popup.enabled);
        Assert.Same(popup, WorldPopup.Create(font, 12, Vector3.zero, "+200", 0.5f, 2));
        Assert.Equal("+200", popup.GetComponent<TextMesh>().text);
    }
}
