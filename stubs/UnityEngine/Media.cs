// Stand-in for Unity's drawing, sound and animation holders (UnityEngine): textures, sprites,
// meshes, shaders, materials, renderers, lights, particle systems, the animator, audio sources
// and clips. They record what they are told; nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot argument is ignored and not stored, unlike Unity's Sprite, which keeps it in
        /// pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, rect = rect, name = texture ? texture.name : "" };
    }

    public sealed class Mesh : Object { }

    public sealed class Shader : Object
    {
        Shader() { }

        /// <summary>
        /// This always returns a new shader carrying the name, whereas Unity returns null for a
        /// name it cannot find, so a missing shader is never detected under this stub.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var p in source.colors) colors[p.Key] = p.Value;
            foreach (var p in source.floats) floats[p.Key] = p.Value;
            foreach (var p in source.textures) textures[p.Key] = p.Value;
            keywords.UnionWith(source.keywords);
        }

        public Shader shader { get; set; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetColor(string name, Color value) => colors[name] = value;
        public Color GetColor(string name) => colors.TryGetValue(name, out var v) ? v : default;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        public void SetTexture(string name, Texture value) => textures[name] = value;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out var v) ? v : null;
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
    }

    public class Renderer : Component
    {
        Material shared;
        [System.NonSerialized] bool own;

        public bool enabled { get; set; } = true;

        public Material sharedMaterial
        {
            get => shared;
            set
            {
                shared = value;
                own = false;
            }
        }

        /// <summary>
        /// As in Unity, reading it the first time gives this renderer its own copy of the shared
        /// material; a material assigned here is used as it is.
        /// </summary>
        public Material material
        {
            get
            {
                if (shared && !own)
                {
                    shared = new Material(shared) { name = shared.name + " (Instance)" };
                    own = true;
                }
                return shared;
            }
            set
            {
                shared = value;
                own = true;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1;
    }

    public class ParticleSystem : Component
    {
        bool playing;

        public bool isPlaying => playing;

        public void Play(bool withChildren = true) => Set(true, withChildren);
        public void Stop(bool withChildren = true) => Set(false, withChildren);

        void Set(bool value, bool withChildren)
        {
            foreach (var system in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
                system.playing = value;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        /// <summary>Every trigger set, in order (a record for tests; Unity keeps none).</summary>
        public readonly List<string> triggersSet = new List<string>();

        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetTrigger(string name) => triggersSet.Add(name);
    }

    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0;

        /// <summary>
        /// The channels and stream arguments are dropped; Unity keeps channels, which this clip has
        /// no property for.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        bool playing;
        float startedAt;

        /// <summary>Clips given to PlayOneShot, in order (a record for tests; Unity keeps none).</summary>
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public AudioClip clip { get; set; }

        /// <summary>From Play until the clip's length has passed in real time, or Stop.</summary>
        public bool isPlaying => playing && isActiveAndEnabled && clip && Time.unscaledTime - startedAt < clip.length;

        public void Play()
        {
            playing = true;
            startedAt = Time.unscaledTime;
        }

        public void Stop() => playing = false;
        public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);

        /// <summary>As Unity: a "One shot audio" object at the position plays the clip, then goes.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.Play();
            Destroy(go, clip ? clip.length * Mathf.Max(Time.timeScale, 0.01f) : 0);
        }
    }
}
