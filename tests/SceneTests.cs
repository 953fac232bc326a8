/*
 * Drives single scenes of the show through Rig and checks what each one puts on screen while it is
 * current. Each test first calls Rig.RunTo, which resets the engine and steps 0.04 s frames until
 * the named scene is current. It then advances more frames with Rig.Frames or Engine.Frame and
 * inspects particles, captions, transforms or components. Engine state is global, so each test
 * relies on RunTo's reset before building its own show. Times in the tests are counts of these
 * fixed frames, 25 to the second, except where a test steps 0.1 s frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

public class SceneTests
{
    /// <summary>
    /// Solid clip colour that the video tests expect to find unchanged on particles.
    /// </summary>
    static readonly Color32 Grey = new Color32(128, 128, 128, 255);

    [Theory]
    [InlineData("Scene107")]
    [InlineData("Scene114")]
    [InlineData("ScreenParticles")]
    public void ASceneWithAClipPlaysItIntoTheVideoTextureWhileItRuns(string name)
    {
        // Ten frames at 25 fps make a 0.4 s clip, which runs out before the 0.48 s covered by the
        // twelve frames below, so the scene has ended by the last checks.
        Show show = Rig.RunTo(name, Grey, clipFrames: 10);
        var player = show.Demo.GetComponent<VideoPlayer>();
        // The demo's own VideoPlayer is the one the scene reports, and it renders into the demo's
        // shared video texture.
        Assert.Same(show.Scene(name).GetPlayer(), player);
        Assert.Same(show.Demo.GetVideoTexture(), player.targetTexture);
        Rig.Frames(12);
        Assert.NotSame(show.Scene(name), show.Demo.GetScene());
        // Once the clip has finished and the scene is left, the player component is gone from the
        // demo.
        Assert.Null(show.Demo.GetComponent<VideoPlayer>());
    }

    [Theory]
    [InlineData("ScreenParticles", false, 10f)]
    [InlineData("Scene104", true, 60f)]
    [InlineData("Scene107", false, 40f)]
    [InlineData("Scene111", true, 40f)]
    [InlineData("Scene114", true, 40f)]
    [InlineData("Scene118", true, 80f)]
    [InlineData("Scene120", false, 40f)]
    [InlineData("Scene122", false, 4f)]
    public void VideoParticlesTakeTheVideosColours(string name, bool velocityFromColour, float maxSize)
    {
        // The default 2000-frame clip lasts 80 s, so the scene is still running after the twelve
        // frames below.
        Show show = Rig.RunTo(name, Grey);
        Rig.Frames(12);
        // Only the first particle system registered for the scene is checked.
        ParticleSystem.Particle[] particles = Rig.Live(show.Particles[show.Scene(name)][0]);
        Assert.NotEmpty(particles);
        Assert.All(particles, p => Assert.Equal(Grey, p.startColor));
        // An absolute velocity sum under 4 counts as slow. Scenes marked true must keep every
        // particle under it, and the others must have at least one faster particle, since the
        // result of All is compared for equality.
        Assert.Equal(velocityFromColour, particles.All(p => Math.Abs(p.velocity.x) + Math.Abs(p.velocity.y) + Math.Abs(p.velocity.z) < 4f));
        Assert.All(particles, p => Assert.InRange(p.startSize, 0f, maxSize));
    }

    [Theory]
    [InlineData("Title", "2018")]
    [InlineData("Scene104", "In the physical sciences, a particle is a small localized object.")]
    [InlineData("Scene107", "code, music, video capture : alvenex")]
    [InlineData("Scene111", "A random sequence of events has no order.")]
    [InlineData("Scene114", "A wheel is a circular block of a hard and durable material.")]
    [InlineData("Scene118", "It is the result of blurring an image by a Gaussian function.")]
    public void TheCaptionComesOnceJustAfterFourSeconds(string name, string caption)
    {
        // No clip is given, so the scene gets Length 1000 and cannot end before its caption has
        // fully appeared.
        Show show = Rig.RunTo(name);
        // 99 frames are 3.96 s, still before the four-second mark; three more frames reach 4.08 s.
        Rig.Frames(99);
        Assert.Empty(show.Captions());
        Rig.Frames(3);
        Assert.Single(show.Captions());
        // Allows 2.5 frames (0.1 s) per character plus two frames before expecting the whole text,
        // e.g. 12 frames for "2018"; Single also checks that no second caption has appeared.
        Rig.Frames(caption.Length * 5 / 2 + 2);
        Assert.Equal(caption, Assert.Single(show.Captions()));
    }

    [Theory]
    [InlineData("Scene104", 5f)]
    [InlineData("Scene111", 10f)]
    public void TheTextScrollsUp(string name, float speed)
    {
        Show show = Rig.RunTo(name);
        // Scene104 and Scene111 each have their own Text field, so the transform is fetched
        // through whichever type the scene is.
        Transform text = show.Scene(name) is Scene104 scene104 ? scene104.Text : ((Scene111)show.Scene(name)).Text;
        Rig.Frames(25);
        // 25 frames make one second, so the height reached must equal the speed per second, to
        // three decimals.
        Assert.Equal(speed, text.position.y, 3);
    }

    [Theory]
    [InlineData("Title")]
    [InlineData("Logo")]
    [InlineData("Scene114")]
    [InlineData("ScreenParticles")]
    public void TheBitsAreMirrored(string name)
    {
        Show show = Rig.RunTo(name);
        // The scene's TextMeshPro child must copy the show-wide BitsText, checked after every one
        // of ten frames rather than once.
        var mirror = show.Scene(name).GetComponentInChildren<TextMeshPro>();
        for (int i = 0; i < 10; ++i)
        {
            Engine.Frame(0.04f);
            Assert.Equal(show.BitsText.text, mirror.text);
        }
    }

    [Fact]
    public void TheWheelTurnsWithTheMusicAndShedsItsOpaqueBorder()
    {
        Show show = Rig.RunTo("Scene114");
        var scene = (Scene114)show.Scene("Scene114");
        // A constant 0.02 signal keeps the music levels read below steady.
        Rig.Play(show.Music, 0.02f);
        // A wheel texture with alpha 127 must shed no particles; only the alpha 130 texture set
        // below makes it shed.
        scene.WheelTex = Rig.Solid(new Color32(255, 255, 255, 127));
        Rig.Frames(20);
        Assert.True(scene.Wheel.gameObject.activeSelf);
        Assert.Equal(0, scene.WheelPart.particleCount);

        // Rotation about z in degrees for a z-only quaternion, where a turn of θ gives z =
        // sin(θ/2) and w = cos(θ/2).
        float Angle() => 2f * MathF.Atan2(scene.Wheel.localRotation.z, scene.Wheel.localRotation.w) * Mathf.Rad2Deg;
        float before = Angle();
        scene.WheelTex = Rig.Solid(new Color32(255, 255, 255, 130));
        Engine.Frame(0.04f);
        // One 0.04 s frame must turn the wheel by 20 times the low-pass level, e.g. 2 degrees at
        // 0.1; the difference is compared modulo 360.
        Assert.Equal(show.Music.GetLowpass() * 20f, UnityHelpers.Modulo(Angle() - before, 360f), 2);
        Assert.NotEmpty(Rig.Live(scene.WheelPart));
        // Shed border particles are black at 0.7 alpha, whatever colour the texture has.
        Assert.All(Rig.Live(scene.WheelPart), p => Assert.Equal((Color32)new Color(0f, 0f, 0f, 0.7f), p.startColor));

        // Zeroing Length ends the scene; two frames later the wheel must be hidden.
        scene.Length = 0f;
        Rig.Frames(2);
        Assert.False(scene.Wheel.gameObject.activeSelf);
    }

    [Fact]
    public void TheTorusShowsTheVideo()
    {
        Show show = Rig.RunTo("Scene118");
        // One frame after the scene becomes current, the torus material must use the demo's video
        // Texture2D.
        Engine.Frame(0.04f);
        Assert.Same(show.Demo.GetVideoTexture2D(), ((Scene118)show.Scene("Scene118")).Torus.GetComponent<Renderer>().material.mainTexture);
    }

    [Fact]
    public void GreetingsComeEveryTwoAndAHalfSecondsAndTheCubeShedsAfterFive()
    {
        var green = new Color32(0, 255, 0, 255);
        // The 80 s green clip outlasts the 60 s stepped below, so the scene keeps running
        // throughout.
        Show show = Rig.RunTo("Scene120", green);
        var scene = (Scene120)show.Scene("Scene120");
        var greetings = new Dictionary<ConsoleText, string>();
        // 600 frames of 0.1 s cover 60 s, and 22 greetings 2.5 s apart need 55 s.
        for (int frame = 1; frame <= 600; ++frame)
        {
            Engine.Frame(0.1f);
            // Before frame 50, that is 5 s, the cube must not have shed any particles.
            if (frame < 50)
                Assert.Equal(0, scene.CubePart.particleCount);
            for (int i = 0; i < show.Canvas.childCount; ++i)
                if (show.Canvas.GetChild(i).GetComponent<ConsoleText>() is ConsoleText text && text.TextControl.text.Length > greetings.GetValueOrDefault(text, "").Length)
                    greetings[text] = text.TextControl.text;
        }
        // Twenty-two distinct text objects must have shown a greeting.
        Assert.Equal(22, greetings.Count);
        Assert.Equal("BLASPHEMY", greetings.Values.First());
        Assert.Equal("LIMP NINJA", greetings.Values.Last());
        Assert.All(greetings.Values, g => Assert.Equal(g.ToUpperInvariant(), g));
        Assert.NotEmpty(Rig.Live(scene.CubePart));
        Assert.All(Rig.Live(scene.CubePart), p => Assert.Equal(green, p.startColor));
    }

    [Theory]
    [InlineData(960, 480f)]
    [InlineData(2560, 960f)]
    public void TheOverlayIsScaledOnlyOnNarrowScreensAndShownWhileTheSceneRuns(int width, float overlayWidth)
    {
        // Screen height is width * 9 / 16, so 540 for 960 and 1440 for 2560.
        Show show = Rig.RunTo("ScreenParticles", width: width);
        var scene = (ScreenParticles)show.Scene("ScreenParticles");
        Engine.Frame(0.04f);
        var overlay = (RectTransform)scene.CC2018.transform;
        Assert.True(scene.CC2018.activeSelf);
        // On the 960-wide screen the overlay is 480, half the width; at 2560 it stays at 960. Its
        // height is a quarter of its width either way.
        Assert.Equal(overlayWidth, overlay.rect.width, 3);
        Assert.Equal(overlayWidth / 4f, overlay.rect.height, 3);
        scene.Length = 0f;
        Rig.Frames(2);
        // The overlay is switched off once the scene has ended.
        Assert.False(scene.CC2018.activeSelf);
    }

    [Fact]
    public void TheTitleDoublesTheVideoWhereTheMaskIsRed()
    {
        // Video colour is (64, 32, 16). A mask red of 130 must double it to (128, 64, 32), while
        // 127 must leave it as it is.
        Show show = Rig.RunTo("Title", new Color32(64, 32, 16, 255));
        var title = (Title)show.Scene("Title");
        title.Tex = Rig.Solid(new Color32(130, 0, 0, 255));
        Rig.Frames(12);
        Assert.All(Rig.Live(title.Part), p => Assert.Equal(new Color32(128, 64, 32, 255), p.startColor));
        title.Tex = Rig.Solid(new Color32(127, 0, 0, 255));
        Rig.Frames(10);
        Assert.All(Rig.Live(title.Part), p => Assert.Equal(new Color32(64, 32, 16, 255), p.startColor));
    }

    [Fact]
    public void TheLogoTakesTheImagesColours()
    {
        Show show = Rig.RunTo("Logo");
        var logo = (Logo)show.Scene("Logo");
        // The logo image is one solid colour, so every particle must carry exactly that colour.
        logo.LogoTex = Rig.Solid(new Color32(10, 20, 30, 255));
        Rig.Frames(10);
        Assert.NotEmpty(Rig.Live(logo.Part));
        Assert.All(Rig.Live(logo.Part), p => Assert.Equal(new Color32(10, 20, 30, 255), p.startColor));
    }

    [Fact]
    public void TheCreditsFadeWithTheMusic()
    {
        Show show = Rig.RunTo("Credits");
        var credits = (Credits)show.Scene("Credits");
        // A constant 0.01 signal must bring the low-pass level into 0.2 to 0.4 after 20 frames,
        // and the credits material alpha must equal that level exactly.
        Rig.Play(show.Music, 0.01f);
        Rig.Frames(20);
        Assert.Same(credits.CreditsTex, credits.RenderTex.texture);
        Assert.Equal(show.Music.GetLowpass(), credits.RenderTex.material.GetColor("_Color").a);
        Assert.InRange(show.Music.GetLowpass(), 0.2f, 0.4f);
    }
}
