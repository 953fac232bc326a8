// Stand-in for Unity's UI, Video, TextMesh Pro and Post-processing packages: the members the show's
// scripts use. Text is laid out in a plain monospace grid; nothing is drawn.
using System;
using System.Linq;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = "";
        public int fontSize { get; set; } = 14;
        /// <summary>
        /// Fixed at 1 here; in Unity it follows the canvas scale factor.
        /// </summary>
        public float pixelsPerUnit => 1f;
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings { fontSize = fontSize, extents = extents };
    }

    public struct TextGenerationSettings
    {
        internal int fontSize;
        internal Vector2 extents;
        /// <summary>
        /// This stub's TextGenerator never reads these two flags; Unity's does.
        /// </summary>
        public bool generateOutOfBounds;
        public bool updateBounds;
    }

    /// <summary>Each character is half the font size wide and each line one font size high.</summary>
    public class TextGenerator
    {
        /// <summary>The longest line, unwrapped.</summary>
        public float GetPreferredWidth(string str, TextGenerationSettings settings) =>
            str.Split('\n').Max(line => line.Length) * settings.fontSize / 2f;

        /// <summary>The lines, wrapped at whole words to the extents' width.</summary>
        public float GetPreferredHeight(string str, TextGenerationSettings settings)
        {
            int perLine = Math.Max(1, (int)(settings.extents.x / (settings.fontSize / 2f)));
            int lines = 0;
            foreach (string line in str.Split('\n'))
            {
                int used = -1;
                ++lines;
                foreach (string word in line.Split(' '))
                {
                    if (used >= 0 && used + 1 + word.Length > perLine)
                    {
                        ++lines;
                        used = word.Length;
                    }
                    else
                        used += 1 + word.Length;
                }
            }
            return lines * settings.fontSize;
        }
    }

    public class RawImage : Behaviour
    {
        Material _Material;
        public Texture texture { get; set; }
        /// <summary>Its own material, made when first read.</summary>
        public Material material => _Material ??= new Material(Shader.Find("UI/Default"));
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        internal Texture2D[] frames;
        internal float frameRate;

        /// <summary>Host only: a clip of these frames, frameRate a second.</summary>
        public VideoClip(Texture2D[] frames, float frameRate)
        {
            this.frames = frames;
            this.frameRate = frameRate;
        }
    }

    /// <summary>While playing, each frame draws the clip's current frame, stretched, into targetTexture, then advances; it stops at the clip's end.</summary>
    public sealed class VideoPlayer : Behaviour
    {
        double _Time;

        public VideoClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public RenderTexture targetTexture { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // Prepared at once here; Unity prepares a clip asynchronously before playing it.
            isPrepared = isPlaying = true;
            _Time = 0d;
        }

        void OnEnable()
        {
            if (playOnAwake && clip != null)
                Play();
        }

        void Update()
        {
            if (!isPlaying)
                return;
            int frame = (int)(_Time * clip.frameRate + 1e-6);
            if (frame >= clip.frames.Length)
            {
                isPlaying = false;
                return;
            }
            Texture2D from = clip.frames[frame];
            RenderTexture to = targetTexture;
            if (to != null)
                for (int y = 0; y < to.height; ++y)
                    for (int x = 0; x < to.width; ++x)
                        to.pixels[y * to.width + x] = from.pixels[y * from.height / to.height * from.width + x * from.width / to.width];
            _Time += Time.deltaTime;
        }
    }
}

namespace TMPro
{
    public class TextMeshPro : Behaviour
    {
        public string text { get; set; }
    }
}

namespace UnityEngine.PostProcessing
{
    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }

    public class PostProcessingProfile : Object
    {
        public GrainModel grain = new GrainModel();
        public ChromaticAberrationModel chromaticAberration = new ChromaticAberrationModel();
        public VignetteModel vignette = new VignetteModel();
    }

    public abstract class PostProcessingModel<TSettings>
    {
        public bool enabled { get; set; }
        public TSettings settings { get; set; }
    }

    public class GrainModel : PostProcessingModel<GrainModel.Settings>
    {
        public struct Settings { public float intensity; }
    }

    public class ChromaticAberrationModel : PostProcessingModel<ChromaticAberrationModel.Settings>
    {
        public struct Settings { public float intensity; }
    }

    public class VignetteModel : PostProcessingModel<VignetteModel.Settings>
    {
        public struct Settings { public float intensity; }
    }

    public static class GraphicsUtils
    {
        public static void Destroy(Object obj) => Object.DestroyImmediate(obj);
    }
}
