/*
 * Tests of Bespoke.Common.TrackIR.TrackIR driving the NaturalPoint camera stand-in over a pose file.
 */
using System;
using System.IO;
using Bespoke.Common.TrackIR;
using OptiTrack;
using Xunit;

namespace TrackIRTests
{
    public class TrackIRDeviceTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a fresh instance for each test, so each test gets its own pose file, and
        /// Dispose removes it.
        /// </summary>
        private string mPoseFile = Path.GetTempFileName();

        public TrackIRDeviceTests()
        {
            // Both variables are set before TrackIR is constructed. One selects the camera device
            // and the other points it at this test's pose file.
            Environment.SetEnvironmentVariable(TrackIR.DeviceVariable, "NaturalPoint");
            Environment.SetEnvironmentVariable("NATURALPOINT_POSES", mPoseFile);
        }

        public void Dispose()
        {
            File.Delete(mPoseFile);
        }

        [Fact]
        public void StartUpdateStop()
        {
            // The line starting with '#' is a header. The pose columns are X, Y, Z, yaw, pitch and
            // roll.
            File.WriteAllText(mPoseFile, "# X Y Z Yaw Pitch Roll\n1 2 3 10 -5 0.5\n");
            TrackIR trackIR = new TrackIR();
            trackIR.Start();

            NPCameraFrame frame = trackIR.Update();
            Assert.NotNull(frame);
            // The frame is released once it is no longer needed.
            frame.Free();
            Assert.Equal(new double[] { 1, 2, 3, 10, -5, 0.5 },
                         new double[] { trackIR.X, trackIR.Y, trackIR.Z, trackIR.Yaw, trackIR.Pitch, trackIR.Roll });

            trackIR.Stop();
            // After Stop, the appended pose is not read: Update returns null and Yaw keeps the
            // earlier value of 10.
            File.AppendAllText(mPoseFile, "0 0 0 20 0 0\n");
            Assert.Null(trackIR.Update());
            Assert.Equal(10, trackIR.Yaw);
        }

        [Fact]
        public void UpdateBeforeStartGivesNoFrame()
        {
            File.WriteAllText(mPoseFile, "1 2 3 4 5 6\n");
            TrackIR trackIR = new TrackIR();

            // Update before Start returns no frame and leaves the pose at zero.
            Assert.Null(trackIR.Update());
            Assert.Equal(0, trackIR.X);
        }
    }
}
