/*
 * Runs the whole show from assets written to a temporary folder and checks that every scene plays
 * in order, each once, before the application asks to quit. A loop of at most 1000 frames of 0.04
 * s (40 s) records each change of scene. It also raises flags for a visible caption, Scene122's
 * clip colour and both music levels being positive, all asserted afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NAudio.Wave;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

public class ShowTests
{
    [Fact]
    public void TheShowPlaysEverySceneOnceThenQuits()
    {
        string assets = Directory.CreateTempSubdirectory().FullName;
        string video = Directory.CreateDirectory(Path.Combine(assets, "video", "Scene122")).FullName;
        // One 4×4 frame: 16 pixels of opaque green as RGBA bytes, written out as 15 PNGs for
        // Scene122.
        byte[] green = Enumerable.Range(0, 16).SelectMany(_ => new byte[] { 0, 255, 0, 255 }).ToArray();
        for (int i = 0; i < 15; ++i)
            using (FileStream file = File.Create(Path.Combine(video, $"{i:00}.png")))
                new ImageWriter().WritePng(green, 4, 4, ColorComponents.RedGreenBlueAlpha, file);
        // Ten seconds of a 44.1 kHz mono sine at amplitude 0.5, so both the low-pass and high-pass
        // levels can rise above zero.
        using (var wav = new WaveFileWriter(Path.Combine(assets, "music.wav"), WaveFormat.CreateIeeeFloatWaveFormat(44100, 1)))
            for (int i = 0; i < 44100 * 10; ++i)
                wav.WriteSample(0.5f * MathF.Sin(i * 0.3f));

        Engine.Reset();
        Show show = Show.Build(assets, 64, 36, 0.2f);
        var seen = new List<string>();
        bool caption = false, clipColour = false, levels = false;
        for (int i = 0; i < 1000 && !Application.quitAsked; ++i)
        {
            Engine.Frame(0.04f);
            string scene = show.Demo.GetScene()?.name;
            // A name is added only when it differs from the last one, so a scene shown again later
            // would appear twice and fail the order check.
            if (scene != null && scene != seen.LastOrDefault())
                seen.Add(scene);
            caption |= show.Captions().Any(text => text.Length > 0);
            clipColour |= scene == "Scene122" && show.Status().Contains("colour=0.00,1.00,0.00");
            levels |= show.Music.GetLowpass() > 0f && show.Music.GetHighpass() > 0f;
        }

        Assert.Equal(Show.SceneNames, seen);
        Assert.True(Application.quitAsked);
        Assert.Null(show.Demo.GetScene());
        Assert.True(caption);
        Assert.True(clipColour);
        Assert.True(levels);
    }
}
