/*
 * A camera that trails an actor: the desired position and the point looked at are offsets in the
 * actor's own frame (forward = its Direction, up = its Orientation), and the camera either follows
 * the desired position on a damped spring or sits on it. The spring defaults are shared with the
 * stereoscopic chase camera.
 */
using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Camera that follows an actor.
    /// </summary>
    public class ChaseCameraComponent : CameraComponentBase
    {
        #region Defaults

        /// <summary>
        /// Default stiffness of the spring pulling the camera to its desired position.
        /// </summary>
        public static readonly float DefaultSpringStiffness = 1800.0f;

        /// <summary>
        /// Default damping of the spring, against the camera's velocity.
        /// </summary>
        public static readonly float DefaultSpringDamping = 600.0f;

        /// <summary>
        /// Default mass of the camera on the spring.
        /// </summary>
        public static readonly float DefaultCameraMass = 50.0f;

        #endregion

        #region Fields

        private Actor mAttachedActor;
        private Vector3 mAttachedActorOffset;
        private Vector3 mDesiredPosition;
        private bool mSpringEnabled;
        private float mSpringStiffness;
        private float mSpringDamping;
        private float mCameraMass;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the actor followed.
        /// </summary>
        public Actor AttachedActor
        {
            get { return mAttachedActor; }
            set { mAttachedActor = value; }
        }

        /// <summary>
        /// Gets or sets the camera's offset from the actor, in the actor's frame.
        /// </summary>
        public Vector3 AttachedActorOffset
        {
            get { return mAttachedActorOffset; }
            set { mAttachedActorOffset = value; }
        }

        /// <summary>
        /// Gets the position the camera is pulled towards.
        /// </summary>
        public Vector3 DesiredPosition
        {
            get { return mDesiredPosition; }
        }

        /// <summary>
        /// Gets or sets whether the camera follows on a spring rather than sitting on its desired
        /// position.
        /// </summary>
        public bool SpringEnabled
        {
            get { return mSpringEnabled; }
            set { mSpringEnabled = value; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ChaseCameraComponent"/> class.
        /// </summary>
        public ChaseCameraComponent(Game game)
            : base(game)
        {
            mSpringEnabled = true;
            mSpringStiffness = DefaultSpringStiffness;
            mSpringDamping = DefaultSpringDamping;
            mCameraMass = DefaultCameraMass;
        }

        #region Public Methods

        /// <summary>
        /// Puts the camera on its desired position at rest.
        /// </summary>
        public override void Reset()
        {
            if (mAttachedActor != null)
            {
                UpdateWorldPositions();
                mPosition = mDesiredPosition;
            }
            mVelocity = Vector3.Zero;
            UpdateProjectionMatrix();
            UpdateViewMatrix();
        }

        /// <summary>
        /// Moves the camera towards the actor's trailing position and rebuilds the view matrix.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            if (mAttachedActor != null)
            {
                UpdateWorldPositions();
                if (mSpringEnabled)
                {
                    float elapsedSeconds = (float)gameTime.ElapsedGameTime.TotalSeconds;
                    Vector3 force = (-mSpringStiffness * (mPosition - mDesiredPosition)) - (mSpringDamping * mVelocity);
                    mVelocity += (force / mCameraMass) * elapsedSeconds;
                    mPosition += mVelocity * elapsedSeconds;
                }
                else
                {
                    mVelocity = Vector3.Zero;
                    mPosition = mDesiredPosition;
                }
                UpdateViewMatrix();
            }
        }

        #endregion

        /// <summary>
        /// Turns the offsets into world positions in the actor's frame.
        /// </summary>
        protected override void UpdateWorldPositions()
        {
            mOrientation = mAttachedActor.Orientation;
            mDirection = mAttachedActor.Direction;

            Matrix frame = Matrix.Identity;
            frame.Forward = mDirection;
            frame.Up = mOrientation;
            frame.Right = Vector3.Cross(mDirection, mOrientation);
            mRight = frame.Right;

            mDesiredPosition = mAttachedActor.Position + Vector3.TransformNormal(mAttachedActorOffset, frame);
            mLookAt = mAttachedActor.Position + Vector3.TransformNormal(mLookAtOffset, frame);
        }
    }
}
