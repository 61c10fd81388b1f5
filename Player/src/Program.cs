// Player (the program that plays the engine's part): starts the first scene and runs
// frames in real time at the scripts' frame rate until the application quits, taking the lines of standard
// input (Touch.Usage) as they come; `wait` holds the following lines back.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace SolriVio.Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            FirstScene.Setup();

            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    lines.Add(line);
                }
            });
            reader.IsBackground = true;
            reader.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double frameStart = 0;
            double linesHeldUntil = 0;
            while (true)
            {
                string line;
                while (clock.Elapsed.TotalSeconds >= linesHeldUntil && lines.TryTake(out line))
                {
                    linesHeldUntil = clock.Elapsed.TotalSeconds + Touch.Execute(line, Console.Out);
                }
                FirstScene.RunFrame();
                EngineHost.SetMouseButton(0, false);
                if (EngineHost.QuitRequested)
                {
                    return;
                }
                frameStart += FirstScene.FrameTime;
                int sleep = (int)((frameStart - clock.Elapsed.TotalSeconds) * 1000);
                if (sleep > 0)
                {
                    Thread.Sleep(sleep);
                }
                else
                {
                    frameStart = clock.Elapsed.TotalSeconds;
                }
            }
        }
    }
}
