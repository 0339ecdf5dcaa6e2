/*
 * Starts the stereoscopic chase camera example. With -frames N the game ends by itself after N
 * frames; the state of the camera and the walker is printed when it ends.
 */
using System;
using Bespoke.Common;

namespace StereoExample
{
    /// <summary>
    /// Entry point of the example.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the game.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            CommandLineParser commandLine = new CommandLineParser(args);
            int frameCount = (commandLine.ContainsKey("frames") ? Int32.Parse(commandLine["frames"]) : 0);
            using (StereoExampleGame game = new StereoExampleGame(frameCount))
            {
                game.Run();
                Console.WriteLine(game.Describe());
            }
        }
    }
}
