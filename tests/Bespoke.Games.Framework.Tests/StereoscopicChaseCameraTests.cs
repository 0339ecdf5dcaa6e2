/*
 * StereoscopicChaseCameraComponent: the camera trails its actor on a damped spring from an offset
 * in the actor's frame and turns with it, Reset puts it on its target at rest, held keys change
 * the eye separation (and the two eye views with it), and F8 cycles the display mode.
 */
using Bespoke.Games.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Bespoke.Games.Framework.Tests
{
    [Collection("Game")]
    public class StereoscopicChaseCameraTests
    {
        private readonly GameFixture mFixture;
        private readonly Actor mActor;
        private readonly StereoscopicChaseCameraComponent mCamera;

        public StereoscopicChaseCameraTests(GameFixture fixture)
        {
            mFixture = fixture;
            mActor = new Actor(null, "Walker", TestModels.Cube(fixture.Game.GraphicsDevice), null);
            mCamera = new StereoscopicChaseCameraComponent(fixture.Game);
            mCamera.AttachedActor = mActor;
            mCamera.AttachedActorOffset = new Vector3(0, 50, 200);
            mCamera.LookAtOffset = new Vector3(0, 0, -100);
        }

        private void Run(int frames, params Keys[] keys)
        {
            for (int i = 0; i < frames; i++)
            {
                mFixture.Keyboard.SetState(new KeyboardState(keys));
                mCamera.Update(GameFixture.Frame());
            }
        }

        private static void AssertNear(Vector3 expected, Vector3 actual, float tolerance)
        {
            Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void Spring_TrailsTheActorAndTurnsWithIt_ResetPutsItOnItsTarget()
        {
            mCamera.Reset();
            Assert.Equal(new Vector3(0, 50, 200), mCamera.Position);

            // The actor steps aside: the camera lags one frame behind, then settles on the offset.
            mActor.Position = new Vector3(100, 0, 0);
            Run(1);
            Assert.InRange(mCamera.Position.X, 0.01f, 99.0f);
            Run(300);
            AssertNear(new Vector3(100, 50, 200), mCamera.Position, 0.1f);

            // Facing +X, behind the actor is -X; the camera looks ahead of it.
            mActor.Direction = Vector3.Right;
            Run(300);
            AssertNear(new Vector3(-100, 50, 0), mCamera.Position, 0.1f);
            AssertNear(Vector3.Right, Matrix.Invert(mCamera.ViewMatrix).Forward, 0.2f);

            mActor.Position = new Vector3(500, 0, 0);
            mCamera.Reset();
            Assert.Equal(new Vector3(300, 50, 0), mCamera.Position);
            Assert.Equal(Vector3.Zero, mCamera.Velocity);
            Run(10);
            AssertNear(new Vector3(300, 50, 0), mCamera.Position, 0.001f);

            // A positive X offset lies on the actor's right: facing +X, that is +Z.
            mCamera.AttachedActorOffset = new Vector3(50, 50, 200);
            mCamera.Reset();
            AssertNear(new Vector3(300, 50, 50), mCamera.Position, 0.001f);

            mCamera.SpringEnabled = false;
            mActor.Position = Vector3.Zero;
            Run(1);
            Assert.Equal(mCamera.DesiredPosition, mCamera.Position);
        }

        [Fact]
        public void HeldKeysChangeTheEyeSeparation_F8CyclesTheDisplayMode()
        {
            mCamera.KeyboardComponent = mFixture.Keyboard;
            mCamera.Reset();

            Run(10, Keys.OemPlus);
            Assert.Equal(StereoscopicCameraBase.DefaultInterpupillaryDistance + 1.0f, mCamera.InterpupillaryDistance, 3);
            Vector3 leftEye = Matrix.Invert(mCamera.LeftViewMatrix).Translation;
            Vector3 rightEye = Matrix.Invert(mCamera.RightViewMatrix).Translation;
            Assert.Equal(7.5f, Vector3.Distance(leftEye, rightEye), 3);
            AssertNear(mCamera.Position, (leftEye + rightEye) / 2, 0.001f);
            Assert.True(rightEye.X > leftEye.X);

            // Held for three frames, F8 steps once; each press moves on, after the right eye back
            // to the centre view.
            Assert.Equal(mCamera.ViewMatrix, Matrix.CreateLookAt(mCamera.Position, new Vector3(0, 0, -100), Vector3.Up));
            Run(3, Keys.F8);
            Assert.Equal(StereoscopicCameraBase.StereoscopicDisplayModes.LeftEye, mCamera.DisplayMode);
            Assert.Equal(mCamera.LeftViewMatrix, mCamera.ViewMatrix);
            Run(1);
            Run(1, Keys.F8);
            Assert.Equal(mCamera.RightViewMatrix, mCamera.ViewMatrix);
            Run(1);
            Run(1, Keys.F8);
            Assert.Equal(StereoscopicCameraBase.StereoscopicDisplayModes.Monoscopic, mCamera.DisplayMode);

            // The eyes never cross: narrowing stops at zero.
            Run(200, Keys.OemMinus);
            Assert.Equal(0.0f, mCamera.InterpupillaryDistance);
            Assert.Equal(mCamera.LeftViewMatrix, mCamera.RightViewMatrix);
            Run(1);
        }
    }
}
