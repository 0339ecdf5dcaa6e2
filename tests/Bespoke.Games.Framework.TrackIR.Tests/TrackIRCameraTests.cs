/*
 * Tests of TrackIRComponent and TrackIRCameraComponent with the NaturalPoint camera stand-in
 * playing a pose file. A Game opens a window, so these run under Xvfb.
 */
using System;
using System.IO;
using Bespoke.Common.TrackIR;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TrackIRCameraTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own pose file and Game,
    /// and Dispose removes both.
    /// </summary>
    public class TrackIRCameraTests : IDisposable
    {
        /// <summary>
        /// Each update covers 0.01 s of elapsed time, the factor used in the expected turn angle.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.01));

        private string mPoseFile = Path.GetTempFileName();
        private Game mGame;

        public TrackIRCameraTests()
        {
            // Both variables are set before the Game and any TrackIR component are constructed;
            // the pose file is filled later, by StartTrackIR or by the test itself.
            Environment.SetEnvironmentVariable(TrackIR.DeviceVariable, "NaturalPoint");
            Environment.SetEnvironmentVariable("NATURALPOINT_POSES", mPoseFile);
            mGame = new Game();
        }

        public void Dispose()
        {
            mGame.Dispose();
            File.Delete(mPoseFile);
        }

        /// <summary>
        /// Writes the poses before the component starts; each line is one pose, in the order X Y Z
        /// Yaw Pitch Roll, as RelativeStateIsTheChangeOfEachValue shows.
        /// </summary>
        private TrackIRComponent StartTrackIR(string poses)
        {
            File.WriteAllText(mPoseFile, poses);
            TrackIRComponent trackIR = new TrackIRComponent(mGame);
            trackIR.Start();
            return trackIR;
        }

        [Fact]
        public void HeadMovementMovesAndTurnsTheCamera()
        {
            File.WriteAllText(mPoseFile, "0 0 0 0 0 0\n250 0 0 500 0 0\n");
            TrackIRCameraComponent camera = new TrackIRCameraComponent(mGame);
            camera.Initialize();
            // Two updates of the TrackIR component read both poses, so the change the camera sees
            // is X +250 and yaw +500.
            camera.TrackIRComponent.Update(Frame);
            camera.TrackIRComponent.Update(Frame);

            camera.Update(Frame);

            // Scaled by the sensitivity (0.02): yaw +500 turns by 10 * rotation rate (1.5) * 0.01 s;
            // X +250 strafes 5 to the left.
            float angle = 500 * TrackIRComponent.DefaultTrackIRSensitivity * 1.5f * 0.01f;
            Assert.Equal((float)Math.Sin(angle), camera.Direction.X, 4);
            Assert.Equal(-(float)Math.Cos(angle), camera.Direction.Z, 4);
            // The strafe runs along the turned camera, so only cos(0.15) ≈ 0.989 of the 5 units
            // lands on X: about -4.94.
            Assert.Equal(-5.0f * (float)Math.Cos(angle), camera.Position.X, 3);
            // Initialize is expected to create the TrackIR component and register it as a game
            // service.
            Assert.Same(camera.TrackIRComponent, mGame.Services.GetService(typeof(TrackIRComponent)));
        }

        [Fact]
        public void F9RecentresTheHead()
        {
            // Yaw goes 20, 22, 23: the first update reads 20, the F9 update makes 22 the new zero,
            // and the next update reads 23 − 22 = 1.
            TrackIRComponent trackIR = StartTrackIR("0 0 0 20 0 0\n0 0 0 22 0 0\n0 0 0 23 0 0\n");
            KeyboardComponent keyboard = new KeyboardComponent(mGame);
            trackIR.KeyboardComponent = keyboard;
            trackIR.Update(Frame);

            keyboard.SetState(new KeyboardState(Keys.F9));
            trackIR.Update(Frame);
            Assert.Equal(0.0f, trackIR.Yaw);
            Assert.Equal(0.0f, trackIR.RelativeState.Yaw);

            // F9 still down at the next update does not recentre again, so yaw is 1 and not 0.
            keyboard.SetState(new KeyboardState(Keys.F9));
            trackIR.Update(Frame);
            Assert.Equal(1.0f, trackIR.Yaw);
            Assert.Equal(1.0f, trackIR.RelativeState.Yaw);
        }

        [Fact]
        public void RelativeStateIsTheChangeOfEachValue()
        {
            TrackIRComponent trackIR = StartTrackIR("1 2 3 4 5 6\n2 4 6 8 10 12\n");
            trackIR.Update(Frame);
            trackIR.Update(Frame);

            TrackIRState change = trackIR.RelativeState;
            Assert.Equal(new float[] { 1, 2, 3, 4, 5, 6 },
                         new float[] { change.X, change.Y, change.Z, change.Yaw, change.Pitch, change.Roll });

            // No new frame: the pose stays, so the change is zero.
            trackIR.Update(Frame);
            Assert.Equal(TrackIRState.Zero, trackIR.RelativeState);
        }
    }
}
