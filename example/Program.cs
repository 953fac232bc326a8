using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

// The start: does the engine's part. Builds the show from the assets folder (optional), then runs
// frames of 1/25 second, paced to real time, until the show asks to quit.
const float FrameTime = 1f / 25f;
Show show = Show.Build(args.Length > 0 ? args[0] : null);
var clock = Stopwatch.StartNew();
Scene current = null;
for (int frame = 1; !Application.quitAsked; ++frame)
{
    // A key typed in the terminal is held for one frame.
    Input.held.Clear();
    while (!Console.IsInputRedirected && Console.KeyAvailable)
        if (Enum.TryParse(Console.ReadKey(true).Key.ToString(), out KeyCode key))
            Input.held.Add(key);

    Engine.Frame(FrameTime);

    if (show.Demo.GetScene() != current && (current = show.Demo.GetScene()) != null)
        Console.WriteLine("scene " + current.name);
    if (frame % 25 == 0)
        Console.WriteLine(show.Status());
    Thread.Sleep(Math.Max(0, (int)(frame * FrameTime * 1000f - clock.ElapsedMilliseconds)));
}
Console.WriteLine("quit");
