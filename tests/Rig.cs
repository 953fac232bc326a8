using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;

/// <summary>Builds the show as the example does and steps it to one scene.</summary>
static class Rig
{
    public static Texture2D Solid(Color32 colour)
    {
        var texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
        texture.SetPixels32(Enumerable.Repeat(colour, 16).ToArray());
        return texture;
    }

    /// <summary>A 25 Hz clip repeating the pattern, one sample a frame of 1/25 s.</summary>
    public static void Play(Music music, params float[] pattern)
    {
        float[] samples = Enumerable.Range(0, 10000).Select(i => pattern[i % pattern.Length]).ToArray();
        music.Source.clip = AudioClip.Create("steady", samples.Length, 1, 25, false);
        music.Source.clip.SetData(samples, 0);
        music.Source.Play();
    }

    public static Scene Scene(this Show show, string name) => show.Particles.Keys.First(s => s.name == name);

    /// <summary>Every other scene ends at once; this one runs long, or plays a one-colour clip.</summary>
    public static Show RunTo(string name, Color32? video = null, int width = 64, int clipFrames = 2000)
    {
        Engine.Reset();
        Show show = Show.Build(null, width, width * 9 / 16, 0f);
        Scene scene = show.Scene(name);
        if (video is Color32 colour)
            scene.Clip = new VideoClip(Enumerable.Repeat(Solid(colour), clipFrames).ToArray(), 25f);
        else
            scene.Length = 1000f;
        do
            Engine.Frame(0.04f);
        while (show.Demo.GetScene() != scene);
        return show;
    }

    public static void Frames(int count, float deltaTime = 0.04f)
    {
        for (int i = 0; i < count; ++i)
            Engine.Frame(deltaTime);
    }

    public static ParticleSystem.Particle[] Live(ParticleSystem system)
    {
        var particles = new ParticleSystem.Particle[system.particleCount];
        system.GetParticles(particles);
        return particles;
    }
}
