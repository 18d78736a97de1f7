using System;
using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Plays Unity's part for the game: builds the scene, runs the installer and the frames, and reads the
    /// player's commands from standard input (wait, swipe, tap, click, send, java, network, pause, resume, quit, screen, windows,
    /// inspect). `--platform Android` starts it as Android, `--screen 768x1024` on a screen of that size (an iPad's).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var platform = args.SkipWhile(a => a != "--platform").Skip(1).FirstOrDefault();
            if (platform != null)
                Application.platform = (RuntimePlatform)Enum.Parse(typeof(RuntimePlatform), platform, true);
            var screen = args.SkipWhile(a => a != "--screen").Skip(1).FirstOrDefault()?.Split('x');
            if (screen != null)
            {
                Scene.ScreenWidth = int.Parse(screen[0]);
                Scene.ScreenHeight = int.Parse(screen[1]);
            }

            Scene.Load();
            var player = new Player { Realtime = true };
            player.Frames(1);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!player.Run(line)) return 0;
            }
            Engine.Quit();
            return 0;
        }
    }
}
