/*
 * The touch-surface component on the camera stand-in: the display-mode key cycles every mode and
 * the calibration key runs the four-point calibration from touches in the corners, after which
 * the surface reports points in screen coordinates.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Bespoke.Games.Framework.Input;
using Bespoke.MultiTouch.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Bespoke.Games.Framework.Tests
{
    /// <summary>
    /// The surface reads the camera frames that GameFixture writes, through the shared game and its
    /// keyboard component.
    /// </summary>
    [Collection("Game")]
    public class FtirSurfaceComponentTests
    {
        private readonly GameFixture mFixture;

        public FtirSurfaceComponentTests(GameFixture fixture)
        {
            mFixture = fixture;
        }

        /// <summary>
        /// Holds the key down for one update and then releases it for a second update, so each call
        /// counts as exactly one press and the next call starts again from a released key.
        /// </summary>
        private void Press(FtirSurfaceComponent surface, Keys key)
        {
            mFixture.Keyboard.SetState(new KeyboardState(key));
            surface.Update(GameFixture.Frame());
            mFixture.Keyboard.SetState(new KeyboardState());
            surface.Update(GameFixture.Frame());
        }

        /// <summary>
        /// Registers the surface with the game's components and starts it in ShowPointTracking, so
        /// both the mode-cycling and calibration tests begin from a known mode.
        /// </summary>
        private FtirSurfaceComponent Start()
        {
            FtirSurfaceComponent surface = new FtirSurfaceComponent(mFixture.Game);
            mFixture.Game.Components.Add(surface);
            surface.DisplayMode = FtirSurfaceComponent.DisplayModes.ShowPointTracking;
            return surface;
        }

        /// <summary>
        /// Removes the surface from the shared game before disposing it, so later tests do not keep
        /// updating a disposed component.
        /// </summary>
        private void Stop(FtirSurfaceComponent surface)
        {
            mFixture.Game.Components.Remove(surface);
            surface.Dispose();
        }

        [Fact]
        public void DisplayModeKey_CyclesThroughEveryMode()
        {
            FtirSurfaceComponent surface = Start();
            try
            {
                // Six presses are recorded; the sorted check below only passes if the enum has
                // exactly these six values, each seen once.
                var seen = new FtirSurfaceComponent.DisplayModes[6];
                for (int i = 0; i < seen.Length; i++)
                {
                    Press(surface, surface.DisplayModeToggleKey);
                    seen[i] = surface.DisplayMode;
                }

                Assert.Equal(Enum.GetValues(typeof(FtirSurfaceComponent.DisplayModes)).Cast<FtirSurfaceComponent.DisplayModes>(), seen.OrderBy(m => m));
                // The starting mode is ShowPointTracking, so the first press wraps around to
                // Normal and the sixth press comes back to the starting mode.
                Assert.Equal(FtirSurfaceComponent.DisplayModes.Normal, seen[0]);
                Assert.Equal(FtirSurfaceComponent.DisplayModes.ShowPointTracking, seen[5]);
            }
            finally
            {
                Stop(surface);
            }
        }

        [Fact]
        public void VideoMode_FreesTheTextureOfTheFrameBefore()
        {
            FtirSurfaceComponent surface = Start();
            try
            {
                // The current video texture lives only in the private field mVideoTexture, so the
                // test reads it through reflection.
                FieldInfo videoTexture = typeof(FtirSurfaceComponent).GetField("mVideoTexture", BindingFlags.NonPublic | BindingFlags.Instance);
                surface.DisplayMode = FtirSurfaceComponent.DisplayModes.ShowOriginalFrame;
                Stopwatch stopwatch = Stopwatch.StartNew();
                // Keeps updating, with a short sleep between updates, until the first video
                // texture appears or 20 seconds pass.
                while (videoTexture.GetValue(surface) == null && stopwatch.Elapsed < TimeSpan.FromSeconds(20))
                {
                    surface.Update(GameFixture.Frame());
                    Thread.Sleep(15);
                }
                Texture2D first = (Texture2D)videoTexture.GetValue(surface);

                // One more update in ShowOriginalFrame mode has to swap in a new texture and
                // dispose the previous one.
                surface.Update(GameFixture.Frame());

                Assert.NotSame(first, videoTexture.GetValue(surface));
                Assert.True(first.IsDisposed);
            }
            finally
            {
                Stop(surface);
            }
        }

        [Fact]
        public void ScaleConstructor_InGatewayModeListensToTheGateway()
        {
            // This setting belongs to the shared configuration, so the finally block puts it back
            // to true for the tests that follow.
            Configuration.Surface.UseLocalSurface = false;
            try
            {
                // The two float arguments go to the scaling constructor; the check is only that it
                // takes its UseLocalSurface value from the configuration.
                FtirSurfaceComponent surface = new FtirSurfaceComponent(mFixture.Game, 2.0f, 2.0f);
                Assert.False(surface.UseLocalSurface);
            }
            finally
            {
                Configuration.Surface.UseLocalSurface = true;
            }
        }

        [Fact]
        public void CalibrationKey_CalibratesFromFourCornerTouches()
        {
            // Lists the calibration files already in the working folder. A new file appearing
            // later shows that calibration has finished, and the finally block uses this list to
            // delete only the files this test created.
            string[] before = Directory.GetFiles(".", "*.calibration");
            FtirSurfaceComponent surface = Start();
            try
            {
                // Let the surface capture its background before calibrating.
                Thread.Sleep(3500);
                Press(surface, surface.CalibrationKey);

                Stopwatch stopwatch = Stopwatch.StartNew();
                int farthestX = 0;
                // The loop ends after 40 seconds or once any point reaches past x = 640. A point
                // can only reach past 640 in screen coordinates, because the camera frame is 640
                // wide.
                while (stopwatch.Elapsed < TimeSpan.FromSeconds(40) && farthestX <= 640)
                {
                    surface.Update(GameFixture.Frame());
                    // Points are only measured after a new calibration file appears, because
                    // before that they are still in camera coordinates.
                    if (Directory.GetFiles(".", "*.calibration").Length > before.Length)
                    {
                        foreach (FtirPoint point in surface.CurrentFtirPoints)
                        {
                            // Keeps the right edge that reaches farthest across all points seen
                            // after calibration.
                            farthestX = Math.Max(farthestX, point.Rectangle.Right);
                        }
                    }
                    Thread.Sleep(15);
                }

                // The camera is 640 pixels wide; once calibrated, a touch in the right-hand
                // corners lands near the right edge of the 800 pixel wide viewport.
                Assert.InRange(farthestX, 700, 800);
            }
            finally
            {
                Stop(surface);
                foreach (string file in Directory.GetFiles(".", "*.calibration").Except(before))
                {
                    File.Delete(file);
                }
            }
        }
    }
}
