/*
 * Flies a free camera by merging gamepad, keyboard, mouse and head-tracker input into rotation,
 * thrust and strafe amounts, then integrating them each frame. Initialize reuses a
 * TrackIRComponent from the game's services, or creates, registers, adds and starts a new one, so
 * several cameras share one tracker. Initialize must run before Update or before setting
 * KeyboardComponent, because both use that component. Update gathers input, rotates the camera
 * axes, rebuilds an orthogonal basis, applies thrust with drag, adds a direct strafe offset and
 * refreshes the view.
 */
using System;
using Bespoke.Common;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.Games.Framework
{
    public class TrackIRCameraComponent : CameraComponentBase
    {
        private TrackIRComponent mTrackIRComponent;
        private float mTrackIRSensitivity;

        public KeyboardComponent KeyboardComponent
        {
            get
            {
                return mKeyboardComponent;
            }

            // Also hands the keyboard to the tracker component so its reset key works; this needs
            // Initialize to have assigned mTrackIRComponent.
            set
            {
                mKeyboardComponent = value;
                mTrackIRComponent.KeyboardComponent = value;
            }
        }

        public TrackIRComponent TrackIRComponent
        {
            get
            {
                return mTrackIRComponent;
            }
        }

        public float TrackIRSensitivity
        {
            get
            {
                return mTrackIRSensitivity;
            }
            set
            {
                // Only strictly positive values pass the assert; zero or a negative value is
                // rejected.
                Assert.IsTrue("TrackIRSensitivity.value", (value > 0.0f));
                mTrackIRSensitivity = value;
            }
        }

        public TrackIRCameraComponent()
            : this(null)
        {
        }

        public TrackIRCameraComponent(Game game)
            : base(game)
        {
            mTrackIRSensitivity = TrackIRComponent.DefaultTrackIRSensitivity;
        }

        public override void Initialize()
        {
            // A newly created component is added to Game.Components so the game updates it each
            // frame, and it is started; an existing one is used as found.
            mTrackIRComponent = (TrackIRComponent)Game.Services.GetService(typeof(TrackIRComponent));
            if (mTrackIRComponent == null)
            {
                mTrackIRComponent = new TrackIRComponent(Game);
                Assert.ParamIsNotNull("mTrackIRComponent", mTrackIRComponent);
                ServiceHelper.AddService(Game, mTrackIRComponent);
                Game.Components.Add(mTrackIRComponent);
                mTrackIRComponent.Start();
            }
            base.Initialize();
        }

        public override void Update(GameTime gameTime)
        {
            float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
            Vector2 rotationInput = Vector2.Zero;
            float thrustInput = 0.0f;
            Vector3 strafeInput = Vector3.Zero;
            // The stick is negated to match the key signs; for example, stick left gives X = -1,
            // which becomes 1, the same value the Left arrow sets.
            if (mGamePadComponent != null &&
                mGamePadComponent.IsConnected == true)
            {
                rotationInput -= mGamePadComponent.CurrentState.ThumbSticks.Left;
                thrustInput += mGamePadComponent.CurrentState.Triggers.Right;
                thrustInput -= mGamePadComponent.CurrentState.Triggers.Left;
            }
            // Keys overwrite rather than add: W forces thrust to 1 whatever the triggers say, and
            // when opposite keys are both held, the later check wins (S over W, D over A).
            if (mKeyboardComponent != null)
            {
                if (mKeyboardComponent.IsKeyDown(Keys.W) == true)
                {
                    thrustInput = 1.0f;
                }
                if (mKeyboardComponent.IsKeyDown(Keys.S) == true)
                {
                    thrustInput = -1.0f;
                }
                if (mKeyboardComponent.IsKeyDown(Keys.A) == true)
                {
                    strafeInput.X = -1.0f;
                }
                if (mKeyboardComponent.IsKeyDown(Keys.D) == true)
                {
                    strafeInput.X = 1.0f;
                }
                if (mKeyboardComponent.IsKeyDown(Keys.Left) == true)
                {
                    rotationInput.X = 1.0f;
                }
                if (mKeyboardComponent.IsKeyDown(Keys.Right) == true)
                {
                    rotationInput.X = -1.0f;
                }
                if (mKeyboardComponent.IsKeyDown(Keys.Up) == true)
                {
                    rotationInput.Y = -1.0f;
                }
                if (mKeyboardComponent.IsKeyDown(Keys.Down) == true)
                {
                    rotationInput.Y = 1.0f;
                }
            }
            // While the left button is held, mouse motion replaces the stick and arrow rotation on
            // both axes.
            if (mMouseComponent != null &&
                mMouseComponent.IsLeftButtonHeldDown == true)
            {
                rotationInput.X = -mMouseComponent.RelativePositionX * mMouseSensitivity;
                rotationInput.Y = -mMouseComponent.RelativePositionY * mMouseSensitivity;
            }
            // Tracker deltas are per-frame changes, so holding the head still adds nothing;
            // turning it keeps turning the camera only while it moves. They are scaled by the
            // sensitivity, as the mouse movement is.
            rotationInput.X -= mTrackIRComponent.RelativeState.Yaw * mTrackIRSensitivity;
            rotationInput.Y += mTrackIRComponent.RelativeState.Pitch * mTrackIRSensitivity;
            strafeInput.X -= mTrackIRComponent.RelativeState.X * mTrackIRSensitivity;
            strafeInput.Y += mTrackIRComponent.RelativeState.Y * mTrackIRSensitivity;
            strafeInput.Z -= mTrackIRComponent.RelativeState.Z * mTrackIRSensitivity;

            // Only rotation is scaled by rate and frame time, and it includes the tracker terms;
            // strafe is left unscaled.
            rotationInput *= mRotationRate * elapsedSeconds;

            // Invert control if we are flying upside-down.
            if (mOrientation.Y < 0.0f)
            {
                rotationInput.X = -rotationInput.X;
            }

            // Pitch turns about the camera's current right axis, then yaw turns about the world Y
            // axis.
            Matrix rotationMatrix =
                Matrix.CreateFromAxisAngle(mRight,
                                           rotationInput.Y) *
                Matrix.CreateRotationY(rotationInput.X);

            mDirection = Vector3.TransformNormal(mDirection, rotationMatrix);
            mDirection.Normalize();

            mOrientation = Vector3.TransformNormal(mOrientation, rotationMatrix);
            mOrientation.Normalize();

            // Rebuilding right and then up from cross products keeps the three axes perpendicular
            // after the rotation.
            mRight = Vector3.Cross(mDirection, mOrientation);

            mOrientation = Vector3.Cross(mRight, mDirection);

            // Thrust acts along the view direction; dividing by mass gives acceleration, which is
            // integrated into velocity by frame time.
            Vector3 thrustForce = mDirection * thrustInput * mMaxThrustForce;

            Vector3 acceleration = thrustForce / mMass;

            mVelocity += acceleration * elapsedSeconds;
            // Drag is applied once per Update regardless of frame length; a factor of 0.97 would
            // keep 97% of the speed each frame.
            mVelocity *= mDragFactor;
            mPosition += mVelocity * elapsedSeconds;

            // Strafe moves the position directly along the camera's right, up and forward axes,
            // bypassing velocity and drag.
            mPosition += mRight * strafeInput.X;
            mPosition += mOrientation * strafeInput.Y;
            mPosition += mDirection * strafeInput.Z;

            // World positions are refreshed from the new state before the view matrix is rebuilt.
            UpdateWorldPositions();

            UpdateViewMatrix();
        }
    }
}
