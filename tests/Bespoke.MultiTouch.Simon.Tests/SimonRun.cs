/*
 * Runs one SimonGame the way Program does, from the output folder, but a frame at a time so a
 * test can press keys, click the mouse (GameDriver) and look between frames. The
 * camera stand-in plays a blank frame, so nothing touches. The clicks Simon cancels are recorded:
 * they are its own demonstration steps (and any press made during its turn).
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.UI;
using Bespoke.MultiTouch.Simon;
using GameTests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace SimonTests
{
    internal sealed class SimonRun : IDisposable
    {
        private readonly List<IGameComponent> mComponents;
        private double mClock;

        public SimonGame Game { get; }
        public Simon Simon { get; }
        public List<Lense> Lenses { get; }
        public List<Lense> Shown { get; } = new List<Lense>();
        public List<double> ShownAt { get; } = new List<double>();

        public SimonRun()
        {
            Environment.SetEnvironmentVariable("CAMERA_FRAMES", BlankFrames());
            Environment.CurrentDirectory = AppContext.BaseDirectory;

            Game = new SimonGame();
            Game.RunOneFrame();

            mComponents = Game.Components.ToList();
            Simon = Game.Components.OfType<Simon>().Single();
            Lenses = ((Dictionary<string, Lense>)typeof(Simon).GetField("mLenses", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Simon)).Values.ToList();
            foreach (Lense lense in Lenses)
            {
                lense.PreviewClick += (sender, e) =>
                {
                    if (e.Cancel)
                    {
                        Shown.Add((Lense)sender);
                        ShownAt.Add(mClock);
                    }
                };
            }
        }

        public GameScreen[] Screens
        {
            get { return Game.Components.OfType<ScreenManager>().Single().Screens; }
        }

        public void Press(Keys key)
        {
            GameDriver.Press(Game, key);
        }

        public void Click(Lense lense)
        {
            GameDriver.Click(Game, lense.Position.X + lense.Width / 2, lense.Position.Y + lense.Height / 2);
        }

        /// <summary>
        /// Runs frames until the condition holds; false if it did not within the time.
        /// </summary>
        public bool RunUntil(Func<bool> condition, double seconds)
        {
            return GameDriver.RunUntil(Game, condition, seconds);
        }

        /// <summary>
        /// Updates Simon alone on made-up time, in tenths of a second.
        /// </summary>
        public void Advance(double seconds)
        {
            for (int tenth = 0; tenth < Math.Round(seconds * 10); tenth++)
            {
                mClock += 0.1;
                Simon.Update(new GameTime(TimeSpan.FromSeconds(mClock), TimeSpan.FromSeconds(0.1)));
            }
        }

        /// <summary>
        /// Advances until Simon has shown the round of the given length; returns its steps.
        /// </summary>
        public List<Lense> WatchRound(int length)
        {
            Shown.Clear();
            ShownAt.Clear();
            for (int tenth = 0; Shown.Count < length && tenth < 600; tenth++)
            {
                Advance(0.1);
            }
            return new List<Lense>(Shown);
        }

        public double Clock
        {
            get { return mClock; }
        }

        public void Dispose()
        {
            Game.Dispose();
            // Components the game removed on exit are not disposed with it; their finalizers would
            // unload screens of a game that is gone.
            foreach (IGameComponent component in mComponents)
            {
                GC.SuppressFinalize(component);
            }
        }

        /// <summary>
        /// A folder holding one black camera frame, written once per test run.
        /// </summary>
        private static string BlankFrames()
        {
            string folder = Path.Combine(Path.GetTempPath(), "simon-tests-frames-" + Environment.ProcessId);
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
                using (Bitmap frame = new Bitmap(640, 480))
                {
                    frame.Save(Path.Combine(folder, "0000.png"));
                }
            }
            return folder;
        }
    }
}
