/*
 * Test helper: a known settings file and camera frames made of white finger squares on black,
 * played through the camera stand-in (CAMERA_FRAMES) into a real FtirSurface. Camera pixels map
 * to screen pixels times Scale.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using Bespoke.MultiTouch.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bespoke.MultiTouch.MouseEmulation.Tests
{
    /// <summary>
    /// Writes the test settings file for the collection and puts the shipped one back afterwards.
    /// </summary>
    public sealed class TouchSurface : IDisposable
    {
        public const int Scale = 4;
        public const int FingerSize = 12;
        /// <summary>Blank frames before a gesture: the surface drops about 26 while it starts.</summary>
        private const int LeadFrames = 40;

        public static readonly string ConfigFile = Path.Combine(Configuration.BasePath, "Bespoke.MultiTouch.Framework.config");

        private const string TestConfiguration =
            "<surface calibrationTable=\"\" useLocalSurface=\"True\" performBackgroundFiltering=\"False\">" +
            "<video device=\"0\" frameRate=\"20\" width=\"160\" height=\"120\" />" +
            "<imaging rotateFlip=\"RotateNoneFlipNone\" binaryFilterThreshold=\"128\" minBlobWidth=\"4\" minBlobHeight=\"4\" memoryStreamSize=\"0\" verticalScale=\"4\" horizontalScale=\"4\" />" +
            "<mouseEmulator singlePointClickEnabled=\"True\" singlePointClickTimeThreshold=\"500\" clickDistanceThreshold=\"200\" scrollSpeedThreshold=\"0.025\" />" +
            "<gateway /><filteredPoints /></surface>";

        private static List<string> sFrameFolders = new List<string>();
        private string mShippedConfiguration;

        public TouchSurface()
        {
            mShippedConfiguration = File.ReadAllText(ConfigFile);
            Reset();
        }

        /// <summary>
        /// Writes the test settings and makes the next read take them.
        /// </summary>
        public static void Reset()
        {
            File.WriteAllText(ConfigFile, TestConfiguration);
            Configuration.Clear();
        }

        public void Dispose()
        {
            File.WriteAllText(ConfigFile, mShippedConfiguration);
            Configuration.Clear();
            // A stopped camera may still read one more frame, so the folders go last.
            Thread.Sleep(200);
            foreach (string folder in sFrameFolders)
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// A finger touching at camera pixel (x, y).
        /// </summary>
        public static Rectangle Finger(int x, int y)
        {
            return new Rectangle(x, y, FingerSize, FingerSize);
        }

        /// <summary>
        /// The screen pixel the surface reports as the centre of a finger.
        /// </summary>
        public static Point ScreenCenter(Rectangle finger)
        {
            return new Point(finger.X * Scale + finger.Width * Scale / 2, finger.Y * Scale + finger.Height * Scale / 2);
        }

        /// <summary>
        /// Writes blank lead frames, the gesture and blank trailing frames to a new folder and points
        /// the camera stand-in at it.
        /// </summary>
        public static string WriteFrames(IList<Rectangle[]> gesture)
        {
            string folder = Path.Combine(Path.GetTempPath(), "touch-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            sFrameFolders.Add(folder);
            List<Rectangle[]> frames = new List<Rectangle[]>();
            for (int count = 0; count < LeadFrames; count++)
            {
                frames.Add(new Rectangle[0]);
            }
            frames.AddRange(gesture);
            for (int count = 0; count < 6; count++)
            {
                frames.Add(new Rectangle[0]);
            }
            for (int index = 0; index < frames.Count; index++)
            {
                using (Bitmap bitmap = new Bitmap(160, 120, PixelFormat.Format24bppRgb))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.Black);
                    foreach (Rectangle finger in frames[index])
                    {
                        graphics.FillRectangle(Brushes.White, finger);
                    }
                    bitmap.Save(Path.Combine(folder, index.ToString("D4") + ".png"), ImageFormat.Png);
                }
            }
            Environment.SetEnvironmentVariable("CAMERA_FRAMES", folder);
            return folder;
        }

        /// <summary>
        /// Waits until the surface has raised the frames from the first touch to the end of the
        /// gesture plus two blank frames.
        /// </summary>
        public static ManualResetEvent GesturePlayed(FtirSurface surface, int gestureFrames)
        {
            ManualResetEvent played = new ManualResetEvent(false);
            int count = -1;
            surface.FtirFrameReceived += delegate(object sender, FtirFrameReceivedEventArgs e)
            {
                if (count < 0 && e.Frame.FtirPoints.Count > 0)
                {
                    count = 0;
                }
                if (count >= 0 && ++count >= gestureFrames + 2)
                {
                    played.Set();
                }
            };
            return played;
        }

        /// <summary>
        /// Plays a gesture through an FtirSurface into a MouseEmulator, started as MainForm starts
        /// them, and returns the input that reached the X display.
        /// </summary>
        public static List<XInput> Play(XDisplay display, IList<Rectangle[]> gesture)
        {
            WriteFrames(gesture);
            Configuration.Clear();
            FtirSurface surface = new FtirSurface();
            MouseEmulator mouseEmulator = new MouseEmulator(surface);
            ManualResetEvent played = GesturePlayed(surface, gesture.Count);
            surface.Start();
            mouseEmulator.Start();
            try
            {
                List<XInput> inputs = display.Collect(TimeSpan.FromSeconds(20), delegate { return played.WaitOne(0); });
                Assert.True(played.WaitOne(0), "the gesture was not played");
                inputs.AddRange(display.Collect(TimeSpan.FromMilliseconds(200), delegate { return false; }));
                return inputs;
            }
            finally
            {
                mouseEmulator.Stop();
                surface.Stop();
            }
        }
    }

    [CollectionDefinition("X display")]
    public class XDisplayCollection : ICollectionFixture<TouchSurface>
    {
    }
}
