// Stand-in for Unity: cameras, meshes, materials, textures, particles, rigid bodies and audio.
// Nothing is rendered: textures hold pixels, particles move and age, audio is only sampled.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float _FieldOfView = 60f;

        public float farClipPlane { get; set; } = 1000f;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

        /// <summary>The point at pixel (x, y), z in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            float halfHeight = Mathf.Tan(_FieldOfView * Mathf.Deg2Rad / 2f) * p.z;
            float halfWidth = halfHeight * pixelWidth / pixelHeight;
            var local = new Vector3((2f * p.x / pixelWidth - 1f) * halfWidth, (2f * p.y / pixelHeight - 1f) * halfHeight, p.z);
            return transform.localToWorldMatrix.MultiplyPoint(local);
        }
    }

    public class Renderer : Component
    {
        Material _Shared, _Own;

        /// <summary>Reading gives this renderer its own copy of the set material, made the first time.</summary>
        public Material material
        {
            get => _Own ??= (_Shared ?? new Material(Shader.Find("Standard"))).Clone();
            set { _Shared = value; _Own = null; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; }
        public Vector2[] uv { get; set; }
        public int[] triangles { get; set; }
        public Vector3[] normals { get; private set; }

        /// <summary>Each vertex gets the normalised sum of its triangles' face normals.</summary>
        public void RecalculateNormals()
        {
            normals = new Vector3[vertices.Length];
            for (int t = 0; t + 2 < triangles.Length; t += 3)
            {
                Vector3 a = vertices[triangles[t]];
                Vector3 face = Vector3.Cross(vertices[triangles[t + 1]] - a, vertices[triangles[t + 2]] - a);
                for (int k = 0; k < 3; ++k)
                    normals[triangles[t + k]] += face;
            }
            for (int i = 0; i < normals.Length; ++i)
                normals[i] = normals[i] / Math.Max(normals[i].Length, 1e-20f);
        }
    }

    public class Material : Object
    {
        Dictionary<int, Color> _Colors = new Dictionary<int, Color>();
        Dictionary<int, float> _Floats = new Dictionary<int, float>();

        public Material(Shader shader) { name = shader.name; }

        public Texture mainTexture { get; set; }
        public int renderQueue { get; set; } = 2000;
        public void SetColor(string name, Color value) => _Colors[Shader.PropertyToID(name)] = value;
        public void SetFloat(int nameID, float value) => _Floats[nameID] = value;
        /// <summary>Host only.</summary>
        public Color GetColor(string name) => _Colors.GetValueOrDefault(Shader.PropertyToID(name));
        /// <summary>Host only.</summary>
        public float GetFloat(string name) => _Floats.GetValueOrDefault(Shader.PropertyToID(name));

        internal Material Clone()
        {
            var m = (Material)Copy();
            m._Colors = new Dictionary<int, Color>(_Colors);
            m._Floats = new Dictionary<int, float>(_Floats);
            return m;
        }
    }

    public sealed class Shader : Object
    {
        static readonly string[] _Builtin = { "Standard", "Unlit/Texture", "UI/Default", "Hidden/Post FX/Uber Shader" };
        static readonly Dictionary<string, int> _Ids = new Dictionary<string, int>();

        /// <summary>One of the engine's own shaders, or null.</summary>
        public static Shader Find(string name) => Array.IndexOf(_Builtin, name) < 0 ? null : new Shader { name = name };

        public static int PropertyToID(string name)
        {
            lock (_Ids)
            {
                if (!_Ids.TryGetValue(name, out int id))
                    _Ids[name] = id = _Ids.Count + 1;
                return id;
            }
        }
    }

    /// <summary>Pixels row by row, row 0 at the bottom.</summary>
    public class Texture : Object
    {
        internal Color32[] pixels;

        internal Texture(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public int width { get; }
        public int height { get; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : base(width, height) { }

        static int Wrap(int v, int n) => (v % n + n) % n;
        public Color GetPixel(int x, int y) => Color.From(pixels[Wrap(y, height) * width + Wrap(x, width)]);

        /// <summary>Copies the source rect of RenderTexture.active to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            int w = Math.Min((int)source.width, width - destX), h = Math.Min((int)source.height, height - destY);
            for (int y = 0; y < h; ++y)
                Array.Copy(from.pixels, ((int)source.y + y) * from.width + (int)source.x, pixels, (destY + y) * width + destX, w);
        }

        public void Apply() { }

        /// <summary>Host only: fills the texture, row 0 at the bottom.</summary>
        public void SetPixels32(Color32[] colors) => colors.CopyTo(pixels, 0);
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : base(width, height) { }
        public static RenderTexture active { get; set; }
        public bool Create() => true;
    }

    /// <summary>Particles move by their velocity and die at the end of their lifetime.</summary>
    public class ParticleSystem : Component
    {
        /// <summary>Host only: what GetParticles gives.</summary>
        public struct Particle
        {
            public Vector3 position, velocity;
            public float startSize, remainingLifetime;
            public Color32 startColor;
        }

        readonly List<Particle> _Particles = new List<Particle>();

        /// <summary>Host only.</summary>
        public int particleCount => _Particles.Count;

        public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color) =>
            _Particles.Add(new Particle { position = position, velocity = velocity, startSize = size, remainingLifetime = lifetime, startColor = color });

        /// <summary>Host only.</summary>
        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, _Particles.Count);
            _Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        void Update()
        {
            for (int i = 0; i < _Particles.Count; ++i)
            {
                Particle p = _Particles[i];
                p.position += p.velocity * Time.deltaTime;
                p.remainingLifetime -= Time.deltaTime;
                _Particles[i] = p;
            }
            _Particles.RemoveAll(p => p.remainingLifetime <= 0f);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 angularVelocity { get; set; }
        public float maxAngularVelocity { get; set; } = 7f;

        /// <summary>Adds the torque, turned by the body's rotation, to the angular velocity, capped at maxAngularVelocity.</summary>
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            Vector3 w = angularVelocity + transform.rotation * torque;
            angularVelocity = w.Length > maxAngularVelocity ? w * (maxAngularVelocity / w.Length) : w;
        }
    }

    /// <summary>Plays its clip from when it is enabled (as playOnAwake) or played, advancing with Time.</summary>
    public class AudioSource : Behaviour
    {
        double _Start = double.NaN;

        /// <summary>Host only.</summary>
        public AudioClip clip { get; set; }

        /// <summary>Host only.</summary>
        public void Play() => _Start = Time.elapsed;

        void OnEnable() => Play();

        /// <summary>The newest samples of the channel played up to now, zeros outside the clip.</summary>
        public void GetOutputData(float[] samples, int channel)
        {
            int now = double.IsNaN(_Start) || clip == null ? int.MinValue / 2 : (int)((Time.elapsed - _Start) * clip.frequency + 1e-6);
            for (int i = 0; i < samples.Length; ++i)
                samples[i] = clip == null ? 0f : clip.Sample(now - samples.Length + 1 + i, channel);
        }
    }

    public sealed class AudioClip : Object
    {
        float[] _Data;
        int _Channels;
        internal int frequency;

        /// <summary>Host only.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, _Data = new float[lengthSamples * channels], _Channels = channels, frequency = frequency };

        /// <summary>Host only: interleaved samples from offsetSamples on.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, _Data, offsetSamples * _Channels, Math.Min(data.Length, _Data.Length - offsetSamples * _Channels));
            return true;
        }

        internal float Sample(int index, int channel) =>
            index >= 0 && channel < _Channels && index * _Channels + channel < _Data.Length ? _Data[index * _Channels + channel] : 0f;
    }
}
