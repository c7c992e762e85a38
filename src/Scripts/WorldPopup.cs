using UnityEngine;

[RequireComponent(typeof(TextMesh))]
[RequireComponent(typeof(MeshRenderer))]
[AddComponentMenu("Helix Tools/World Popup")]
public class WorldPopup : MonoBehaviour
{
#region static-fields
    static WorldPopup        s_template;
#endregion


#region fields
    protected float          m_startTime;
    protected bool           m_hasStarted;
    protected float          m_targetScale;
    protected float          m_scaleDuration = 0.1f;
    protected float          m_pauseDuration;
#endregion


#region functions
    public static WorldPopup Create(Font font, int fontSize, Vector3 position, 
                                    string message, float duration, float scale = 1.0f)
    {
        // If we haven't pre-inited the prefab, do so here
        if (s_template == null)
        {
            // The hidden inactive template acts as the prefab key, so all popups share one pool.
            GameObject obj  = new GameObject("WorldPopup Template");
            s_template      = obj.AddComponent<WorldPopup>();
            obj.active    = false;
        }

        // Create the object
        WorldPopup wp = ObjectManager.Create(s_template, position, Quaternion.identity) as WorldPopup;
        // Fresh clones of the inactive template start inactive and must be switched on here.
        wp.gameObject.active = true;
        wp.Setup(font, fontSize, message, duration, scale);
        return wp;
    }

    // Clear the flag so this doesn't start going up prematurely
    void OnDisable()
    {
        // The pool disabling Behaviours also fires this.
        m_hasStarted = false;
    }

    // Track when we started
    void OnEnable()
    {
        m_startTime = Time.time;
        m_hasStarted = true;
    }


    void Setup(Font font, int fontSize, string message, float duration, float scale = 1.0f)
    {
        TextMesh textMesh = (TextMesh)GetComponent(typeof(TextMesh));
        if (textMesh == null)
        {
            Debug.LogError(name + " couldn't find its TextMesh");
            return;
        }
        textMesh.font      = font;
        textMesh.fontSize  = fontSize;
        textMesh.text      = message;
        textMesh.alignment = TextAlignment.Center;
        textMesh.anchor    = TextAnchor.MiddleCenter;

        MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
        // The font's material replaces the renderer's material.
        meshRenderer.material = font.material;

        // Scale starts at zero, and the start time is reset here because OnEnable may have run
        // before Setup.
        transform.localScale = Vector3.zero;
        m_targetScale = scale;
        m_pauseDuration = duration;
        m_startTime = Time.time;
        m_hasStarted = true;
    }
  
    
    // Update is called once per frame
    void Update()
    {
        if (m_hasStarted == false)
            return;

        float timer = Time.time - m_startTime;

        // If we have scaled in, hold for a second
        if 
        (
            timer > m_scaleDuration &&
            timer <= m_scaleDuration + m_pauseDuration 
        )
        {
            // With the default 0.1 and a duration of 1: grow 0–0.1s, hold 0.1–1.1s, shrink
            // 1.1–1.2s, disable after 1.2s. A timer exactly at m_scaleDuration matches no branch
            // for that frame.
            transform.localScale = Vector3.one * m_targetScale;
        } 
        else
        // Are we still scaling up
        if 
        (
            timer < m_scaleDuration  
        )
        {
            // Calculate the scale
            float scale = Mathf.Clamp01(timer / m_scaleDuration);

            // Apply
            transform.localScale = Vector3.one * scale * m_targetScale;
        } 
        else
        // Have we just stopped pausing, then start scaling back in
        if 
        (
            timer > m_scaleDuration + m_pauseDuration &&
            timer <= m_scaleDuration*2.0f + m_pauseDuration
        )
        {
            // Calculate the scale
            float scale = 1.0f-Mathf.Clamp01( (timer-m_pauseDuration-m_scaleDuration) / m_scaleDuration );

            // Apply
            transform.localScale = Vector3.one * scale * m_targetScale;
        } else
        // Have we completed the desired life cycle
        if ( timer > m_scaleDuration*2.0f + m_pauseDuration )
        {
            // Disable this object 
            ObjectManager.Disable(this);
        }
    }
#endregion
}
