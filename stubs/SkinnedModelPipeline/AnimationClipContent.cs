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
        /// <summary>
        /// Initializes a new instance of the <see cref="KeyframeContent"/> class.
        /// </summary>
        public KeyframeContent(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }

        /// <summary>Gets the index of the model bone animated.</summary>
        public int Bone { get; private set; }

        /// <summary>Gets the time from the start of the clip.</summary>
        public TimeSpan Time { get; private set; }

        /// <summary>Gets the bone's transform relative to its parent.</summary>
        public Matrix Transform { get; private set; }
    }

    /// <summary>
    /// An animation clip: its length and its keyframes in time order.
    /// </summary>
    public class AnimationClipContent
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnimationClipContent"/> class.
        /// </summary>
        public AnimationClipContent(TimeSpan duration, List<KeyframeContent> keyframes)
        {
            Duration = duration;
            Keyframes = keyframes;
        }

        /// <summary>Gets the length of the clip.</summary>
        public TimeSpan Duration { get; private set; }

        /// <summary>Gets the keyframes in time order.</summary>
        public List<KeyframeContent> Keyframes { get; private set; }
    }
}
