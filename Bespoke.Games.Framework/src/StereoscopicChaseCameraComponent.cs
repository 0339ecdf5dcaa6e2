/*
 * Keeps a stereoscopic camera trailing an actor: each frame it derives a target position and
 * look-at point from the actor's pose, then either springs toward the target or jumps to it, and
 * finally rebuilds the projection and view matrices. The actor's Direction and Orientation give
 * the frame in which both offsets are expressed, so the camera turns with the actor. Keyboard
 * input read in the same update adjusts eye separation and cycles the display mode. An actor must
 * be attached before Update, Reset or DesiredPosition are used.
 */
using Microsoft.Xna.Framework;
namespace Bespoke.Games.Framework
{
	/// <summary>
	/// StereoscopicChaseCameraComponent is used to "chase" a BaseActor.  It sits at a distance behind the BaseActor, and points 
	/// at a distance in front of the BaseActor.  This camera can optionally use a spring to move the camera to the 
	/// desired position, giving a "delayed" effect which can look very nice in third-person games.
	/// </summary>
	public class StereoscopicChaseCameraComponent : StereoscopicCameraBase
	{
		private Actor mAttachedActor;
		private Vector3 mAttachedActorOffset;
		private Vector3 mDesiredPosition;
		private bool mSpringEnabled;
		private float mSpringStiffness;
		private float mSpringDamping;
		private float mCameraMass;

		/// <summary>
		/// Recomputes from the attached actor on every read, so it reflects the actor's current
		/// pose rather than the last Update.
		/// </summary>
		public Vector3 DesiredPosition
		{
			get
			{
				UpdateWorldPositions();
				return mDesiredPosition;
			}
		}

		/// <summary>
		/// Direction is delegated to the attached actor, so setting it turns the actor itself; with
		/// no actor attached the getter gives Vector3.Zero and the setter does nothing.
		/// </summary>
		public override Vector3 Direction
		{
			get { return mAttachedActor != null ? mAttachedActor.Direction : Vector3.Zero; }
			set
			{
				if (mAttachedActor != null)
				{
					mAttachedActor.Direction = value;
				}
			}
		}

		public Actor AttachedActor
		{
			get { return mAttachedActor; }
			set { mAttachedActor = value; }
		}

		public Vector3 AttachedActorOffset
		{
			get { return mAttachedActorOffset; }
			set { mAttachedActorOffset = value; }
		}

		public bool SpringEnabled
		{
			get { return mSpringEnabled; }
			set { mSpringEnabled = value; }
		}

		public float SpringStiffness
		{
			get { return mSpringStiffness; }
			set { mSpringStiffness = value; }
		}

		public float SpringDamping
		{
			get { return mSpringDamping; }
			set { mSpringDamping = value; }
		}

		public float CameraMass
		{
			get { return mCameraMass; }
			set { mCameraMass = value; }
		}

		public StereoscopicChaseCameraComponent() : this(null) { }
		/// <summary>
		/// Spring lag is on by default, with stiffness, damping and mass taken from
		/// ChaseCameraComponent's defaults.
		/// </summary>
		public StereoscopicChaseCameraComponent(Game game) : base(game)
		{
			mSpringEnabled = true;
			mSpringStiffness = ChaseCameraComponent.DefaultSpringStiffness;
			mSpringDamping = ChaseCameraComponent.DefaultSpringDamping;
			mCameraMass = ChaseCameraComponent.DefaultCameraMass;
		}

		/// <summary>
		/// Snaps the camera onto its target with zero velocity, so the spring starts at rest
		/// instead of swinging in from a stale position.
		/// </summary>
		public override void Reset()
		{
			UpdateWorldPositions();
			mVelocity = Vector3.Zero;
			mPosition = mDesiredPosition;
			UpdateProjectionMatrix();
			UpdateViewMatrices();
		}

		public override void Update(GameTime gameTime)
		{
			UpdateWorldPositions();
			if (mSpringEnabled)
			{
				float elapsedTime = (float)gameTime.ElapsedGameTime.TotalSeconds;
				Vector3 stretch = mPosition - mDesiredPosition;
				// Damped spring (Hooke's law): pull is proportional to how far the camera is from
				// its target, and damping opposes current velocity; e.g. stiffness 100, damping 0,
				// mass 1 and the camera 2 units past the target gives force -200.
				Vector3 force = (-mSpringStiffness * stretch) - (mSpringDamping * mVelocity);

				Vector3 acceleration = force / mCameraMass;
				// Explicit Euler step: velocity is updated first and the new velocity moves the
				// position, both scaled by the frame's elapsed seconds.
				mVelocity += acceleration * elapsedTime;
				mPosition += mVelocity * elapsedTime;
			}
			else
			{
				// Without the spring the camera is pinned to the target; velocity is zeroed so
				// re-enabling the spring starts from rest.
				mVelocity = Vector3.Zero;
				mPosition = mDesiredPosition;
			}

			// Check the keyboard state to see which keys are pressed and respond accordingly
			if (mKeyboardComponent != null)
			{
				// IsKeyDown is checked every frame, so holding a key changes the eye separation by
				// one increment per frame.
				if (mKeyboardComponent.IsKeyDown(mIpdIncreaseKey))
				{
					this.InterpupillaryDistance += mIpdIncrement;
				}
				if (mKeyboardComponent.IsKeyDown(mIpdDecreaseKey))
				{
					this.InterpupillaryDistance -= mIpdIncrement;
				}
				// The toggle uses the press edge, so one key press advances the display mode once
				// however long it is held.
				if (mKeyboardComponent.WasKeyPressedThisFrame(mStereoToggleKey))
				{
					IncrementDisplayMode();
				}
			}

			UpdateProjectionMatrix();
			UpdateViewMatrices();
		}

		protected override void UpdateWorldPositions()
		{
			// The actor's orientation is its up vector; with its direction as forward and their
			// cross product as right, TransformNormal turns the local offsets into world space.
			mOrientation = mAttachedActor.Orientation;

			Matrix posRotMat = Matrix.Identity;
			posRotMat.Forward = AttachedActor.Direction;
			posRotMat.Up = mOrientation;
			posRotMat.Right = Vector3.Cross(AttachedActor.Direction, mOrientation);
			mDesiredPosition = mAttachedActor.Position + Vector3.TransformNormal(mAttachedActorOffset, posRotMat);
			mLookAt = mAttachedActor.Position + Vector3.TransformNormal(mLookAtOffset, posRotMat);
		}
	}
}
