using UnityEngine;


[AddComponentMenu("Helix Tools/Camera Shake")]
public class CameraShake : MonoBehaviour
{
#region structs
    /// <summary>
    /// One shake contribution. Its strength fades linearly to zero over duration, starting at
    /// startTime.
    /// </summary>
    public struct CameraKick
    {
        public float strength;         // The strength of the kick 
        public float duration;         // How long the kick should linger
        public float startTime;        // When we started the kick        
    }
#endregion

#region fields

    public bool              m_useDebug;                // True if we should check the debug hotkey
    /// <summary>
    /// Sizes the kick array once in Start, so changes after Start are not picked up.
    /// </summary>
    public int               m_maxKicks;                // Max number of kicks we keep around
    public float             m_frequency;               // Frequency of the camera kick
    public float             m_translateScale;          // How much we should do the translation kick
    public float             m_rotateScale;             // How much we should do the rotation kick

    public float             m_testStrength;
    public float             m_testDuration;

    protected CameraKick[]   m_kicks;
    protected float          m_restX;                   // The x position the kick is applied around
    protected float          m_restYaw;                 // The yaw the kick is applied around

    static CameraShake      s_instance;                 // Static instance
#endregion

#region functions

    void Start()
    {
        // Initialize the kicks
        m_kicks = new CameraKick[ m_maxKicks ];
        // The rest pose is captured once. Any x or yaw set by other code is overwritten every
        // frame.
        m_restX   = transform.position.x;
        m_restYaw = transform.rotation.eulerAngles.y;
    }
   

    void Update()
    {
        // Check the debug hotkey
        if (m_useDebug == true)
        {
            // Debug hotkey: pressing z fires a test kick with m_testStrength and m_testDuration.
            if (Input.anyKeyDown == true)
            {
                switch (Input.inputString)
                {
                case "z":
                    Shake(m_testStrength, m_testDuration);
                    break;
                }
            }
        }

        // Accumulate the camera strength
        float finalStrength = 0.0f;
        // Live kicks add up; e.g. strength 2, duration 1 at age 0.25 contributes 1.5. Never-used
        // slots have duration 0 and never count.
        for (int i=0; i<m_maxKicks; i++)
        {
            // Make sure this kick is still active
            if (Time.time - m_kicks[i].startTime < m_kicks[i].duration)
            {
                // Measure how much of our lifetime we've lived
                float kickAge = (Time.time - m_kicks[i].startTime) / m_kicks[i].duration;

                // Accumulate the strength of the kick
                // NOTE: Since we want the shake to fade out, we use the kickAge to invert it.
                finalStrength += m_kicks[i].strength * (1.0f - kickAge);
            }
        }

        // Apply the camera kick...
        float camWave = Mathf.Sin(Time.time * 2.0f * Mathf.PI * m_frequency) * finalStrength;

        // ... translation...
        transform.position = new Vector3(m_restX + camWave * m_translateScale, transform.position.y, transform.position.z);

        // ... and rotation
        transform.rotation = Quaternion.Euler(new Vector3(transform.rotation.eulerAngles.x, 
                                                          m_restYaw + camWave * m_rotateScale,
                                                          transform.rotation.eulerAngles.z));
    }


    /// <summary>
    /// Puts the kick in the first expired slot, or else in the first live slot weaker than it. If
    /// every slot is live and at least as strong, the kick is dropped.
    /// </summary>
    public static void Shake(float strength, float duration)
    {
        // If we haven't done so already, find the instance
        if (s_instance == null)
            s_instance = (CameraShake)FindObjectOfType(typeof(CameraShake));      

        if (s_instance == null)
        {
            Debug.LogError("Couldn't find a CameraShake in the scene");
            return;
        }

        // Create a new kick
        CameraKick kick;
        kick.strength    = strength;
        kick.duration    = duration;
        kick.startTime   = Time.time;

        // Find a place to stick it
        for (int i=0; i<s_instance.m_maxKicks; i++)
        {
            // This kick is dead, then overwrite it...
            if ( Time.time - s_instance.m_kicks[i].startTime >= s_instance.m_kicks[i].duration )
            {
                s_instance.m_kicks[i] = kick;
                break;
            } 

            // ... or this kick is not as strong as the one passed in
            else if (s_instance.m_kicks[i].strength < strength)  
            {
                // Active but not as strong, overwrite it
                s_instance.m_kicks[i] = kick;
                break;
            }
        }
    }
#endregion
}
