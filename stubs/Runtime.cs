// Stand-in for Unity: time, input, screen, log and the small enums that the show's scripts use.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        internal static double elapsed;
        public static float time => (float)elapsed;
    }

    public static class Random
    {
        static readonly System.Random _Random = new System.Random();
        /// <summary>
        /// Never 1 here; Unity's Random.value can return 1.
        /// </summary>
        public static float value => _Random.NextSingle();
    }

    public enum KeyCode { Escape, UpArrow, DownArrow }

    public static class Input
    {
        /// <summary>Host only: the keys held this frame.</summary>
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static HashSet<KeyCode> _HeldBefore = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        /// <summary>True on the first frame the key is held.</summary>
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !_HeldBefore.Contains(key);
        internal static void EndFrame() => _HeldBefore = new HashSet<KeyCode>(held);
    }

    public static class Application
    {
        /// <summary>Host only: whether Quit was asked.</summary>
        public static bool quitAsked { get; internal set; }
        public static string dataPath => Environment.CurrentDirectory + "/Assets";
        public static void Quit() => quitAsked = true;
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;

        /// <summary>
        /// fullscreen is ignored here.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
    }

    public enum HideFlags { DontSave = 52 }
    public enum ForceMode { VelocityChange = 2 }
    public enum TextureFormat { RGBA32 = 4 }
    public enum RenderTextureFormat { ARGB32 }

    public abstract class PropertyAttribute : Attribute
    {
    }
}
