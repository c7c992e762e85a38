/*
 * Describes one named sound for AudioMixer. Init must run first: it adds numChannels AudioSources
 * to the given GameObject. Play then picks a random clip and uses the channels in turn, and Duck
 * scales the volume of every channel.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class VoiceInfo
{
    public string        name;
    public AudioClip[]   clips;
    public int           numChannels = 1;
    public bool          allowCutoff;
    public float         volume      = 1.0f;
    public float         minInterval;
    public float         duckTime;
    public bool          duckMusic;

    protected List<AudioSource>  channels;
    protected int                nextChannel;
    protected int                drops;
    protected float              lastPlayTime;

    public int GetDropCount()
    {
        return drops;
    }

    public void Init(GameObject gameObject)
    {
        channels = new List<AudioSource>();
        for (int i=0; i<numChannels; i++)
        {
            AudioSource source = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
            source.volume = volume;
            source.playOnAwake = false;
            channels.Add(source);
        }
    }

    public void Play()
    {
        // The next channel plays only if it is idle or cutoff is allowed, and only if more than
        // minInterval has passed since the last play. Any other request is counted in drops.
        if (channels[nextChannel].isPlaying == false ||
            allowCutoff == true )
        {
            if (Time.time - lastPlayTime > minInterval)
            {
                channels[nextChannel].clip = clips[Random.Range(0,clips.Length)];
                channels[nextChannel].Play();

                // AudioMixer.Update skips voices with a positive duckTime, so this voice keeps its
                // own volume while other voices are lowered.
                if (duckTime > 0.0f)
                {
                    AudioMixer.Duck(duckTime);
                }

                lastPlayTime = Time.time;

                // Round-robin order: with three channels, plays use channels 0, 1, 2, then 0
                // again.
                nextChannel = (nextChannel < numChannels-1) 
                              ? nextChannel+1 
                              : 0;
            }
            else
            {
                drops++;
            }
        } 
        else
        {
            drops++;
        }
    }

    public void Duck(float percent)
    {
        for (int i=0; i<numChannels; i++)
        {
            // For example, volume 0.8 at percent 0.5 gives 0.4. The clamp keeps each channel at or
            // above AudioMixer.s_minVolume.
            channels[i].volume = volume * (1.0f-percent);
            channels[i].volume = Mathf.Clamp(channels[i].volume, AudioMixer.s_minVolume, 1.0f);
        }
    }
}
