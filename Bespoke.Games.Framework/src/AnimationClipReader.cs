/*
 * Reads an animation clip from an .xnb: the duration in ticks, the keyframe count, then the bone
 * index, time in ticks and transform of each keyframe, as the SkinnedModelProcessor's writer puts
 * them (stubs/SkinnedModelPipeline). The clips of an animated model arrive this way in Model.Tag.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Content reader of <see cref="AnimationClip"/>.
    /// </summary>
    public class AnimationClipReader : ContentTypeReader<AnimationClip>
    {
        /// <summary>
        /// Reads one clip.
        /// </summary>
        protected override AnimationClip Read(ContentReader input, AnimationClip existingInstance)
        {
            TimeSpan duration = TimeSpan.FromTicks(input.ReadInt64());
            int keyframeCount = input.ReadInt32();
            List<Keyframe> keyframes = new List<Keyframe>(keyframeCount);
            for (int i = 0; i < keyframeCount; i++)
            {
                int bone = input.ReadInt32();
                TimeSpan time = TimeSpan.FromTicks(input.ReadInt64());
                keyframes.Add(new Keyframe(bone, time, input.ReadMatrix()));
            }
            return new AnimationClip(duration, keyframes);
        }
    }
}
