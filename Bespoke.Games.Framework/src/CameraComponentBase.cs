/*
 * The state and matrices every camera of the framework shares: position, up vector
 * (Orientation), view direction and the right vector, the projection values, and a velocity for
 * cameras that move under thrust. The input components and flying values are for derived
 * cameras that fly from input. The default Update only follows the values callers give the
 * camera, rebuilding the view matrix from them.
 */
using System.ComponentModel;
using Bespoke.Games.Framework.Input;
using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Base class of the camera components.
    /// </summary>
    public abstract class CameraComponentBase : GameComponent, ICamera
    {
        #region Defaults

        /// <summary>
        /// Default turn rate in radians per second at full input.
        /// </summary>
        private static readonly float DefaultRotationRate = 1.5f;

        /// <summary>
        /// Default scale from mouse pixels to turn input.
        /// </summary>
        private static readonly float DefaultMouseSensitivity = 0.5f;

        /// <summary>
        /// Default mass of the camera when flying.
        /// </summary>
        private static readonly float DefaultMass = 1.0f;

        /// <summary>
        /// Default force of full thrust.
        /// </summary>
        private static readonly float DefaultMaxThrustForce = 2000.0f;

        /// <summary>
        /// Default share of the velocity kept each frame.
        /// </summary>
        private static readonly float DefaultDragFactor = 0.95f;

        #endregion

        #region Fields

        /// <summary>Position of the camera in world space.</summary>
        protected Vector3 mPosition;
        /// <summary>Up vector of the camera.</summary>
        protected Vector3 mOrientation;
        /// <summary>Direction the camera looks in.</summary>
        protected Vector3 mDirection;
        /// <summary>Right vector of the camera.</summary>
        protected Vector3 mRight;
        /// <summary>Point the camera looks at.</summary>
        protected Vector3 mLookAt;
        /// <summary>Offset added to the point looked at.</summary>
        protected Vector3 mLookAtOffset;
        /// <summary>Velocity of a moving camera.</summary>
        protected Vector3 mVelocity;

        /// <summary>Aspect ratio of the projection.</summary>
        private float mAspectRatio;
        /// <summary>Vertical field of view in radians.</summary>
        private float mFieldOfView;
        /// <summary>Distance of the near clip plane.</summary>
        private float mNearPlaneDistance;
        /// <summary>Distance of the far clip plane.</summary>
        private float mFarPlaneDistance;
        /// <summary>Pixels per inch of the display.</summary>
        private int mPixelsPerInch;

        /// <summary>The view matrix.</summary>
        protected Matrix mViewMatrix;
        /// <summary>The projection matrix.</summary>
        private Matrix mProjectionMatrix;

        /// <summary>Keyboard used for flying and keys, or null.</summary>
        protected KeyboardComponent mKeyboardComponent;
        /// <summary>Mouse used for turning, or null.</summary>
        protected MouseComponent mMouseComponent;
        /// <summary>Game pad used for flying, or null.</summary>
        protected GamePadComponent mGamePadComponent;

        /// <summary>Scale from mouse pixels to turn input.</summary>
        protected float mMouseSensitivity;
        /// <summary>Turn rate in radians per second at full input.</summary>
        protected float mRotationRate;
        /// <summary>Force of full thrust.</summary>
        protected float mMaxThrustForce;
        /// <summary>Mass of the camera.</summary>
        protected float mMass;
        /// <summary>Share of the velocity kept each frame.</summary>
        protected float mDragFactor;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the position of the camera.
        /// </summary>
        public virtual Vector3 Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        /// <summary>
        /// Gets or sets the up vector of the camera.
        /// </summary>
        public virtual Vector3 Orientation
        {
            get { return mOrientation; }
            set { mOrientation = value; }
        }

        /// <summary>
        /// Gets or sets the direction the camera looks in.
        /// </summary>
        public virtual Vector3 Direction
        {
            get { return mDirection; }
            set { mDirection = value; }
        }

        /// <summary>
        /// Gets the velocity of the camera.
        /// </summary>
        public Vector3 Velocity
        {
            get { return mVelocity; }
        }

        /// <summary>
        /// Gets or sets the aspect ratio of the projection.
        /// </summary>
        public float AspectRatio
        {
            get { return mAspectRatio; }
            set { mAspectRatio = value; }
        }

        /// <summary>
        /// Gets or sets the vertical field of view in radians.
        /// </summary>
        public float FieldOfView
        {
            get { return mFieldOfView; }
            set { mFieldOfView = value; }
        }

        /// <summary>
        /// Gets or sets the distance of the near clip plane.
        /// </summary>
        public float NearPlaneDistance
        {
            get { return mNearPlaneDistance; }
            set { mNearPlaneDistance = value; }
        }

        /// <summary>
        /// Gets or sets the distance of the far clip plane.
        /// </summary>
        public float FarPlaneDistance
        {
            get { return mFarPlaneDistance; }
            set { mFarPlaneDistance = value; }
        }

        /// <summary>
        /// Gets or sets the offset added to the point the camera looks at.
        /// </summary>
        public Vector3 LookAtOffset
        {
            get { return mLookAtOffset; }
            set { mLookAtOffset = value; }
        }

        /// <summary>
        /// Gets or sets the pixels per inch of the display.
        /// </summary>
        public int PixelsPerInch
        {
            get { return mPixelsPerInch; }
            set { mPixelsPerInch = value; }
        }

        /// <summary>
        /// Gets the view matrix.
        /// </summary>
        [Browsable(false)]
        public virtual Matrix ViewMatrix
        {
            get { return mViewMatrix; }
        }

        /// <summary>
        /// Gets the projection matrix.
        /// </summary>
        [Browsable(false)]
        public Matrix ProjectionMatrix
        {
            get { return mProjectionMatrix; }
        }

        /// <summary>
        /// Gets or sets the keyboard that flies the camera (null for none).
        /// </summary>
        public KeyboardComponent KeyboardComponent
        {
            get { return mKeyboardComponent; }
            set { mKeyboardComponent = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a camera at the origin looking down -Z with Y up.
        /// </summary>
        protected CameraComponentBase(Game game)
            : base(game)
        {
            mPosition = Vector3.Zero;
            mOrientation = Vector3.Up;
            mDirection = Vector3.Forward;
            mRight = Vector3.Right;
            mLookAtOffset = Vector3.Zero;
            mVelocity = Vector3.Zero;

            mAspectRatio = 4.0f / 3.0f;
            mFieldOfView = MathHelper.PiOver4;
            mNearPlaneDistance = 1.0f;
            mFarPlaneDistance = 10000.0f;
            mPixelsPerInch = 96;

            mMouseSensitivity = DefaultMouseSensitivity;
            mRotationRate = DefaultRotationRate;
            mMaxThrustForce = DefaultMaxThrustForce;
            mMass = DefaultMass;
            mDragFactor = DefaultDragFactor;

            mViewMatrix = Matrix.Identity;
            mProjectionMatrix = Matrix.Identity;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Builds the projection matrix from the initial values; the view matrix follows in
        /// Update.
        /// </summary>
        public override void Initialize()
        {
            UpdateProjectionMatrix();
            base.Initialize();
        }

        /// <summary>
        /// Stops the camera and rebuilds its matrices.
        /// </summary>
        public virtual void Reset()
        {
            mVelocity = Vector3.Zero;
            UpdateProjectionMatrix();
            UpdateWorldPositions();
            UpdateViewMatrix();
        }

        /// <summary>
        /// Rebuilds the view matrix from the values callers gave the camera.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            UpdateWorldPositions();
            UpdateViewMatrix();

            base.Update(gameTime);
        }

        /// <summary>
        /// Rebuilds the projection matrix from the field of view, aspect ratio and clip planes.
        /// </summary>
        public void UpdateProjectionMatrix()
        {
            if (mFieldOfView > 0.0f && mFieldOfView < MathHelper.Pi && mAspectRatio > 0.0f &&
                mNearPlaneDistance > 0.0f && mFarPlaneDistance > mNearPlaneDistance)
            {
                mProjectionMatrix = Matrix.CreatePerspectiveFieldOfView(mFieldOfView, mAspectRatio, mNearPlaneDistance, mFarPlaneDistance);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Derives the right vector and the point looked at from position, direction and up.
        /// </summary>
        protected virtual void UpdateWorldPositions()
        {
            mRight = Vector3.Cross(mDirection, mOrientation);
            if (mRight != Vector3.Zero)
            {
                mRight.Normalize();
            }
            mLookAt = mPosition + mDirection + mLookAtOffset;
        }

        /// <summary>
        /// Rebuilds the view matrix from the position, the point looked at and the up vector. A
        /// camera looking at its own position, or without an up vector, keeps its last matrix.
        /// </summary>
        protected virtual void UpdateViewMatrix()
        {
            mViewMatrix = CreateViewMatrix(mPosition, mLookAt, mOrientation, mViewMatrix);
        }

        /// <summary>
        /// Creates a look-at matrix, or returns the fallback when the values give none.
        /// </summary>
        protected static Matrix CreateViewMatrix(Vector3 position, Vector3 lookAt, Vector3 up, Matrix fallback)
        {
            Vector3 forward = lookAt - position;
            if (forward.LengthSquared() == 0.0f || up.LengthSquared() == 0.0f || Vector3.Cross(forward, up).LengthSquared() == 0.0f)
            {
                return fallback;
            }
            return Matrix.CreateLookAt(position, lookAt, up);
        }

        #endregion
    }
}
