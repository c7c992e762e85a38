// Stands in for Unity (not Unity): the engine's components and assets that the scripts use.
using System;

namespace UnityEngine
{
    public class Texture : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material m_material;
        [NonSerialized] bool m_ownsMaterial;

        // Each renderer gets its own copy of its material on first use
        public Material material
        {
            get
            {
                // This copies only the colour, and the copy's name stays blank; Unity's copy keeps
                // every property and a name ending in "(Instance)".
                if (!m_ownsMaterial && m_material != null)
                    m_material = new Material { color = m_material.color };
                m_ownsMaterial = true;
                return m_material;
            }
            set
            {
                m_material = value;
                m_ownsMaterial = false;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleEmitter : Component
    {
        public bool enabled = true;
        /// <summary>
        /// This does nothing in the stub, which keeps no particles; in Unity it removes the
        /// emitter's live particles.
        /// </summary>
        public void ClearParticles() { }
    }

    public class Font : Object
    {
        public Material material;
    }

    public enum TextAlignment { Center }
    public enum TextAnchor { MiddleCenter }

    public class TextMesh : Component
    {
        public Font font;
        public int fontSize;
        public string text;
        public TextAlignment alignment;
        public TextAnchor anchor;
    }

    public class TextAsset : Object
    {
        readonly string m_text;
        public TextAsset(string text) { m_text = text; }
        public string text { get { return m_text; } }
    }

    public class Collider : Component { }
    public class MeshCollider : Collider { }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collision
    {
        readonly GameObject m_gameObject;
        internal Collision(GameObject other) { m_gameObject = other; }
        public GameObject gameObject { get { return m_gameObject; } }
    }

    public static class Physics
    {
        internal static bool[,] s_ignored = new bool[32, 32];

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            s_ignored[layer1, layer2] = s_ignored[layer2, layer1] = true;
        }
    }

    public class AudioClip : Object
    {
        readonly float m_length;
        public AudioClip(string name, float length) { this.name = name; m_length = length; }
        public float length { get { return m_length; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        /// <summary>
        /// The value is only stored here and never starts the clip, unlike Unity, which plays the
        /// clip when the source wakes.
        /// </summary>
        public bool playOnAwake = true;
        [NonSerialized] bool m_playing;
        [NonSerialized] float m_playTime;

        // Nothing is heard: a clip plays until its length has passed
        public bool isPlaying { get { return m_playing && clip != null && Time.time - m_playTime < clip.length; } }
        public void Play() { m_playing = true; m_playTime = Time.time; }
        public void Stop() { m_playing = false; }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>
        /// This returns whichever camera FindObjectOfType finds, with no tag check; Unity returns
        /// the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main { get { return (Camera)FindObjectOfType(typeof(Camera)); } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // For an orthographic camera looking straight down: screen x to world x, screen y to world z
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x / Screen.width * 2 - 1) * orthographicSize * aspect,
                               eye.y - position.z,
                               eye.z + (position.y / Screen.height * 2 - 1) * orthographicSize);
        }
    }
}
