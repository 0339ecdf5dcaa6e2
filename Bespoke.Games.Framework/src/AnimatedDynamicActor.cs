/*
 * A dynamic actor that plays named animation clips on its model's bones. The clips come from the
 * model's Tag when the content processor stored them there as a dictionary of clip names, or are
 * added to AnimationClips. While a clip plays, each update advances the clip time (wrapping at its
 * duration), applies every keyframe reached to its bone and rebuilds the absolute bone transforms
 * the model is drawn with.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// A dynamic actor with animation clips.
    /// </summary>
    public class AnimatedDynamicActor : DynamicActor
    {
        #region Fields

        private Dictionary<string, AnimationClip> mAnimationClips;
        private string mCurrentAnimation;
        private AnimationClip mCurrentClip;
        private TimeSpan mCurrentTime;
        private int mCurrentKeyframe;
        private Matrix[] mBindPose;
        private Matrix[] mLocalBoneTransforms;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the animation clips by name.
        /// </summary>
        [Browsable(false)]
        public Dictionary<string, AnimationClip> AnimationClips
        {
            get { return mAnimationClips; }
        }

        /// <summary>
        /// Gets the names of the animation clips.
        /// </summary>
        [Browsable(false)]
        public List<string> Animations
        {
            get { return new List<string>(mAnimationClips.Keys); }
        }

        /// <summary>
        /// Gets or sets the name of the clip playing (null or empty for none). Setting a clip
        /// starts it from its beginning; an unknown name throws.
        /// </summary>
        [TypeConverter(typeof(AnimationTypeConverter))]
        [Description("The animation clip playing.")]
        public string CurrentAnimation
        {
            get { return mCurrentAnimation; }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    mCurrentClip = null;
                }
                else if (!mAnimationClips.TryGetValue(value, out mCurrentClip))
                {
                    throw new ArgumentException("Unknown animation clip: " + value);
                }
                mCurrentAnimation = value;
                mCurrentTime = TimeSpan.Zero;
                mCurrentKeyframe = 0;
                Array.Copy(mBindPose, mLocalBoneTransforms, mBindPose.Length);
            }
        }

        /// <summary>
        /// Gets the time into the clip playing.
        /// </summary>
        [Browsable(false)]
        public TimeSpan CurrentTime
        {
            get { return mCurrentTime; }
        }

        /// <summary>
        /// Gets the number of keyframes of the clip applied so far in its current loop.
        /// </summary>
        [Browsable(false)]
        public int CurrentKeyframe
        {
            get { return mCurrentKeyframe; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="AnimatedDynamicActor"/> class.
        /// </summary>
        public AnimatedDynamicActor(ContentItem contentItem, string name, Model model, ICamera camera)
            : base(contentItem, name, model, camera)
        {
            mSceneObjectType = SceneObjectType.AnimatedActor;

            IDictionary<string, AnimationClip> clips = model.Tag as IDictionary<string, AnimationClip>;
            mAnimationClips = (clips != null) ? new Dictionary<string, AnimationClip>(clips) : new Dictionary<string, AnimationClip>();

            mBindPose = new Matrix[model.Bones.Count];
            model.CopyBoneTransformsTo(mBindPose);
            mLocalBoneTransforms = (Matrix[])mBindPose.Clone();
        }

        #region Public Methods

        /// <summary>
        /// Moves the actor, then advances the clip playing.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (mCurrentClip == null || mCurrentClip.Keyframes == null)
            {
                return;
            }

            mCurrentTime += gameTime.ElapsedGameTime;
            if (mCurrentClip.Duration > TimeSpan.Zero && mCurrentTime >= mCurrentClip.Duration)
            {
                // Start the next loop from the bind pose.
                mCurrentTime = TimeSpan.FromTicks(mCurrentTime.Ticks % mCurrentClip.Duration.Ticks);
                mCurrentKeyframe = 0;
                Array.Copy(mBindPose, mLocalBoneTransforms, mBindPose.Length);
            }

            IList<Keyframe> keyframes = mCurrentClip.Keyframes;
            while (mCurrentKeyframe < keyframes.Count && keyframes[mCurrentKeyframe].Time <= mCurrentTime)
            {
                Keyframe keyframe = keyframes[mCurrentKeyframe];
                if (keyframe.Bone >= 0 && keyframe.Bone < mLocalBoneTransforms.Length)
                {
                    mLocalBoneTransforms[keyframe.Bone] = keyframe.Transform;
                }
                mCurrentKeyframe++;
            }

            // Bones are listed parents first, so each parent's absolute transform is ready.
            for (int i = 0; i < mBoneTransforms.Length; i++)
            {
                ModelBone parent = mModel.Bones[i].Parent;
                mBoneTransforms[i] = (parent == null) ? mLocalBoneTransforms[i] : mLocalBoneTransforms[i] * mBoneTransforms[parent.Index];
            }
        }

        #endregion
    }
}
