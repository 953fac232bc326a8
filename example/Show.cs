/*
 * Builds the show's scene as a tree of GameObjects, filling each script's fields through
 * reflection, and then reads back a one-line status of what the show is doing. Build makes a
 * screen with a canvas and UI pieces, a caption prefab that is never activated, the Demo object
 * with Music and TextManager, one child per entry of SceneNames under a scene node, and a wheel
 * body. Assets come from an optional folder, and a missing file gives a blank texture, no video
 * clip or a null sound. Every root stays inactive until the end of Build, so Awake and OnEnable
 * run only after all the fields are set. Status then reads the current scene's captions, music
 * levels, post-processing settings, particles and wheel material.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using NAudio.Wave;
using StbImageSharp;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using UnityEngine.Video;

/// <summary>
/// Builds the show's objects as the Unity scene holds them, with the assets found in a folder, and
/// reads back what the screen would show.
/// </summary>
public class Show
{
    public static readonly string[] SceneNames =
        { "ScreenParticles", "Title", "Scene104", "Scene107", "Scene111", "Scene114", "Scene118", "Scene120", "Scene122", "Logo", "Credits" };

    public Demo Demo;
    public Music Music;
    public RectTransform Canvas;
    public Text TimeText, BitsText;
    public Renderer WheelRenderer;
    public readonly Dictionary<Scene, List<ParticleSystem>> Particles = new Dictionary<Scene, List<ParticleSystem>>();

    /// <summary>
    /// The folder given to Build, or null; when it is null, Asset gives null paths and every asset
    /// counts as missing.
    /// </summary>
    string _Assets;

    /// <summary>Objects are built inactive, so that no Awake runs before the fields are set.</summary>
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        bool IsTransform(Type type) => typeof(Transform).IsAssignableFrom(type);
        // Only Transform types go to the constructor, because a new object starts active and would
        // awaken any other component at once; the rest are added after the object is made inactive
        // or is parented under an inactive root.
        var go = new GameObject(name, components.Where(IsTransform).ToArray());
        if (parent == null)
            go.SetActive(false);
        else
            go.transform.SetParent(parent);
        foreach (Type type in components.Where(t => !IsTransform(t)))
            go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// T is put first among the components, and the result is the first component of type T, so
    /// Make&lt;RectTransform&gt; returns the object's own RectTransform.
    /// </summary>
    static T Make<T>(string name, Transform parent, params Type[] more) where T : Component =>
        Make(name, parent, more.Prepend(typeof(T)).ToArray()).GetComponent<T>();

    static RectTransform Rect(string name, Transform parent, float width, float height)
    {
        var rt = Make<RectTransform>(name, parent);
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        return rt;
    }

    /// <summary>Builds the show on a width x height screen; scenes without a clip run for length seconds.</summary>
    public static Show Build(string assets, int width = 1280, int height = 720, float length = 10f)
    {
        Screen.SetResolution(width, height, true);
        var show = new Show { _Assets = assets };

        // The root of all UI, created inactive with a parent of null, so nothing under it wakes
        // until the last loop of Build.
        RectTransform screen = Rect("Screen", null, width, height);
        RectTransform canvas = show.Canvas = Make<RectTransform>("Canvas", screen, typeof(Canvas169));
        RawImage render = Make<RawImage>("Render", canvas, typeof(RectTransform));
        RectTransform highpass = Rect("Highpass", canvas, 40f, 0f);
        RectTransform lowpass = Rect("Lowpass", canvas, 40f, 0f);
        show.TimeText = Make<Text>("TimeStr", canvas, typeof(RectTransform), typeof(TimeStr));
        show.BitsText = Make<Text>("RandomStr", canvas, typeof(RectTransform), typeof(RandomStr));
        RectTransform wheel = Rect("Wheel", canvas, 400f, 400f);
        // Wheel and CC2018 stay switched off even after the roots are activated; scenes reach them
        // through their Wheel and CC2018 fields.
        wheel.gameObject.SetActive(false);
        RectTransform cc2018 = Rect("CC2018", canvas, 960f, 240f);
        cc2018.gameObject.SetActive(false);
        RawImage credits = Make<RawImage>("Credits", canvas, typeof(RectTransform));

        // Kept as Unity keeps a prefab: outside the running show, so that only its clones run.
        GameObject prefabs = Make("Prefabs", null);
        ConsoleText prefab = Make<ConsoleText>("ConsoleText", prefabs.transform, typeof(RectTransform));
        Text Caption(string name) => Make<Text>(name, prefab.transform, typeof(RectTransform));
        prefab.TextControl = Caption("Text");
        prefab.ShadowControl1 = Caption("Shadow1");
        prefab.ShadowControl2 = Caption("Shadow2");
        prefab.ShadowControl3 = Caption("Shadow3");
        prefab.ShadowControl4 = Caption("Shadow4");
        prefab.Cursor = Rect("Cursor", prefab.transform, 10f, 20f);

        // Both are inactive roots, so the Demo, Music and TextManager fields can be filled before
        // any of their Awake methods runs.
        GameObject main = Make("Demo", null);
        Transform sceneNode = Make("Scenes", null).transform;
        show.Demo = main.AddComponent<Demo>();
        show.Demo.SceneNode = sceneNode;
        show.Demo.Canvas = canvas;
        show.Demo.Render = render;
        show.Demo.VideoMaterial = new Material(Shader.Find("Unlit/Texture"));
        show.Music = main.AddComponent<Music>();
        show.Music.Source = main.AddComponent<AudioSource>();
        // Null when music.wav is absent.
        show.Music.Source.clip = show.Sound("music.wav");
        show.Music.HighpassTRS = highpass;
        show.Music.LowpassTRS = lowpass;
        TextManager text = main.AddComponent<TextManager>();
        text.Canvas = canvas;
        text.ConsoleTextPrefab = prefab.gameObject;

        foreach (string name in SceneNames)
        {
            // GetType with a bare name finds only a type in the global namespace of Demo's
            // assembly, so each entry of SceneNames must match such a Scene subclass exactly.
            GameObject go = Make(name, sceneNode, typeof(Demo).Assembly.GetType(name));
            // Each scene stays inactive when the scene node is switched on at the end of Build.
            go.SetActive(false);
            var scene = go.GetComponent<Scene>();
            scene.Length = length;
            scene.Clip = show.Video(name);
            var camera = Make<Camera>("Camera", go.transform, typeof(PostProcessingBehaviour));
            camera.GetComponent<PostProcessingBehaviour>().profile = new PostProcessingProfile();
            // The list must exist before the field loop, because System adds to it.
            show.Particles[scene] = new List<ParticleSystem>();

            // Every public field is matched by name alone, and a name not listed gets its own
            // value written back, so it is left as it was. Text, Torus, Cube and particle systems
            // are made new for each scene, while Wheel, CC2018, RenderTex and RandomTextSrc are
            // one object shared by all scenes.
            foreach (FieldInfo field in scene.GetType().GetFields())
                field.SetValue(scene, field.Name switch
                {
                    "Part" or "WheelPart" or "CubePart" => show.System(scene, field.Name),
                    "Cam" => camera,
                    "Text" => Make<Transform>("Text", go.transform),
                    "Torus" => Make<MeshRenderer>("Torus", go.transform).transform,
                    "Cube" => Cube(go.transform),
                    "RandomText" => Make<TextMeshPro>("RandomText", go.transform),
                    "RandomTextSrc" => show.BitsText,
                    "Wheel" => wheel,
                    "CC2018" => cc2018.gameObject,
                    "RenderTex" => credits,
                    "LogoTex" => Image(show.Asset("logo.png")),
                    "Tex" => Image(show.Asset("title.png")),
                    "WheelTex" => Image(show.Asset("wheel.png")),
                    "CreditsTex" => Image(show.Asset("credits.png")),
                    _ => field.GetValue(scene)
                });
        }

        // Also an inactive root; WheelRenderer keeps its MeshRenderer so that Status can read
        // _MotionAmount from it.
        GameObject wheelBody = Make("WheelBody", null, typeof(Rigidbody), typeof(MeshRenderer), typeof(ExampleWheelController));
        var controller = wheelBody.GetComponent<ExampleWheelController>();
        controller.acceleration = 1f;
        controller.motionVectorRenderer = show.WheelRenderer = wheelBody.GetComponent<MeshRenderer>();

        // Awake and OnEnable run in this order of roots; the Prefabs root is never activated, so
        // only clones of the caption run.
        foreach (GameObject root in new[] { screen.gameObject, main, sceneNode.gameObject, wheelBody })
            root.SetActive(true);
        return show;
    }

    ParticleSystem System(Scene scene, string name)
    {
        // Named after the field, placed under the scene, and recorded so that Status can count its
        // particles.
        var system = Make<ParticleSystem>(name, scene.transform);
        Particles[scene].Add(system);
        return system;
    }

    /// <summary>A placeholder mesh with uv: a plane.</summary>
    static Transform Cube(Transform parent)
    {
        MeshFilter filter = Make<MeshFilter>("Cube", parent, typeof(MeshRenderer));
        UnityHelpers.CreatePlane(ref filter, 10f, 10f);
        return filter.transform;
    }

    /// <summary>
    /// With no folder this is null, and File.Exists and Directory.Exists both return false for
    /// null, so every lookup falls back to its placeholder.
    /// </summary>
    string Asset(string path) => _Assets == null ? null : Path.Combine(_Assets, path);

    /// <summary>A PNG, or a blank placeholder when it is missing.</summary>
    static Texture2D Image(string file)
    {
        if (!File.Exists(file))
            return new Texture2D(16, 16, TextureFormat.RGBA32, false);
        ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlueAlpha);
        var texture = new Texture2D(image.Width, image.Height, TextureFormat.RGBA32, false);
        var pixels = new Color32[image.Width * image.Height];
        for (int i = 0; i < pixels.Length; ++i)
        {
            // PNG rows run top down, a texture's bottom up.
            int from = ((image.Height - 1 - i / image.Width) * image.Width + i % image.Width) * 4;
            // For a 4x3 image, i = 1 (bottom row of the texture, second column) reads PNG row 2:
            // from = (2*4 + 1)*4 = 36.
            pixels[i] = new Color32(image.Data[from], image.Data[from + 1], image.Data[from + 2], image.Data[from + 3]);
        }
        texture.SetPixels32(pixels);
        return texture;
    }

    /// <summary>video/SCENE/*.png in name order, 25 frames a second, or no clip.</summary>
    VideoClip Video(string scene)
    {
        string folder = Asset(Path.Combine("video", scene));
        // Ordinal order puts frame10.png before frame2.png, so frame names need zero padding to
        // play in sequence.
        string[] frames = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.png").OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
        return frames.Length == 0 ? null : new VideoClip(frames.Select(Image).ToArray(), 25f);
    }

    /// <summary>A WAV file, or silence when it is missing.</summary>
    AudioClip Sound(string path)
    {
        if (!File.Exists(Asset(path)))
            return null;
        using var reader = new WaveFileReader(Asset(path));
        ISampleProvider provider = reader.ToSampleProvider();
        var samples = new List<float>();
        var buffer = new float[4096];
        // Read returns 0 at the end of the file; the samples stay interleaved across channels.
        for (int n; (n = provider.Read(buffer)) > 0;)
            samples.AddRange(buffer.Take(n));
        int channels = reader.WaveFormat.Channels;
        // The length counts frames of all channels: 88200 floats in stereo give 44100 samples, one
        // second at 44100 Hz.
        AudioClip clip = AudioClip.Create(path, samples.Count / channels, channels, reader.WaveFormat.SampleRate, false);
        clip.SetData(samples.ToArray(), 0);
        return clip;
    }

    /// <summary>The texts of the captions on screen.</summary>
    public IEnumerable<string> Captions() =>
        Enumerable.Range(0, Canvas.childCount).Select(i => Canvas.GetChild(i).GetComponent<ConsoleText>()).Where(c => c != null).Select(c => c.TextControl.text);

    /// <summary>The once-a-second line: time, scene, captions, bits, levels, effects, particles, wheel.</summary>
    public string Status()
    {
        Scene scene = Demo.GetScene();
        PostProcessingProfile profile = scene?.GetComponentInChildren<PostProcessingBehaviour>().profile;
        var particles = new List<ParticleSystem.Particle>();
        foreach (ParticleSystem system in scene == null ? new List<ParticleSystem>() : Particles[scene])
        {
            // GetParticles reports how many it copied, and only that many are kept.
            var live = new ParticleSystem.Particle[system.particleCount];
            particles.AddRange(live.Take(system.GetParticles(live)));
        }
        // A null value prints as "-"; the invariant culture keeps the decimal point a dot.
        string F(double? value, string format = "0.000") => value?.ToString(format, CultureInfo.InvariantCulture) ?? "-";
        // Averages one byte channel of the start colours and scales it to 0..1, so bytes 255 and 0
        // give 0.50; with no particles the result is "-".
        string Mean(Func<ParticleSystem.Particle, byte> channel) => F(particles.Count == 0 ? null : particles.Average(p => channel(p)) / 255.0, "0.00");
        return $"{TimeText.text} {scene?.name ?? "-"} caption=\"{string.Join(" / ", Captions())}\" bits={BitsText.text} " +
            $"low={F(Music.GetLowpass())} high={F(Music.GetHighpass())} grain={F(profile?.grain.settings.intensity)} " +
            $"aberration={F(profile?.chromaticAberration.settings.intensity)} vignette={F(profile?.vignette.settings.intensity, "0.00")} " +
            $"particles={particles.Count} colour={Mean(p => p.startColor.r)},{Mean(p => p.startColor.g)},{Mean(p => p.startColor.b)} " +
            $"wheel={F(WheelRenderer.material.GetFloat("_MotionAmount"))}";
    }
}
