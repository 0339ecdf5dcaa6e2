/*
 * Bundles a clip's total length with its keyframe list; both are fixed at construction and only
 * read afterwards.
 */
using System;
using System.Collections.Generic;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Represents an animation clip specifying the duration of the animation
    /// and the collection of keyframes.
    /// </summary>
    public class AnimationClip
    {
        private TimeSpan mDuration;
        /// <summary>
        /// Holds the list that was passed in rather than a copy, so later changes the caller makes
        /// to that list show through Keyframes.
        /// </summary>
        private IList<Keyframe> mKeyframes;

        #region Properties

        /// <summary>
        /// The duration of the AnimationClip.
        /// </summary>
        public TimeSpan Duration
        {
            get { return mDuration; }
        }

        /// <summary>
        /// The collection of keyframes for this AnimationClip.
        /// </summary>
        public IList<Keyframe> Keyframes
        {
            get { return mKeyframes; }
        }

        #endregion

        /// <summary>
        /// Constructs a new instance of the AnimationClip class.
        /// </summary>
        public AnimationClip(TimeSpan duration, IList<Keyframe> keyframes)
        {
            // Values are stored as given, including a null list or a zero duration.
            mDuration = duration;
            mKeyframes = keyframes;
        }
    }
}
