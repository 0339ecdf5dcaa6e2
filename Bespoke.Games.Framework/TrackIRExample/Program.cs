/*
 * Starts the head tracking example. With -frames N the game ends by itself after N frames.
 */
using System;
using Bespoke.Common;

namespace TrackIRExample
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
            using (TrackIRCameraGame game = new TrackIRCameraGame(frameCount))
            {
                game.Run();
            }
        }
    }
}
