/*
 * Stands in for the build-time half of XNA's Skinned Model sample (SkinnedModelPipeline), which the
 * framework's content pipeline table names but which is not served: one animation clip as the
 * processor builds it, written to the .xnb by AnimationClipWriter and read back at run time as
 * Bespoke.Games.Framework.AnimationClip.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace SkinnedModelPipeline
{
    /// <summary>
    /// One keyframe: the transform a model bone takes, relative to its parent, at a time into the clip.
    /// </summary>
    public class KeyframeContent
    {
        #region Fields

        private int mBone;
        private TimeSpan mTime;
        private Matrix mTransform;

        #endregion

        #region Properties

        /// <summary>Gets the index of the model bone animated.</summary>
        public int Bone
        {
            get { return mBone; }
        }

        /// <summary>Gets the time from the start of the clip.</summary>
        public TimeSpan Time
        {
            get { return mTime; }
        }

        /// <summary>Gets the bone's transform relative to its parent.</summary>
        public Matrix Transform
        {
            get { return mTransform; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyframeContent"/> class.
        /// </summary>
        public KeyframeContent(int bone, TimeSpan time, Matrix transform)
        {
            mBone = bone;
            mTime = time;
            mTransform = transform;
        }
    }

    /// <summary>
    /// An animation clip: its length and its keyframes in time order.
    /// </summary>
    public class AnimationClipContent
    {
        #region Fields

        private TimeSpan mDuration;
        private List<KeyframeContent> mKeyframes;

        #endregion

        #region Properties

        /// <summary>Gets the length of the clip.</summary>
        public TimeSpan Duration
        {
            get { return mDuration; }
        }

        /// <summary>Gets the keyframes in time order.</summary>
        public List<KeyframeContent> Keyframes
        {
            get { return mKeyframes; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationClipContent"/> class.
        /// </summary>
        public AnimationClipContent(TimeSpan duration, List<KeyframeContent> keyframes)
        {
            mDuration = duration;
            mKeyframes = keyframes;
        }
    }
}
