using System;
using System.Collections.Concurrent;
using System.Threading;
using StandIn;

namespace Host
{
    /// <summary>
    /// The start: does the engine's part and no more. Registers the boot scene as build index 0 and
    /// the menu scene as build index 1, loads the boot scene and runs frames until the game quits,
    /// printing the screen whenever it changes (the log is printed by Debug as it is written). Standard input lines drive the input device (see README).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool fast = Array.IndexOf(args, "--fast") >= 0;
            var commands = new ConcurrentQueue<string>();
            var reader = new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    commands.Enqueue(line);
                }
            });
            reader.IsBackground = true;
            reader.Start();

            Engine.Reset();
            Engine.RegisterScene(GameConstants.LVL_LOADER, "Boot", () => BootScene.Build(true));
            // The menu scene, which the boot preloads on its first frame: empty, as the licence check
            // ends the run before it is activated.
            Engine.RegisterScene(GameConstants.LVL_MAINMENU, "MainMenu", () => { });
            Engine.LoadScene(GameConstants.LVL_LOADER);

            string screen = null;
            bool quitShown = false;
            while (true)
            {
                if (Engine.QuitRequested && !quitShown)
                {
                    quitShown = true;
                    Console.WriteLine("The game called Application.Quit.");
                }
                string now = ScreenReader.Read();
                if (now != screen)
                {
                    screen = now;
                    Console.WriteLine("--- screen ---");
                    Console.WriteLine(screen);
                    Console.WriteLine("--------------");
                }

                if (!Engine.Running)
                {
                    Console.WriteLine("The game asked to quit; the host exits.");
                    return 0;
                }

                string command;
                while (commands.TryDequeue(out command))
                {
                    if (!Apply(command))
                    {
                        Console.WriteLine("The host was told to exit.");
                        return 0;
                    }
                }

                Engine.Step(1);
                if (!fast)
                {
                    Thread.Sleep(16);
                }
            }
        }

        /// <summary>
        /// press ACTION | hold ACTION | release ACTION | axis ACTION VALUE | step N | exit
        /// </summary>
        static bool Apply(string command)
        {
            string[] words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }

            switch (words[0])
            {
                case "press": InputDevice.Press(words[1]); break;
                case "hold": InputDevice.Hold(words[1]); break;
                case "release": InputDevice.Release(words[1]); break;
                case "axis": InputDevice.SetAxis(words[1], float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture)); break;
                case "step": Engine.Step(int.Parse(words[1])); break;
                case "exit": return false;
                default: Console.WriteLine("unknown command: " + command); break;
            }
            return true;
        }
    }
}
