/*
 * A camera that keeps a stereo pair of view matrices besides its centre view: the two eyes sit
 * half the interpupillary distance to either side of the camera along its right vector and look
 * along parallel axes. Held keys change the eye separation and a toggle key cycles the display
 * mode, which picks the view matrix the camera hands out: the centre, the left eye or the right
 * eye. Derived cameras place the camera (UpdateWorldPositions) and call UpdateViewMatrices.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Base class of the stereoscopic cameras.
    /// </summary>
    public abstract class StereoscopicCameraBase : CameraComponentBase
    {
        /// <summary>
        /// The views a stereoscopic camera can hand out as its view matrix.
        /// </summary>
        public enum StereoscopicDisplayModes
        {
            /// <summary>
            /// The centre view, between the eyes.
            /// </summary>
            Monoscopic,

            /// <summary>
            /// The left eye's view.
            /// </summary>
            LeftEye,

            /// <summary>
            /// The right eye's view.
            /// </summary>
            RightEye
        }

        #region Defaults

        /// <summary>
        /// Default distance between the eyes in world units.
        /// </summary>
        public static readonly float DefaultInterpupillaryDistance = 6.5f;

        /// <summary>
        /// Default change of the eye distance per frame while a key is held.
        /// </summary>
        private static readonly float DefaultInterpupillaryDistanceIncrement = 0.1f;

        #endregion

        #region Fields

        /// <summary>Distance between the eyes.</summary>
        private float mInterpupillaryDistance;
        /// <summary>Change of the eye distance per frame while a key is held.</summary>
        protected float mIpdIncrement;
        /// <summary>Key that widens the eye distance.</summary>
        protected Keys mIpdIncreaseKey;
        /// <summary>Key that narrows the eye distance.</summary>
        protected Keys mIpdDecreaseKey;
        /// <summary>Key that cycles the display mode.</summary>
        protected Keys mStereoToggleKey;
        /// <summary>The current display mode.</summary>
        private StereoscopicDisplayModes mDisplayMode;
        /// <summary>View matrix of the left eye.</summary>
        private Matrix mLeftViewMatrix;
        /// <summary>View matrix of the right eye.</summary>
        private Matrix mRightViewMatrix;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the distance between the eyes; it does not go below zero.
        /// </summary>
        public float InterpupillaryDistance
        {
            get { return mInterpupillaryDistance; }
            set { mInterpupillaryDistance = MathHelper.Max(0.0f, value); }
        }

        /// <summary>
        /// Gets or sets the display mode.
        /// </summary>
        public StereoscopicDisplayModes DisplayMode
        {
            get { return mDisplayMode; }
            set { mDisplayMode = value; }
        }

        /// <summary>
        /// Gets the left eye's view matrix.
        /// </summary>
        public Matrix LeftViewMatrix
        {
            get { return mLeftViewMatrix; }
        }

        /// <summary>
        /// Gets the right eye's view matrix.
        /// </summary>
        public Matrix RightViewMatrix
        {
            get { return mRightViewMatrix; }
        }

        /// <summary>
        /// Gets the view matrix of the current display mode.
        /// </summary>
        public override Matrix ViewMatrix
        {
            get
            {
                switch (mDisplayMode)
                {
                    case StereoscopicDisplayModes.LeftEye:
                        return mLeftViewMatrix;
                    case StereoscopicDisplayModes.RightEye:
                        return mRightViewMatrix;
                    default:
                        return mViewMatrix;
                }
            }
        }

        #endregion

        /// <summary>
        /// Initializes the eye distance, the keys (OemPlus and OemMinus change the distance, F8
        /// cycles the display mode) and the monoscopic display mode.
        /// </summary>
        protected StereoscopicCameraBase(Game game)
            : base(game)
        {
            mInterpupillaryDistance = DefaultInterpupillaryDistance;
            mIpdIncrement = DefaultInterpupillaryDistanceIncrement;
            mIpdIncreaseKey = Keys.OemPlus;
            mIpdDecreaseKey = Keys.OemMinus;
            mStereoToggleKey = Keys.F8;
            mDisplayMode = StereoscopicDisplayModes.Monoscopic;
            mLeftViewMatrix = Matrix.Identity;
            mRightViewMatrix = Matrix.Identity;
        }

        #region Methods

        /// <summary>
        /// Moves to the next display mode, after the last back to the first.
        /// </summary>
        public void IncrementDisplayMode()
        {
            int displayMode = (int)mDisplayMode + 1;
            if (displayMode > (int)StereoscopicDisplayModes.RightEye)
            {
                displayMode = (int)StereoscopicDisplayModes.Monoscopic;
            }
            mDisplayMode = (StereoscopicDisplayModes)displayMode;
        }

        /// <summary>
        /// Rebuilds the centre view and the two eye views from the position, the point looked at
        /// and the up vector.
        /// </summary>
        protected void UpdateViewMatrices()
        {
            UpdateViewMatrix();

            Vector3 right = Vector3.Cross(mLookAt - mPosition, mOrientation);
            if (right.LengthSquared() > 0.0f)
            {
                right.Normalize();
            }
            Vector3 eyeOffset = right * (mInterpupillaryDistance / 2.0f);

            mLeftViewMatrix = CreateViewMatrix(mPosition - eyeOffset, mLookAt - eyeOffset, mOrientation, mLeftViewMatrix);
            mRightViewMatrix = CreateViewMatrix(mPosition + eyeOffset, mLookAt + eyeOffset, mOrientation, mRightViewMatrix);
        }

        #endregion
    }
}
