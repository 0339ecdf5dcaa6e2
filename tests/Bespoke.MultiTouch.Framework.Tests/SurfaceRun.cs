/*
 * Runs an FtirSurface, as HelloWorld does, on frames made here: the camera stand-in plays them
 * from a folder. Each frame carries its number in the blue channel of pixel (0, 0) (too dark to
 * be a blob), so every FtirFrameReceived can be matched to the frame it came from. The first
 * frames are background frames for the surface's start-up background capture.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using Bespoke.MultiTouch.Framework;

namespace MultiTouchTests
{
    /// <summary>
    /// What one FtirFrameReceived carried.
    /// </summary>
    public class FrameRecord
    {
        public int Index;
        public Rectangle[] BlobRectangles;
        public Rectangle[] CalibratedBlobRectangles;
        public List<FtirPoint> Points;
    }

    public static class SurfaceRun
    {
        public const int Width = 160;
        public const int Height = 120;
        public const int FrameRate = 30;
        // More than the surface skips and captures while it starts (one second, then five frames).
        public const int BackgroundFrames = 2 * FrameRate + 10;
        public static readonly Rectangle StaticSpot = new Rectangle(130, 10, 10, 10);
        /// <summary>Lights of the background frames: frame N shows light N % 3 only.</summary>
        public static readonly Rectangle[] Lights = { new Rectangle(130, 40, 10, 10), new Rectangle(130, 60, 10, 10), new Rectangle(130, 80, 10, 10) };

        /// <summary>
        /// Plays the background frames (dark, with a bright static spot and one of the lights) and
        /// then one frame per entry of testFrames (the bright squares to draw); returns the records
        /// of the test frames. A surface that is passed in is started (again) instead of a new one.
        /// </summary>
        public static List<FrameRecord> Run(string name, IList<Rectangle[]> testFrames, Action<SurfaceElement> configure = null, FtirSurface ftirSurface = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), "Bespoke.MultiTouch.Framework.Tests", name);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            Directory.CreateDirectory(folder);
            List<Rectangle[]> frames = Enumerable.Repeat(new Rectangle[0], BackgroundFrames).Concat(testFrames).ToList();
            for (int index = 0; index < frames.Count; index++)
            {
                using (Bitmap frame = MakeFrame(index, frames[index]))
                {
                    frame.Save(Path.Combine(folder, String.Format("frame{0:D3}.png", index)), ImageFormat.Png);
                }
            }

            Environment.SetEnvironmentVariable("CAMERA_FRAMES", folder);
            SurfaceElement surface = Configuration.Surface;
            string calibrationTable = surface.CalibrationTable;
            bool performBackgroundFiltering = surface.PerformBackgroundFiltering;
            surface.Video.Width = Width;
            surface.Video.Height = Height;
            surface.Video.FrameRate = FrameRate;
            List<FrameRecord> records = new List<FrameRecord>();
            int lastIndex = frames.Count - 1;
            bool backgroundFiltered;
            try
            {
                if (configure != null)
                {
                    configure(surface);
                }
                backgroundFiltered = surface.PerformBackgroundFiltering;
                ftirSurface = ftirSurface ?? new FtirSurface();
                ftirSurface.FtirFrameReceived += delegate(object sender, FtirFrameReceivedEventArgs e)
                {
                    FrameRecord record = new FrameRecord();
                    record.Index = e.Frame.OriginalFrame.GetPixel(0, 0).B - 1;
                    record.BlobRectangles = e.Frame.BlobRectangles;
                    record.CalibratedBlobRectangles = e.Frame.CalibratedBlobRectangles;
                    record.Points = e.Frame.FtirPoints.Select(point => new FtirPoint(point)).ToList();
                    lock (records)
                    {
                        records.Add(record);
                        Monitor.PulseAll(records);
                    }
                };
                ftirSurface.Start();
                try
                {
                    DateTime deadline = DateTime.Now.AddSeconds(60);
                    lock (records)
                    {
                        while (!records.Any(record => record.Index == lastIndex) && DateTime.Now < deadline)
                        {
                            Monitor.Wait(records, 500);
                        }
                    }
                }
                finally
                {
                    ftirSurface.Stop();
                }
            }
            finally
            {
                surface.CalibrationTable = calibrationTable;
                surface.PerformBackgroundFiltering = performBackgroundFiltering;
                surface.FilteredPoints.Clear();
            }

            lock (records)
            {
                // Background frames still processed after start-up must show nothing: the static
                // spot was part of the captured background.
                Xunit.Assert.Contains(records, record => record.Index < BackgroundFrames);
                Xunit.Assert.All(records.Where(record => record.Index < BackgroundFrames && backgroundFiltered), record => Xunit.Assert.Empty(record.Points));
                List<FrameRecord> testRecords = records.SkipWhile(record => record.Index < BackgroundFrames).TakeWhile(record => record.Index >= BackgroundFrames).ToList();
                Xunit.Assert.Equal(Enumerable.Range(BackgroundFrames, testFrames.Count), testRecords.Select(record => record.Index));
                return testRecords;
            }
        }

        private static Bitmap MakeFrame(int index, Rectangle[] blobs)
        {
            Bitmap frame = new Bitmap(Width, Height, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(frame))
            using (Brush dark = new SolidBrush(Color.FromArgb(15, 15, 15)))
            using (Brush spot = new SolidBrush(Color.FromArgb(200, 200, 200)))
            using (Brush bright = new SolidBrush(Color.FromArgb(220, 220, 220)))
            {
                graphics.FillRectangle(dark, 0, 0, Width, Height);
                graphics.FillRectangle(spot, StaticSpot);
                if (index < BackgroundFrames)
                {
                    graphics.FillRectangle(spot, Lights[index % Lights.Length]);
                }
                foreach (Rectangle blob in blobs)
                {
                    graphics.FillRectangle(bright, blob);
                }
            }
            frame.SetPixel(0, 0, Color.FromArgb(15, 15, index + 1));
            return frame;
        }
    }
}
