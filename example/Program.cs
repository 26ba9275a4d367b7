// Stands in for the Unity player: loads the scene, runs the frame loop at 60 frames a second with the
// keys given on the command line, and prints what the screen shows and which sounds play.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args) => Run(args, Console.Out);

    /// <summary>Options: --wave N, --afk, --seed N; then steps, each SECONDS or SECONDS:KEY+KEY.</summary>
    public static void Run(string[] args, TextWriter output)
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        int wave = 0, seed = 1;
        bool afk = false;
        var steps = new List<string>();
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--afk") afk = true;
            else if (args[i] == "--wave") wave = int.Parse(args[++i]);
            else if (args[i] == "--seed") seed = int.Parse(args[++i]);
            else steps.Add(args[i]);
        }
        UnityEngine.Random.InitState(seed);
        Host.Load(() => Scene.Build(wave, afk));
        string shown = null;
        foreach (var step in steps)
        {
            var parts = step.Split(':');
            var keys = parts.Length > 1 ? parts[1].Split('+').Select(Enum.Parse<KeyCode>).ToArray() : new KeyCode[0];
            for (int frames = (int)Math.Round(float.Parse(parts[0]) * 60); frames > 0; frames--)
            {
                var t = $"t={Host.Now:F2}";
                Host.Frame(keys);
                var screen = $"[{Host.Textures.Count} hearts] " + string.Join(" | ", Host.Texts);
                if (screen != shown) output.WriteLine($"{t} {shown = screen}");
                foreach (var sound in Host.Sounds) output.WriteLine($"{t} sound {sound}");
                if (Host.Quit)
                {
                    output.WriteLine($"{t} quit");
                    return;
                }
            }
        }
    }
}
