/*
 * The FTIR surface's jobs, run through FtirSurface and its tracker on frames made here (see
 * SurfaceRun), and the calibration rules they rest on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using Bespoke.Common.LinearAlgebra;
using Bespoke.MultiTouch.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MultiTouchTests
{
    using Assert = Xunit.Assert;

    /// <summary>
    /// Each Run returns only the records of its test frames, so records[k] is test frame k; the
    /// checks on background frames happen inside Run.
    /// </summary>
    public class SurfaceTests
    {
        /// <summary>
        /// A 10 by 10 bright square with its top-left corner at (x, y), the size drawn for every
        /// touch here.
        /// </summary>
        private static Rectangle Square(int x, int y)
        {
            return new Rectangle(x, y, 10, 10);
        }

        [Fact]
        public void CountsOneTwoThreeTouchesButNotTheStaticSpotOrLightsOfTheBackground()
        {
            // Each light was on in some of the background frames: all of them are background.
            List<Rectangle[]> frames = new List<Rectangle[]>();
            // Expected counts are 1, 2, 3 and 0: the lights drawn alongside the squares add no
            // points.
            frames.Add(new[] { Square(20, 20) }.Concat(SurfaceRun.Lights).ToArray());
            frames.Add(new[] { Square(20, 20), Square(60, 60) }.Concat(SurfaceRun.Lights).ToArray());
            frames.Add(new[] { Square(20, 20), Square(60, 60), Square(100, 90) });
            frames.Add(SurfaceRun.Lights);

            List<FrameRecord> records = SurfaceRun.Run("counts", frames);

            Assert.Equal(new[] { 1, 2, 3, 0 }, records.Select(record => record.Points.Count));
            Assert.Equal(new[] { Square(20, 20), Square(60, 60), Square(100, 90) }, records[2].BlobRectangles);
        }

        [Fact]
        public void WithoutBackgroundFilteringTheStaticSpotIsATouch()
        {
            // With filtering off, the static spot at (130, 10) is expected first among the blobs,
            // ahead of the square at (20, 20).
            List<FrameRecord> records = SurfaceRun.Run("nofilter", new[] { new[] { Square(20, 20) } }, surface => surface.PerformBackgroundFiltering = false);

            Assert.Equal(new[] { SurfaceRun.StaticSpot, Square(20, 20) }, records[0].BlobRectangles);
        }

        [Fact]
        public void AMovingTouchKeepsItsIdAndMotionAndAVanishedOneLeaves()
        {
            List<Rectangle[]> frames = new List<Rectangle[]>();
            for (int step = 0; step < 4; step++)
            {
                // The moving square steps 3 right and 4 down, 5 pixels per frame; the other one
                // stays at (100, 80).
                frames.Add(new[] { Square(20 + 3 * step, 30 + 4 * step), Square(100, 80) });
            }
            frames.Add(new[] { Square(100, 80) });

            List<FrameRecord> records = SurfaceRun.Run("tracking", frames);

            // IDs come from the first test frame, where the moving point is expected first; later
            // frames are searched by ID, not by position.
            Guid moving = records[0].Points[0].ID;
            Guid resting = records[0].Points[1].ID;
            for (int step = 1; step < 4; step++)
            {
                FtirPoint point = records[step].Points.Single(p => p.ID == moving);
                Assert.Equal(new Vector2(20 + 3 * step, 30 + 4 * step), point.Position);
                Assert.Equal(new Vector2(3, 4), point.Direction);
                // Speed: this frame's 5 pixels over the time since the point's previous frame.
                TimeSpan interval = point.TimeStamp - records[step - 1].Points.Single(p => p.ID == moving).TimeStamp;
                // Speed is in pixels per millisecond: if the two timestamps were 33 ms apart, the
                // expected value would be 5 / 33 ≈ 0.15.
                Assert.Equal(5.0f / (float)interval.TotalMilliseconds, point.Speed, 4);
                Assert.True(point.Duration > TimeSpan.Zero);
                FtirPoint anchor = records[step].Points.Single(p => p.ID == resting);
                Assert.Equal(Vector2.Zero, anchor.Direction);
                // The point that never moves keeps a zero direction and counts as an anchor point.
                Assert.True(anchor.IsAnchorPoint);
            }
            // Once its square is gone the moving point leaves the list, and the resting point
            // keeps its ID.
            Assert.Equal(new[] { resting }, records[4].Points.Select(p => p.ID));
        }

        [Fact]
        public void RectanglesAreScaledAndConfiguredPointsFilteredAfterScaling()
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml("<filteredPoint location=\"40, 10\" />");
            // Scales of 2 across and 0.5 down: Square(20, 20) becomes (40, 10, 20, 5) and
            // Square(60, 50) becomes (120, 25, 20, 5).
            List<FrameRecord> records = SurfaceRun.Run("scaled", new[] { new[] { Square(20, 20), Square(60, 50) } }, surface =>
            {
                surface.Imaging.HorizontalScale = 2.0f;
                surface.Imaging.VerticalScale = 0.5f;
                // The filtered location (40, 10) matches the first rectangle only after scaling,
                // so only the second one becomes a point.
                surface.FilteredPoints.Add(new FilteredPointElement(document.DocumentElement));
            });
            // Scaled down to no size, a touch is centred on its location.
            List<FrameRecord> small = SurfaceRun.Run("small", new[] { new[] { Square(100, 80) } }, surface =>
            {
                // Square(100, 80) scales to location (5, 4) with a size of 0.5 by 0.5, and the
                // point's centre is expected at (5, 4).
                surface.Imaging.HorizontalScale = 0.05f;
                surface.Imaging.VerticalScale = 0.05f;
            });
            // Run restores the calibration table, background filtering and filtered points but not
            // the imaging scales, so they are put back to 1 here for the tests that follow.
            Configuration.Surface.Imaging.HorizontalScale = 1.0f;
            Configuration.Surface.Imaging.VerticalScale = 1.0f;

            Assert.Equal(new[] { new Rectangle(40, 10, 20, 5), new Rectangle(120, 25, 20, 5) }, records[0].CalibratedBlobRectangles);
            Assert.Equal(new Rectangle(120, 25, 20, 5), records[0].Points.Single().Rectangle);
            Assert.Equal(new Vector2(5, 4), small[0].Points.Single().Center);
        }

        [Fact]
        public void AStoppedSurfaceStartsAgainOnAFreshBackground()
        {
            // Set before this FtirSurface is constructed, as Run does before it constructs its
            // own.
            Configuration.Surface.Video.Width = SurfaceRun.Width;
            Configuration.Surface.Video.Height = SurfaceRun.Height;
            Configuration.Surface.Video.FrameRate = SurfaceRun.FrameRate;
            FtirSurface ftirSurface = new FtirSurface();
            // Run stops the surface in its finally block, so the second Run starts a stopped
            // surface again.
            SurfaceRun.Run("first", new[] { new Rectangle[0] }, null, ftirSurface);
            List<int> indices = new List<int>();
            // Added after the first Run, this handler only sees frames of the second one, whose
            // folder numbers its frames from 0 again.
            ftirSurface.FtirFrameReceived += delegate(object sender, FtirFrameReceivedEventArgs e)
            {
                lock (indices)
                {
                    indices.Add(e.Frame.OriginalFrame.GetPixel(0, 0).B - 1);
                }
            };

            SurfaceRun.Run("second", new[] { new[] { Square(20, 20) } }, null, ftirSurface);

            // The first second and five frames go to the background capture, as at the first start.
            lock (indices)
            {
                // Indices are the blue value of pixel (0, 0) minus 1; a minimum above 30
                // (FrameRate) means none of the first second's frames was processed.
                Assert.True(indices.Min() > SurfaceRun.FrameRate, "first frame processed: " + indices.Min());
            }
        }

        [Fact]
        public void ASavedFourPointTableIsLoadedAndLooksUpTouchPositions()
        {
            string file = Path.Combine(Path.GetTempPath(), "Bespoke.MultiTouch.Framework.Tests", "four-point.calibration");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            CalibrationTables.FourPointDoubling(SurfaceRun.Height, SurfaceRun.Width).Save(file);

            List<FrameRecord> records = SurfaceRun.Run("calibrated", new[] { new[] { Square(40, 50) } }, surface => surface.CalibrationTable = file);

            // Square(40, 50) maps to (80, 100) while its size stays 10 by 10, and the point's
            // position follows the doubled location.
            Assert.Equal(new Rectangle(80, 100, 10, 10), records[0].CalibratedBlobRectangles.Single());
            Assert.Equal(new Vector2(80, 100), records[0].Points.Single().Position);
        }
    }

    public class CalibrationTables
    {
        // Camera corners to screen corners at twice the size: screen = 2 * camera.
        public static CalibrationTable FourPointDoubling(int rows, int columns)
        {
            CalibrationPointCollection points = new CalibrationPointCollection();
            // The four camera corners in the order top-left, top-right, bottom-right, bottom-left,
            // each paired with its doubled position.
            foreach (Vector2 corner in new[] { new Vector2(0, 0), new Vector2(columns - 1, 0), new Vector2(columns - 1, rows - 1), new Vector2(0, rows - 1) })
            {
                points.Add(new CalibrationPoint(2 * corner, corner, 2 * corner + new Vector2(1, 1)));
            }
            return FourPointCalibration.CreateCalibrationTable(rows, columns, points);
        }

        [Fact]
        public void FourPointTableMapsCameraToScreenAndSurvivesSaveAndLoad()
        {
            CalibrationTable table = FourPointDoubling(30, 40);
            string file = Path.Combine(Path.GetTempPath(), "Bespoke.MultiTouch.Framework.Tests", "round-trip.calibration");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            table.Save(file);
            CalibrationTable loaded = CalibrationTable.Load(file);

            // [row, column] holds the screen position of camera pixel (column, row).
            Assert.Equal(60f, table[20, 30].X, 3);
            Assert.Equal(40f, table[20, 30].Y, 3);
            // The save and load round trip must keep every table entry and the calibration points'
            // texture and camera positions.
            Assert.Equal(table.Data.Cast<Vector2>(), loaded.Data.Cast<Vector2>());
            Assert.Equal(table.CalibrationPoints.Select(p => p.TexturePosition), loaded.CalibrationPoints.Select(p => p.TexturePosition));
            Assert.Equal(table.CalibrationPoints.CameraPositions, loaded.CalibrationPoints.CameraPositions);
            // A missing file throws FileNotFoundException instead of giving an empty table.
            Assert.Throws<FileNotFoundException>(() => CalibrationTable.Load("missing.calibration"));
        }

        [Fact]
        public void FourPointTableNeedsExactlyFourPointsAndLookupsStayInside()
        {
            CalibrationPointCollection three = new CalibrationPointCollection();
            // Only three of the four corner points, which the four-point builder must refuse.
            three.AddRange(FourPointDoubling(3, 3).CalibrationPoints.Take(3));
            // 3 rows by 4 columns: valid rows are 0 to 2 and columns 0 to 3, so [3, 0] and [0, 4]
            // each sit one past the edge.
            CalibrationTable table = new CalibrationTable(3, 4);

            Assert.ThrowsAny<Exception>(() => FourPointCalibration.CreateCalibrationTable(3, 3, three));
            Assert.ThrowsAny<Exception>(() => table[3, 0]);
            Assert.ThrowsAny<Exception>(() => table[0, 4]);
        }

        [Fact]
        public void VariablePointTableWeighsCorrectionsByDistance()
        {
            CalibrationPointCollection points = new CalibrationPointCollection();
            // The correction is the first argument minus the camera position: (5, 0) at camera (0,
            // 0), and (9, 4) − (9, 0) = (0, 4) at camera (9, 0).
            points.Add(new CalibrationPoint(new Vector2(5, 0), new Vector2(0, 0), Vector2.Zero));
            points.Add(new CalibrationPoint(new Vector2(9, 4), new Vector2(9, 0), Vector2.Zero));

            CalibrationTable table = VariablePointCalibration.CreateCalibrationTable(4, 10, points);

            // On a calibration point its own correction wins; at distances 3 and 6 the weights
            // are 2/3 and 1/3 of the corrections (5, 0) and (0, 4).
            Assert.Equal(5f, table[0, 0].X, 3);
            Assert.Equal(0f, table[0, 0].Y, 3);
            // table[0, 3] is camera (3, 0): as inverse distances, 1/3 and 1/6 normalise to 2/3 and
            // 1/3, so X = 3 + 10/3 ≈ 6.33 and Y = 4/3 ≈ 1.33.
            Assert.Equal(3f + 2f / 3f * 5f, table[0, 3].X, 3);
            Assert.Equal(1f / 3f * 4f, table[0, 3].Y, 3);
        }
    }
}
