using UnityEngine;

[AddComponentMenu("Helix Tools/Timeout")]
public class Timeout : MonoBehaviour
{
#region fields
    public float              m_duration;

    float                     m_timeLeft;
    bool                      m_isDisabled;
#endregion

#region functions
    void OnEnable()
    {
        // Reset the timeout duration on re-enabled objects
        m_timeLeft = m_duration;
        // The pool re-enables Behaviours on reuse, which fires this, so each reuse gets a full
        // timeout.
        m_isDisabled = false;
    }


    // Update is called once per frame
    void Update()
    {
        // If this timer has already expired, wait until re-enabled 
        // to attempt to count down again
        if (m_isDisabled == true)
            return;

        m_timeLeft -= Time.deltaTime;

        if (m_timeLeft <= 0.0f)
        {
            // Kill this guy (assume he's pooled)
            ObjectManager.Disable( gameObject );
            // Latch so expiry fires only once per enable.
            m_isDisabled = true;
        }
    }
#endregion
}
