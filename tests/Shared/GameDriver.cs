/*
 * Drives a game a frame at a time for the game tests (Simon, SurfaceCommand; both projects compile
 * this file). RunOneFrame reads no window events, so keys go straight into MonoGame's list of keys
 * down, and clicks are made with xdotool on the X display and handed to SDL before the frame.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameTests
{
    internal static class GameDriver
    {
        /// <summary>
        /// Holds a key down for one frame and runs one more frame with it up.
        /// </summary>
        public static void Press(Game game, Keys key)
        {
            // The game's platform makes the list when the game is created.
            List<Keys> keysDown = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            keysDown.Add(key);
            game.RunOneFrame();
            keysDown.Remove(key);
            game.RunOneFrame();
        }

        /// <summary>
        /// Presses the left mouse button at a point of the window for one frame and releases it
        /// for the next.
        /// </summary>
        public static void Click(Game game, int x, int y)
        {
            Rectangle window = game.Window.ClientBounds;
            Xdotool(String.Format("mousemove --sync {0} {1} mousedown 1", window.X + x, window.Y + y));
            // MonoGame reads the mouse only while SDL knows that the pointer is over the window.
            SDL_PumpEvents();
            game.RunOneFrame();
            Xdotool("mouseup 1");
            SDL_PumpEvents();
            game.RunOneFrame();
        }

        /// <summary>
        /// Runs frames until the condition holds (it is asked once a frame); false if it did not
        /// within the time.
        /// </summary>
        public static bool RunUntil(Game game, Func<bool> condition, double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                game.RunOneFrame();
            }
            return true;
        }

        [DllImport("libSDL2-2.0.so.0")]
        private static extern void SDL_PumpEvents();

        private static void Xdotool(string arguments)
        {
            using (Process process = Process.Start(new ProcessStartInfo("xdotool", arguments) { UseShellExecute = false }))
            {
                process.WaitForExit();
            }
        }
    }
}
