/*
 * Stand-in for a frame of NaturalPoint's camera (the COM class NPCameraFrameClass). A frame of the
 * stand-in camera carries the head pose of one line of its pose file instead of the camera's
 * picture, so it holds no objects (LED blobs).
 */
using System;
using System.Collections;
using OptiTrack;

namespace NaturalPoint
{
    /// <summary>
    /// One frame of a stand-in camera: its id and the head pose it shows.
    /// </summary>
    public class CameraFrame : NPCameraFrame
    {
        private int mId;
        private double[] mPose;
        private bool mIsFreed;

        /// <summary>
        /// Creates a frame.
        /// </summary>
        /// <param name="id">The frame id.</param>
        /// <param name="pose">X, Y, Z, Yaw, Pitch and Roll.</param>
        public CameraFrame(int id, double[] pose)
        {
            mId = id;
            mPose = pose;
        }

        /// <summary>
        /// Gets the frame id.
        /// </summary>
        internal int Id
        {
            get { return mId; }
        }

        /// <summary>
        /// Gets whether Free was called.
        /// </summary>
        internal bool IsFreed
        {
            get { return mIsFreed; }
        }

        /// <summary>
        /// Gets a copy of the pose: X, Y, Z, Yaw, Pitch and Roll.
        /// </summary>
        internal double[] Pose
        {
            get
            {
                if (mIsFreed)
                {
                    throw new ObjectDisposedException("CameraFrame", "The frame was freed.");
                }
                return (double[])mPose.Clone();
            }
        }

        /// <summary>
        /// Gets an object of the frame; the frames of this camera hold none.
        /// </summary>
        public NPObject Item(int a_vlIndex)
        {
            throw new ArgumentOutOfRangeException("a_vlIndex", a_vlIndex, "The frame holds no objects.");
        }

        /// <summary>
        /// Enumerates the objects of the frame; the frames of this camera hold none.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new object[0].GetEnumerator();
        }

        /// <summary>
        /// Releases the frame; its pose cannot be read afterwards.
        /// </summary>
        public void Free()
        {
            mIsFreed = true;
        }
    }
}
