using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Helix Tools/Music Mixer")]
public class MusicMixer : MonoBehaviour
{
#region fields

    static MusicMixer        s_instance;


    public bool              m_autoStart;
    public AudioClip[]       m_playlist;

    protected bool           m_isPlaying;
    protected int            m_currentIndex = -1;
    protected bool           m_enablePlaylist = true;


#endregion

#region functions

    void Start()
    {
        if (m_autoStart == true)
        {
            Play();
        }
    }


    void Update()
    {
        if (audio == null)
            return;

        if (m_enablePlaylist == false)
            return;


        // Check to see if we should be playing
        if (m_isPlaying == true)
        {
            // Has the current track finished then we need to pick a new one
            if (audio.isPlaying == false)
            {
                // Play a random clip, but don't repeat the last one
                int index = -1;
                // Rerolls until the index differs from the last one, unless there is one clip or
                // none. An empty list leaves index 0, which fails the bounds check below.
                do
                {
                    index = Random.Range(0, m_playlist.Length);
                } while (m_playlist.Length > 1 && index == m_currentIndex);

                // Store the prev as the latest and play it
                if (index >= 0 && index < m_playlist.Length)
                {
                    m_currentIndex = index;
                    audio.clip = m_playlist[ m_currentIndex ];
                    audio.Play();
                }
            }
        } 
        else
        {
            // When not playing, the source is stopped every frame.
            audio.Stop();
        }
    }

    // Enables/Disables playing a random playlist
    public void EnablePlaylist(bool tf)
    {
        m_enablePlaylist = tf;
    }


    public static MusicMixer GetInstance()
    {
        if (s_instance == null)
            s_instance = (MusicMixer)FindObjectOfType(typeof(MusicMixer));

        return s_instance;     
    }


    /// <summary>
    /// Needs a MusicMixer in the scene. It only sets the flag; the next Update starts a clip.
    /// </summary>
    public static void Play()
    {
        MusicMixer mixer = GetInstance();
        mixer.m_isPlaying = true;
    }


    public static void Stop()
    {
        MusicMixer mixer = GetInstance();
        mixer.m_isPlaying = false;
        // Stops at once instead of waiting for the next Update.
        mixer.audio.Stop();         // Stop playing now
    }
#endregion
}
