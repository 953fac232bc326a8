using System;
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Checks single parts of the show: the 16:9 canvas, a typed caption, the music levels and the
/// post-processing effects they drive, the filters, the two text readouts and the wheel's motion
/// amount. The first, fourth, fifth and sixth tests build their own objects after Engine.Reset. The
/// caption and music tests start a full show with Rig.RunTo, step it with Rig.Frames or
/// Engine.Frame, and read the results back from the components.
/// </summary>
public class PartsTests
{
    /// <summary>
    /// Worked cases: in 2000 by 500 the height limits the box, giving 500 × 16/9 = 888.889 wide
    /// with x = (2000 − 888.889)/2 = 555.556. In 1000 by 1000 the width limits it, giving 562.5
    /// high with y = −(1000 − 562.5)/2 = −218.75. The signs match an offset from the parent's
    /// top-left corner.
    /// </summary>
    [Theory]
    [InlineData(2000f, 500f, 888.889f, 500f, 555.556f, 0f)]
    [InlineData(1000f, 1000f, 1000f, 562.5f, 0f, -218.75f)]
    public void TheCanvasIsTheLargestCentredSixteenByNineBox(float parentWidth, float parentHeight, float width, float height, float x, float y)
    {
        Engine.Reset();
        var parent = (RectTransform)new GameObject("Screen", typeof(RectTransform)).transform;
        parent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, parentWidth);
        parent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, parentHeight);
        var canvas = new GameObject("Canvas", typeof(RectTransform));
        canvas.transform.SetParent(parent);
        canvas.AddComponent<Canvas169>();
        var rt = (RectTransform)canvas.transform;
        Assert.Equal(width, rt.rect.width, 2);
        Assert.Equal(height, rt.rect.height, 2);
        Assert.Equal(x, rt.anchoredPosition.x, 2);
        Assert.Equal(y, rt.anchoredPosition.y, 2);
    }

    [Fact]
    public void ACaptionTypesHoldsErasesAndGoes()
    {
        Show show = Rig.RunTo("ScreenParticles");
        TextManager.Get().ConsoleText("HELLO", 1f);
        // The new caption is the canvas's last child.
        var caption = show.Canvas.GetChild(show.Canvas.childCount - 1).GetComponent<ConsoleText>();
        Text[] texts = { caption.TextControl, caption.ShadowControl1, caption.ShadowControl2, caption.ShadowControl3, caption.ShadowControl4 };

        // The cursor's x must equal the typed length times half the font size, which is one
        // character width each, and all four shadows must show the same text as the main line.
        void At(int frames, string text, bool cursor)
        {
            Rig.Frames(frames, 0.05f);
            Assert.All(texts, t => Assert.Equal(text, t.text));
            Assert.Equal(text.Length * caption.TextControl.fontSize / 2f, caption.Cursor.anchoredPosition.x);
            Assert.Equal(cursor, caption.Cursor.gameObject.activeSelf);
        }
        // The steps add up, at 0.05 s a frame. At 0.25 s "HE" is typed. At 0.75 s "HELLO" is
        // complete with the cursor shown, and at 1.45 s the cursor is off. At 2.0 s the text is
        // erasing back to "HE". The caption still exists at 2.4 s and is gone by 2.55 s.
        At(5, "HE", false);
        At(10, "HELLO", true);
        At(14, "HELLO", false);
        At(11, "HE", true);
        Rig.Frames(8, 0.05f);
        // The engine's bool conversion of an Object is false once the object is destroyed.
        Assert.True(caption);
        Rig.Frames(3, 0.05f);
        Assert.False(caption);
    }

    [Fact]
    public void MusicLevelsFollowTheInputAndDriveTheRunningScenesEffects()
    {
        Show show = Rig.RunTo("Scene107");
        Music music = show.Music;
        PostProcessingProfile Profile(Scene scene) => scene.transform.GetChild(0).GetComponent<PostProcessingBehaviour>().profile;
        PostProcessingProfile profile = Profile(show.Scene("Scene107"));

        // A steady 0.02 input drives the lowpass level to 0.6 and the highpass level to 0. The bar
        // height is 40 × lowpass, grain is 0.5 × lowpass, and the vignette is on at 0.4.
        Rig.Play(music, 0.02f);
        Rig.Frames(200);
        Assert.Equal(0.6f, music.GetLowpass(), 3);
        Assert.Equal(0f, music.GetHighpass(), 3);
        Assert.Equal(music.GetLowpass() * 40f, music.LowpassTRS.rect.height);
        Assert.Equal(music.GetLowpass() * 0.5f, profile.grain.settings.intensity);
        Assert.True(profile.vignette.enabled);
        Assert.Equal(0.4f, profile.vignette.settings.intensity);

        // Input alternating between +0.02 and -0.02 drops the lowpass level to 0 and lifts the
        // highpass level to between 0.3 and 1. That level sets both the 20× bar and the chromatic
        // aberration.
        Rig.Play(music, 0.02f, -0.02f);
        Rig.Frames(200);
        Assert.Equal(0f, music.GetLowpass(), 3);
        Assert.InRange(music.GetHighpass(), 0.3f, 1f);
        Assert.Equal(music.GetHighpass() * 20f, music.HighpassTRS.rect.height);
        Assert.Equal(music.GetHighpass(), profile.chromaticAberration.settings.intensity);

        // A zero length ends Scene107, and frames continue until the show asks to quit. After
        // that, grain written into any particle scene's profile must survive three more frames
        // without being overwritten.
        show.Scene("Scene107").Length = 0f;
        while (!Application.quitAsked)
            Engine.Frame(0.04f);
        foreach (PostProcessingProfile p in show.Particles.Keys.Select(Profile))
            p.grain.settings = new GrainModel.Settings { intensity = 9f };
        Rig.Frames(3);
        Assert.All(show.Particles.Keys.Select(Profile), p => Assert.Equal(9f, p.grain.settings.intensity));
    }

    [Fact]
    public void RunawayFilterOutputResetsToZero()
    {
        // A filter whose output runs away returns 0 instead of the huge value.
        Assert.Equal(0f, new FilterLowpass().Compute(1e6f));
        Assert.Equal(0f, new FilterHighpass().Compute(100f));
    }

    [Fact]
    public void TheReadoutsShowTimeAndBits()
    {
        Engine.Reset();
        Text time = new GameObject("Time", typeof(Text), typeof(TimeStr)).GetComponent<Text>();
        Text bits = new GameObject("Bits", typeof(Text), typeof(RandomStr)).GetComponent<Text>();
        // A single 75.437 s frame gives 1 min, 15 s and 43 hundredths, shown as "01:15:43". The
        // bits are eight random 0s and 1s.
        Engine.Frame(75.437f);
        Assert.Equal("01:15:43", time.text);
        Assert.Matches("^[01]{8}$", bits.text);

        // A cleared string stays empty after 0.1 s but is refilled by 0.2 s, which bounds how
        // often the bits are redrawn.
        bits.text = "";
        Engine.Frame(0.1f);
        Assert.Equal("", bits.text);
        Engine.Frame(0.1f);
        Assert.Matches("^[01]{8}$", bits.text);
    }

    [Fact]
    public void TheWheelsMotionFollowsTheArrowsUpToAQuarter()
    {
        Engine.Reset();
        var go = new GameObject("Wheel", typeof(Rigidbody), typeof(MeshRenderer));
        var wheel = go.AddComponent<ExampleWheelController>();
        wheel.acceleration = 1f;
        wheel.motionVectorRenderer = go.GetComponent<MeshRenderer>();
        Input.held.Add(KeyCode.UpArrow);
        // With acceleration 1, holding the up arrow raises _MotionAmount to 0.1 after ten frames,
        // and it stops at 0.25.
        Rig.Frames(10);
        Assert.Equal(0.1f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"), 4);
        Rig.Frames(30);
        Assert.Equal(0.25f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"));

        Input.held.Clear();
        // The down arrow drives it to -0.25, so the cap holds in both directions.
        Input.held.Add(KeyCode.DownArrow);
        Rig.Frames(80);
        Assert.Equal(-0.25f, wheel.motionVectorRenderer.material.GetFloat("_MotionAmount"));

        // With no renderer, the frame must still run without throwing.
        wheel.motionVectorRenderer = null;
        Engine.Frame(0.04f);
    }
}
