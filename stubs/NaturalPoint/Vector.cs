/*
 * Stand-in for NaturalPoint's head vector (the COM class NPVectorClass). Update takes the head pose
 * of a frame of the stand-in camera; X, Y, Z, Yaw, Pitch and Roll give that pose less the pose at the
 * last Reset, so Reset recentres on the current head position.
 */
using System;
using OptiTrack;

namespace NaturalPoint
{
    /// <summary>
    /// The head pose computed from the frames of a stand-in camera.
    /// </summary>
    public class Vector : NPVector, INPVector2, INPVector
    {
        private double[] mPose = new double[6];
        private double[] mCentre = new double[6];
        private bool mTracking;
        private object mDistance01;
        private object mDistance02;
        private object mDistance12;
        private object mDistanceOL;

        #region Pose

        /// <summary>
        /// Gets the turn left or right since the last Reset.
        /// </summary>
        public object Yaw
        {
            get { return Relative(3); }
        }

        /// <summary>
        /// Gets the tilt up or down since the last Reset.
        /// </summary>
        public object Pitch
        {
            get { return Relative(4); }
        }

        /// <summary>
        /// Gets the tilt to the side since the last Reset.
        /// </summary>
        public object Roll
        {
            get { return Relative(5); }
        }

        /// <summary>
        /// Gets the sideways movement since the last Reset.
        /// </summary>
        public object X
        {
            get { return Relative(0); }
        }

        /// <summary>
        /// Gets the vertical movement since the last Reset.
        /// </summary>
        public object Y
        {
            get { return Relative(1); }
        }

        /// <summary>
        /// Gets the movement towards or away from the camera since the last Reset.
        /// </summary>
        public object Z
        {
            get { return Relative(2); }
        }

        /// <summary>
        /// Gets whether a frame has been taken since the vector was made.
        /// </summary>
        public object Tracking
        {
            get { return mTracking; }
        }

        #endregion

        #region LED distances

        /// <summary>
        /// Gets or sets the distance between LED 0 and LED 1 of the clip.
        /// </summary>
        public object dist01
        {
            get { return mDistance01; }
            set { mDistance01 = value; }
        }

        /// <summary>
        /// Gets or sets the distance between LED 0 and LED 2 of the clip.
        /// </summary>
        public object dist02
        {
            get { return mDistance02; }
            set { mDistance02 = value; }
        }

        /// <summary>
        /// Gets or sets the distance between LED 1 and LED 2 of the clip.
        /// </summary>
        public object dist12
        {
            get { return mDistance12; }
            set { mDistance12 = value; }
        }

        /// <summary>
        /// Gets or sets the distance from the clip's LEDs to the head.
        /// </summary>
        public object distol
        {
            get { return mDistanceOL; }
            set { mDistanceOL = value; }
        }

        #endregion

        /// <summary>
        /// Takes the head pose of a frame of the stand-in camera.
        /// </summary>
        public void Update(NPCamera pCamera, NPCameraFrame pFrame)
        {
            if (pCamera == null)
            {
                throw new ArgumentNullException("pCamera");
            }
            CameraFrame frame = pFrame as CameraFrame;
            if (frame == null)
            {
                throw new ArgumentException("The frame is not a frame of the stand-in camera.", "pFrame");
            }
            mPose = frame.Pose;
            mTracking = true;
        }

        /// <summary>
        /// Recentres: the current pose becomes the zero pose.
        /// </summary>
        public void Reset()
        {
            mCentre = (double[])mPose.Clone();
        }

        /// <summary>
        /// Gets an LED point of the last frame; the frames of the stand-in camera carry a pose
        /// instead of points, so there is none.
        /// </summary>
        public NPPoint GetPoint(int nPoint)
        {
            throw new ArgumentOutOfRangeException("nPoint", nPoint, "The stand-in camera's frames carry no LED points.");
        }

        private object Relative(int index)
        {
            return mPose[index] - mCentre[index];
        }
    }
}
