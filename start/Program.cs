using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.StandIn;

namespace DRIVE.Start
{
    /// <summary>
    /// Starts the game as the player does, then runs frames and takes commands from standard
    /// input, one a line: "press &lt;path&gt;" presses the button at that object path,
    /// "wait &lt;seconds&gt;" runs that much game time, "quit" ends; so does the end of input.
    /// The game's log is the output.
    /// </summary>
    public static class Program
    {
        private const float SettleSeconds = 0.5f;

        public static int Main()
        {
            Boot.LoadBootScene();
            EngineLoop.RunSeconds(SettleSeconds);

            string line;
            while (!EngineLoop.HasQuit && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.Out.WriteLine($"> {line}");
                var space = line.IndexOf(' ');
                var command = space < 0 ? line : line.Substring(0, space);
                var argument = space < 0 ? "" : line.Substring(space + 1).Trim();
                switch (command)
                {
                    case "press":
                        if (!Boot.Press(argument, out var reason)) Console.Out.WriteLine($"> cannot press {argument}: {reason}");
                        EngineLoop.RunSeconds(SettleSeconds);
                        break;
                    case "wait":
                        EngineLoop.RunSeconds(float.Parse(argument, CultureInfo.InvariantCulture));
                        break;
                    case "quit":
                        Application.Quit();
                        break;
                    default:
                        Console.Out.WriteLine($"> unknown command: {command}");
                        break;
                }
            }

            if (!EngineLoop.HasQuit) Application.Quit();
            EngineLoop.Frame();
            Console.Out.WriteLine("> the game has ended");
            return 0;
        }
    }
}
