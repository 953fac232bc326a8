using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class DemoTests
{
    /// <summary>A scene that reports Loaded only once told.</summary>
    class SlowScene : Scene
    {
        /// <summary>
        /// Set by the test to let Loaded report true; until then the demo has to keep waiting on
        /// this scene.
        /// </summary>
        public bool Ready;
        public override bool Loaded() => Ready;
    }

    /// <summary>
    /// Builds an inactive scene object under the Scenes node. The camera is added as its first
    /// child, which is the index CameraOf relies on, and gets a fresh profile so each scene's
    /// effects stay separate. The scene component is added last, while the object is still
    /// inactive.
    /// </summary>
    static T AddScene<T>(Transform sceneNode) where T : Scene
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        go.transform.SetParent(sceneNode);
        var camera = new GameObject("Camera", typeof(Camera), typeof(PostProcessingBehaviour));
        camera.transform.SetParent(go.transform);
        camera.GetComponent<PostProcessingBehaviour>().profile = new PostProcessingProfile();
        return go.AddComponent<T>();
    }

    static Demo BuildDemo(out SlowScene first, out Scene second)
    {
        Engine.Reset();
        var root = new GameObject("Root", typeof(RectTransform));
        // The root is sized 64 by 36, an exact 16:9 box, so the Canvas169 child fills it whole. It
        // stays inactive until the end of BuildDemo, after the demo's fields are set.
        root.SetActive(false);
        ((RectTransform)root.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 64f);
        ((RectTransform)root.transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 36f);
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.transform.SetParent(root.transform);
        canvas.AddComponent<Canvas169>();
        var render = new GameObject("Render", typeof(RectTransform), typeof(RawImage));
        render.transform.SetParent(canvas.transform);

        var sceneNode = new GameObject("Scenes").transform;
        first = AddScene<SlowScene>(sceneNode);
        // At 0.04 s a frame, a length of 0.1 s lets the first scene run for about three frames
        // once it starts.
        first.Length = 0.1f;
        second = AddScene<Scene>(sceneNode);
        // A 4 by 4 all-red texture is used three times as a 25 fps clip, so the clip lasts 0.12 s,
        // or three 0.04 s frames. A red pixel in the video texture can only come from this clip.
        var red = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        red.SetPixels32(System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Repeat(new Color32(255, 0, 0, 255), 16)));
        second.Clip = new VideoClip(new[] { red, red, red }, 25f);

        var go = new GameObject("Demo");
        // The demo is switched on only after the root, so it starts with its scene node, canvas,
        // render image and material already set.
        go.SetActive(false);
        var demo = go.AddComponent<Demo>();
        demo.SceneNode = sceneNode;
        demo.Canvas = (RectTransform)canvas.transform;
        demo.Render = render.GetComponent<RawImage>();
        demo.VideoMaterial = new Material(Shader.Find("Unlit/Texture"));
        root.SetActive(true);
        go.SetActive(true);
        return demo;
    }

    /// <summary>
    /// The camera is child 0 of a scene, as AddScene placed it.
    /// </summary>
    static Transform CameraOf(Scene scene) => scene.transform.GetChild(0);

    [Fact]
    public void ScenesRunInOrderAfterLoadingThenTheShowQuits()
    {
        Demo demo = BuildDemo(out SlowScene first, out Scene second);
        // Two frames pass while the first scene is not ready. No scene may run yet, and the first
        // scene must still be inactive.
        Engine.Frame(0.04f);
        Engine.Frame(0.04f);
        Assert.Null(demo.GetScene());
        Assert.False(first.gameObject.activeSelf);

        first.Ready = true;
        Engine.Frame(0.04f);
        Assert.Same(first, demo.GetScene());
        // The first scene's screen is kept so the test can check later that it was destroyed.
        Transform firstScreen = CameraOf(first).GetChild(0);
        Assert.Equal("Camera_Screen", firstScreen.name);

        bool sawClipColour = false;
        // Fifty frames of 0.04 s give the show up to 2 s. The loop stops as soon as quit is asked.
        for (int i = 0; i < 50 && !Application.quitAsked; ++i)
        {
            Engine.Frame(0.04f);
            if (demo.GetScene() == second)
            {
                Assert.Equal(1, CameraOf(second).childCount);
                sawClipColour |= demo.GetVideoTexture2D().GetPixel(10, 10).r == 1f;
            }
        }
        // Uses the engine's Object equality, under which a destroyed object equals null;
        // Assert.Null would see a live reference.
        Assert.True(firstScreen == null);
        Assert.False(first.gameObject.activeSelf);
        Assert.True(sawClipColour);
        Assert.True(Application.quitAsked);
        Assert.Null(demo.GetScene());
        Assert.Equal(0, CameraOf(first).childCount + CameraOf(second).childCount);
    }

    [Fact]
    public void EscapeQuitsAtOnce()
    {
        BuildDemo(out _, out _);
        // Escape is held on the very first frame. GetKeyDown sees it as newly pressed, so quit
        // must be asked within that one frame.
        Input.held.Add(KeyCode.Escape);
        Engine.Frame(0.04f);
        Assert.True(Application.quitAsked);
    }
}
