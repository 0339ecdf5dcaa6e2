/*
 * Runs one SurfaceCommandGame the way Program does, from the output folder, a frame at a time, so a
 * test can press keys, click the mouse (GameDriver) and touch: the camera stand-in plays frames made here, a dark background and then one
 * bright square per touch for each phase, at 320x240 scaled by 3.2 onto the 1024x768 window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Bespoke.Common;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Bespoke.Games.Framework.SceneLoading;
using Bespoke.MultiTouch.Framework;
using Bespoke.MultiTouch.SurfaceCommand;
using GameTests;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Color = System.Drawing.Color;

namespace SurfaceCommandTests
{
    /// <summary>
    /// Touches (window pixels) held for a number of camera frames.
    /// </summary>
    internal sealed class Phase
    {
        public int Frames;
        public Vector2[] Touches;

        public Phase(int frames, params Vector2[] touches)
        {
            Frames = frames;
            Touches = touches;
        }
    }

    internal sealed class SurfaceCommandRun : IDisposable
    {
        private const float Scale = 3.2f;
        // More than the surface skips and captures as its background while it starts.
        private const int BackgroundFrames = 70;

        public SurfaceCommandGame Game { get; }
        public DynamicActorGroup Selection { get; }
        public ICamera Camera { get; }

        public SurfaceCommandRun(params Phase[] phases)
        {
            Environment.SetEnvironmentVariable("CAMERA_FRAMES", MakeFrames(phases));
            Environment.CurrentDirectory = AppContext.BaseDirectory;
            SurfaceElement surface = Configuration.Surface;
            surface.Video.Width = 320;
            surface.Video.Height = 240;
            surface.Video.FrameRate = 30;
            surface.Imaging.HorizontalScale = Scale;
            surface.Imaging.VerticalScale = Scale;

            Game = new SurfaceCommandGame();
            Game.RunOneFrame();
            Selection = Game.Components.OfType<DynamicActorGroup>().Single();
            Camera = (ICamera)Game.Services.GetService(typeof(ICamera));
        }

        public GameScreen[] Screens
        {
            get { return Game.Components.OfType<ScreenManager>().Single().Screens; }
        }

        /// <summary>
        /// The number of touches the surface sees now.
        /// </summary>
        public int Touches
        {
            get { return ((FtirSurfaceComponent)Game.Services.GetService(typeof(FtirSurfaceComponent))).CurrentFtirPoints.Count; }
        }

        public DynamicActor Unit(string name)
        {
            return SceneManager.DynamicActors.Cast<DynamicActor>().Single(actor => actor.Name == name);
        }

        /// <summary>
        /// Where a point of the world shows in the window, seen from the scene file's camera (the
        /// frames are made before the game runs).
        /// </summary>
        public static Vector2 ScreenOf(Vector3 world)
        {
            CameraElement camera = SceneElement.Load(Path.Combine(AppContext.BaseDirectory, GameplayScreen.SceneFile)).Camera;
            Matrix view = Matrix.CreateLookAt(camera.Position, camera.Position + camera.Direction, camera.Orientation);
            Matrix projection = Matrix.CreatePerspectiveFieldOfView(camera.FOV, camera.AspectRatio, camera.NearPlaneDistance, camera.FarPlaneDistance);
            Vector3 screen = new Viewport(0, 0, 1024, 768).Project(world, projection, view, Matrix.Identity);
            return new Vector2(screen.X, screen.Y);
        }

        /// <summary>
        /// Where a unit of the scene file stands, in the window.
        /// </summary>
        public static Vector2 ScreenOf(string unit)
        {
            XmlDocument scene = new XmlDocument();
            scene.Load(Path.Combine(AppContext.BaseDirectory, GameplayScreen.SceneFile));
            return ScreenOf(XmlHelper.GetAttribute<Vector3>(scene.SelectSingleNode("//dynamicActor[@name='" + unit + "']"), "position"));
        }

        /// <summary>
        /// The centre of a mode button (they are laid out along the bottom of the window).
        /// </summary>
        public static Vector2 ButtonCentre(int index)
        {
            return new Vector2(index * 160 + 75, 768 - 150 + 50);
        }

        public void Press(Keys key)
        {
            GameDriver.Press(Game, key);
        }

        public void Click(Vector2 point)
        {
            GameDriver.Click(Game, (int)point.X, (int)point.Y);
        }

        /// <summary>
        /// Runs frames until the condition holds (it is asked once a frame); false if it did not
        /// within the time.
        /// </summary>
        public bool RunUntil(Func<bool> condition, double seconds)
        {
            return GameDriver.RunUntil(Game, condition, seconds);
        }

        /// <summary>
        /// SceneManager keeps its content, and the graphics device service it loads it with, for
        /// the process's life (a program runs one game); the next test's game must load its own.
        /// </summary>
        public void Dispose()
        {
            Game.Dispose();
            SceneManager.Shutdown();
            FieldInfo services = typeof(ServiceContainer).GetField("mServices", BindingFlags.NonPublic | BindingFlags.Instance);
            ((Dictionary<Type, object>)services.GetValue(SceneManager.Services)).Remove(typeof(IGraphicsDeviceService));
        }

        /// <summary>
        /// Writes the background frames, the phases, and a long dark tail (the stand-in plays the
        /// folder again from the start after its last file).
        /// </summary>
        private static string MakeFrames(Phase[] phases)
        {
            string folder = Path.Combine(Path.GetTempPath(), "surfacecommand-tests-" + Environment.ProcessId, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            List<Phase> all = new List<Phase>();
            all.Add(new Phase(BackgroundFrames));
            all.AddRange(phases);
            all.Add(new Phase(900));
            int index = 0;
            foreach (Phase phase in all)
            {
                string first = Path.Combine(folder, String.Format("{0:D4}.png", index++));
                using (Bitmap frame = new Bitmap(320, 240, PixelFormat.Format24bppRgb))
                using (Graphics graphics = Graphics.FromImage(frame))
                {
                    graphics.Clear(Color.FromArgb(15, 15, 15));
                    foreach (Vector2 touch in phase.Touches)
                    {
                        graphics.FillRectangle(Brushes.White, (int)(touch.X / Scale) - 4, (int)(touch.Y / Scale) - 4, 8, 8);
                    }
                    frame.Save(first, ImageFormat.Png);
                }
                for (int copy = 1; copy < phase.Frames; copy++)
                {
                    File.Copy(first, Path.Combine(folder, String.Format("{0:D4}.png", index++)));
                }
            }
            return folder;
        }
    }
}
