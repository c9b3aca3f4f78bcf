using System;
using UnityEngine;

namespace Host
{
    // The start: builds the scenes, loads the splash and reads a player's commands from standard input.
    public static class Program
    {
        public static int Main(string[] args)
        {
            var player = new Player();
            Scenes.Register();
            player.Start();
            string line;
            while (!EngineRuntime.HasQuit && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                try
                {
                    var output = player.Run(line);
                    if (!string.IsNullOrEmpty(output)) Console.Write(output);
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + (e.InnerException ?? e).Message);
                }
            }
            if (!EngineRuntime.HasQuit) EngineRuntime.Quit();
            return 0;
        }
    }
}
