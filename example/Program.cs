using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: builds the scene, runs 60 frames a second and applies one typed command from
/// standard input between two frames. `quit`, Escape or the end of the input stops it.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scene scene = Scene.Build(args.Contains("--touch"));
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.Add("quit");
        }) { IsBackground = true }.Start();
        Stopwatch clock = Stopwatch.StartNew();
        for (long frame = 1; !Engine.quitRequested; frame++)
        {
            string line;
            if (scene.waitFrames > 0)
                scene.waitFrames--;
            else if (lines.TryTake(out line))
            {
                try { Console.Write(scene.Command(line)); }
                catch (Exception e) { Console.WriteLine("cannot do \"" + line + "\": " + (e.InnerException ?? e).Message); }
            }
            if (Engine.quitRequested)
                break;
            Engine.RunFrame();
            long ahead = frame * 1000 / 60 - clock.ElapsedMilliseconds;
            if (ahead > 0)
                Thread.Sleep((int)ahead);
        }
    }
}
