using UnityEngine;


[AddComponentMenu("Helix Tools/Audio Mixer")]
public class AudioMixer : MonoBehaviour
{
#region fields

    /// <summary>
    /// Floor for any ducked volume, shared by voices and the music track. Ducking never takes them
    /// below it.
    /// </summary>
    public static float     s_minVolume = 0.1f;

    static AudioMixer       s_instance;  
    public bool             m_showDebug;
    public float            m_masterVolume;
    public float            m_voicesVolumeScale;
    public float            m_duckingAttack; 
    public float            m_duckingRelease;
    public VoiceInfo[]      m_voices;

    // Ducking info
    protected bool          m_duckActive;            // True if we're currently ducking
    protected float         m_duckStartTime;         // time at which we started to duck
    protected float         m_duckDuration;          // Length of the entire ducking operation
    protected float         m_duckPercent;           // Current ducking percent
    protected bool          m_duckMusic;             // True if we should duck the music track

#endregion

#region functions
    void Start()
    {
        // Find the maximum volume of all individual voices
        float maxVoiceVolume = 0.0f;
        for (int i=0; i<m_voices.Length; i++)
        {
            maxVoiceVolume = Mathf.Max(maxVoiceVolume, m_voices[i].volume);
        }

        // Normalize the volume by the maximum individual voice volume
        for (int i=0; i<m_voices.Length; i++)
        {
            // Dividing by the loudest voice brings it to 1 before the scale is applied; e.g.
            // volumes 0.5 and 2 become 0.25 and 1, then are multiplied by m_voicesVolumeScale.
            m_voices[i].volume /= maxVoiceVolume;
            m_voices[i].volume  =  (m_voices[i].volume * m_voicesVolumeScale);
        }
        
        // Initialize all voices
        for (int i=0; i<m_voices.Length; i++)
        {
            // Init runs after normalization, so each channel starts at the scaled volume.
            m_voices[i].Init(gameObject);
        }

        // Set as static singleton
        s_instance = this;
    }


    /// <summary>
    /// The percent ramps from 0 to 1 over m_duckingAttack seconds and holds between the attack's
    /// end and m_duckDuration, since no branch updates it there. It then falls back over
    /// m_duckingRelease. E.g. attack 0.2, duration 1 and release 0.5 give full ducking at 0.2s and
    /// release done at 1.5s.
    /// </summary>
    void Update()
    {
        // If we have ducking enabled, then apply it now
        if (m_duckActive == true)
        {
            // How long since the duck started?
            float duckTimer = Time.time - m_duckStartTime;

            // Determine the duck percentage
            // Are we still attacking?
            if (duckTimer < m_duckingAttack)
            {
                // Fade in during the attack
                m_duckPercent = Mathf.Clamp( duckTimer/m_duckingAttack, 0.0f, 1.0f );
            } 
            // Have we been ducking longer than we should be?
            else if (duckTimer >= m_duckDuration)
            {
                // Determine how long we've been releasing
                float releaseTimer = Time.time - (m_duckStartTime + m_duckDuration);

                // Fade out over the duration of the release
                m_duckPercent = Mathf.Clamp( 1.0f - releaseTimer/m_duckingRelease, 0.0f, 1.0f );

                // Are we still ducking?
                m_duckActive = (m_duckPercent > 0.0f);
            }

            // Apply to all voices
            for (int i=0; i<m_voices.Length; i++)
            {
                // Voices that start ducks themselves are left at their own volume, so the
                // triggering sound is not ducked.
                if (m_voices[i].duckTime <= 0.0f)
                    m_voices[i].Duck(m_duckPercent);
            }

            // If we're ducking the music, do it now
            if (m_duckMusic == true)
            {
                // Apply the ducking to the music
                MusicMixer music = MusicMixer.GetInstance();
                // Music volume is the inverse of the duck percent, floored at s_minVolume; e.g. a
                // percent of 0.7 gives 0.3.
                music.GetComponent<AudioSource>().volume = Mathf.Clamp(1.0f -  m_duckPercent, s_minVolume, 1.0f);
        
                // If we're no longer ducking then stop ducking the music
                if (m_duckActive == false)
                {
                    // The last pass ran with a percent of 0, which maps to volume 1, so the music
                    // is left at full volume.
                    m_duckMusic = false;
                }
            }
        }
    }


    /// <summary>
    /// Starts a duck lasting duration seconds from now, or extends the running one. It never
    /// shortens it.
    /// </summary>
    public static void Duck(float duration)
    {
        AudioMixer mixer = GetInstance();
        if (mixer == null)
        {
            Debug.LogError("AudioMixer.Duck: No AudioMixer instance found!");
            return;
        }

        // Start ducking, or increase the duration to stay ducked
        if (mixer.m_duckActive == false)
        {            
            mixer.m_duckActive          = true;
            mixer.m_duckStartTime       = Time.time;
            mixer.m_duckDuration        = duration;
        } else
        {
            // Duration counts from m_duckStartTime, so elapsed time is added; e.g. started at 10
            // with duration 2, a call at 11.5 with 1 gives max(2, 2.5) = 2.5.
            mixer.m_duckDuration        = Mathf.Max(mixer.m_duckDuration, Time.time - mixer.m_duckStartTime + duration);
        }
    }


    /// <summary>
    /// Caches the first AudioMixer found in the scene. Start also assigns it.
    /// </summary>
    protected static AudioMixer GetInstance()
    {
        if (s_instance == null)
            s_instance = (AudioMixer)FindObjectOfType(typeof(AudioMixer));

        return s_instance;     
    }


    public static float GetMasterVolume()
    {
        AudioMixer mixer = GetInstance();
        if (mixer == null)
        {
            Debug.LogError("AudioMixer.GetMasterVolume: No AudioMixer instance found!");
            // Callers get full volume when no mixer exists.
            return 1.0f;
        }

        return mixer.m_masterVolume;
    }


    public static void PlaySound(string name)
    {
        AudioMixer mixer = GetInstance();
        if (mixer == null)
        {
            Debug.LogError("AudioMixer.PlaySound: No AudioMixer instance found!");
            return;
        }

        // An empty name returns quietly, without the not-found warning.
        if (name == string.Empty) 
            return;

        // Locate the named sound and play it
        for (int i=0; i<mixer.m_voices.Length; i++)
        {
            if (mixer.m_voices[i].name == name)
            {
                // Only the first voice with a matching name plays.
                mixer.m_voices[i].Play();
                // The OR keeps a pending music duck from being cleared by a voice that doesn't
                // duck music. It is set even if the voice drops the play.
                mixer.m_duckMusic = mixer.m_voices[i].duckMusic || mixer.m_duckMusic;
                return;
            }
        }

        Debug.LogWarning("AudioMixer.PlaySound: Couldn't find sound '"+name+"'");
    }
#endregion
}
