/*
 * Stands in for the SkinnedModelProcessor of XNA's Skinned Model sample, which the framework's
 * content pipeline table names for ContentType.SkinnedModel (AnimatedDynamicActor) but which is
 * not served. MonoGame's ModelProcessor keeps a model's bones (every node becomes one, with its
 * rest transform) but drops the animations the importer read; this processor runs ModelProcessor
 * and then gathers every node's animations into clips by name, each keyframe naming the model bone
 * its channel drives, and stores them in ModelContent.Tag as a dictionary of clip names, which
 * AnimatedDynamicActor plays. Meshes are rigid parts hung on the animated bones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace SkinnedModelPipeline
{
    /// <summary>
    /// A model processor that keeps the animation clips in the model's Tag.
    /// </summary>
    [ContentProcessor(DisplayName = "Skinned Model - Bespoke")]
    public class SkinnedModelProcessor : ModelProcessor
    {
        /// <summary>
        /// Builds the model and its clips; a model without animations, or a channel for a node
        /// that is not a bone of the model, is an error.
        /// </summary>
        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            ModelContent model = base.Process(input, context);

            Dictionary<string, int> boneIndices = new Dictionary<string, int>();
            foreach (ModelBoneContent bone in model.Bones)
            {
                if (!String.IsNullOrEmpty(bone.Name) && !boneIndices.ContainsKey(bone.Name))
                {
                    boneIndices.Add(bone.Name, bone.Index);
                }
            }

            Dictionary<string, TimeSpan> durations = new Dictionary<string, TimeSpan>();
            Dictionary<string, List<KeyframeContent>> keyframes = new Dictionary<string, List<KeyframeContent>>();
            CollectAnimations(input, boneIndices, durations, keyframes);

            if (keyframes.Count == 0)
            {
                throw new InvalidContentException("The model has no animations.", input.Identity);
            }

            Dictionary<string, AnimationClipContent> clips = new Dictionary<string, AnimationClipContent>();
            foreach (KeyValuePair<string, List<KeyframeContent>> clip in keyframes)
            {
                if (durations[clip.Key] <= TimeSpan.Zero)
                {
                    throw new InvalidContentException("Animation " + clip.Key + " has no duration.", input.Identity);
                }

                // A stable sort keeps the channels' order among keyframes of the same time.
                List<KeyframeContent> sorted = clip.Value.OrderBy(keyframe => keyframe.Time).ToList();
                clips.Add(clip.Key, new AnimationClipContent(durations[clip.Key], sorted));
                context.Logger.LogMessage("Animation {0}: {1} keyframes over {2}.", clip.Key, sorted.Count, durations[clip.Key]);
            }

            model.Tag = clips;
            return model;
        }

        /// <summary>
        /// Adds the animations of the node and its descendants to the clips of the same name.
        /// </summary>
        private static void CollectAnimations(NodeContent node, Dictionary<string, int> boneIndices,
            Dictionary<string, TimeSpan> durations, Dictionary<string, List<KeyframeContent>> keyframes)
        {
            foreach (KeyValuePair<string, AnimationContent> animation in node.Animations)
            {
                List<KeyframeContent> clipKeyframes;
                if (!keyframes.TryGetValue(animation.Key, out clipKeyframes))
                {
                    clipKeyframes = new List<KeyframeContent>();
                    keyframes.Add(animation.Key, clipKeyframes);
                    durations.Add(animation.Key, TimeSpan.Zero);
                }
                if (animation.Value.Duration > durations[animation.Key])
                {
                    durations[animation.Key] = animation.Value.Duration;
                }

                foreach (KeyValuePair<string, AnimationChannel> channel in animation.Value.Channels)
                {
                    int boneIndex;
                    if (!boneIndices.TryGetValue(channel.Key, out boneIndex))
                    {
                        throw new InvalidContentException("Animation " + animation.Key + " drives " + channel.Key +
                            ", which is not a bone of the model.", node.Identity);
                    }
                    foreach (AnimationKeyframe keyframe in channel.Value)
                    {
                        clipKeyframes.Add(new KeyframeContent(boneIndex, keyframe.Time, keyframe.Transform));
                    }
                }
            }

            foreach (NodeContent child in node.Children)
            {
                CollectAnimations(child, boneIndices, durations, keyframes);
            }
        }
    }
}
