// Stand-in for UnityEngine (engine of the game): renderers, materials and asset placeholders
// (Texture, Sprite, Font, TextAsset), audio as state, legacy particle emitters, written for this project.
using System;
using System.Text;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] m_Materials = { new Material(Shader.Find("Standard")) };
        [NonSerialized] bool m_OwnMaterials;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        /// <summary>
        /// True whenever the renderer is enabled and its object is active in the hierarchy; Unity
        /// instead reports whether any camera sees it.
        /// </summary>
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        /// <summary>
        /// Always a zero-size box at the transform position; Unity bounds what is actually drawn.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }
        // As in Unity, reading material(s) gives this renderer its own copies of the shared ones.
        public Material material { get { return materials.Length > 0 ? m_Materials[0] : null; } set { sharedMaterial = value; m_OwnMaterials = true; } }
        public Material[] materials
        {
            get
            {
                if (!m_OwnMaterials)
                {
                    m_OwnMaterials = true;
                    for (int i = 0; i < m_Materials.Length; i++) if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]);
                }
                return (Material[])m_Materials.Clone();
            }
            set { sharedMaterials = value; m_OwnMaterials = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public sealed class Shader : Object
    {
        static readonly System.Collections.Generic.Dictionary<string, Shader> s_Shaders = new System.Collections.Generic.Dictionary<string, Shader>();
        Shader(string name) { m_Name = name; }
        /// <summary>
        /// Any non-null name gives a shader, cached per name; Unity returns null for a shader it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader(name);
            return s;
        }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; m_Name = shader != null ? shader.name : "Material"; }
        public Material(Material source)
        {
            shader = source.shader; color = source.color; mainTexture = source.mainTexture;
            mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
            renderQueue = source.renderQueue; m_Name = source.name;
        }
        public Shader shader { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public int renderQueue { get; set; }
    }

    public class Texture : Object
    {
        int m_Width, m_Height;
        public virtual int width { get { return m_Width; } set { m_Width = value; } }
        public virtual int height { get { return m_Height; } set { m_Height = value; } }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        internal Texture2D(string name) { m_Name = name; }

        // Only the size is kept (read from a PNG header); there are no pixels.
        public bool LoadImage(byte[] data)
        {
            // Only PNG data gets through; Unity also decodes JPG.
            if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        internal Sprite(string name) { m_Name = name; }
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        /// <summary>
        /// The pivot argument is ignored here; Unity keeps it as the sprite's pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite(texture != null ? texture.name : "") { texture = texture, rect = rect };
        }
    }

    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { m_Name = name; }
    }

    public class TextAsset : Object
    {
        byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { m_Name = name; m_Bytes = bytes; }
        public string text
        {
            get
            {
                int skip = m_Bytes.Length >= 3 && m_Bytes[0] == 0xEF && m_Bytes[1] == 0xBB && m_Bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_Bytes, skip, m_Bytes.Length - skip);
            }
        }
        public byte[] bytes { get { return m_Bytes; } }
        public override string ToString() { return text; }
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { m_Name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return Create(name, lengthSamples, channels, frequency, stream);
        }
    }

    // Audio is state only: a source plays from Play() until Stop() (Pause/UnPause in between);
    // clips never end by themselves.
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing, m_Paused;
        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get; set; }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public void Play() { m_Playing = true; m_Paused = false; time = 0f; }
        /// <summary>
        /// The delay is ignored and playback starts at once; Unity waits that many samples first.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() { m_Paused = false; }
        /// <summary>
        /// Does nothing and leaves isPlaying unchanged; Unity plays the clip once over the current
        /// sound.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class ParticleEmitter : Component
    {
        public bool enabled { get; set; } = true;
        public bool emit { get; set; } = true;
        public float minSize { get; set; } = 0.1f;
        public float maxSize { get; set; } = 0.1f;
        public int particleCount { get; private set; }
        public void Emit() { particleCount++; }
        public void Emit(int count) { particleCount += count; }
        public void ClearParticles() { particleCount = 0; }
    }

    public sealed class EllipsoidParticleEmitter : ParticleEmitter { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; } = true;
        public float progress { get { return isDone ? 1f : 0f; } }
        public int priority { get; set; }
        /// <summary>
        /// Has no effect here, and progress is only 0 or 1; in Unity, false holds a scene load at
        /// 0.9 with isDone false.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}
