/*
 * Stands in for the writer half of XNA's Skinned Model sample: writes an AnimationClipContent to the
 * .xnb (duration in ticks, keyframe count, then bone index, time in ticks and matrix of each
 * keyframe) for the framework's AnimationClipReader, which turns it into an AnimationClip.
 */
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace SkinnedModelPipeline
{
    /// <summary>
    /// Writes animation clips for Bespoke.Games.Framework.AnimationClipReader.
    /// </summary>
    [ContentTypeWriter]
    public class AnimationClipWriter : ContentTypeWriter<AnimationClipContent>
    {
        /// <summary>
        /// Writes the clip.
        /// </summary>
        protected override void Write(ContentWriter output, AnimationClipContent value)
        {
            output.Write(value.Duration.Ticks);
            output.Write(value.Keyframes.Count);
            foreach (KeyframeContent keyframe in value.Keyframes)
            {
                output.Write(keyframe.Bone);
                output.Write(keyframe.Time.Ticks);
                output.Write(keyframe.Transform);
            }
        }

        /// <summary>
        /// Names the framework's clip type as the run-time type.
        /// </summary>
        public override string GetRuntimeType(TargetPlatform targetPlatform)
        {
            return "Bespoke.Games.Framework.AnimationClip, Bespoke.Games.Framework";
        }

        /// <summary>
        /// Names the framework's reader.
        /// </summary>
        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return "Bespoke.Games.Framework.AnimationClipReader, Bespoke.Games.Framework";
        }
    }
}
