/*
 * One keyframe of an animation clip: the transform a bone takes at a time from the clip's start.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// A bone transform at a point in time.
    /// </summary>
    public class Keyframe
    {
        private int mBone;
        private TimeSpan mTime;
        private Matrix mTransform;

        /// <summary>
        /// Gets the index of the bone animated.
        /// </summary>
        public int Bone
        {
            get { return mBone; }
        }

        /// <summary>
        /// Gets the time from the start of the clip.
        /// </summary>
        public TimeSpan Time
        {
            get { return mTime; }
        }

        /// <summary>
        /// Gets the bone's transform relative to its parent.
        /// </summary>
        public Matrix Transform
        {
            get { return mTransform; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Keyframe"/> class.
        /// </summary>
        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            mBone = bone;
            mTime = time;
            mTransform = transform;
        }
    }
}
