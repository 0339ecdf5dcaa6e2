/*
 * AnimatedDynamicActor: clips from the model's Tag play on its bones while the actor walks its
 * waypoints, wrap at their duration, and AnimationTypeConverter offers their names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace Bespoke.Games.Framework.Tests
{
    [Collection("Game")]
    public class AnimatedDynamicActorTests
    {
        /// <summary>
        /// Built anew for each test, so every test starts with no clip, time zero and no waypoints.
        /// </summary>
        private readonly AnimatedActorProbe mActor;

        public AnimatedDynamicActorTests(GameFixture fixture)
        {
            // Bone 0 moves one unit up the X axis every quarter second.
            List<Keyframe> keyframes = new List<Keyframe>();
            for (int i = 0; i < 4; i++)
            {
                // Keyframes at 0, 0.25, 0.5 and 0.75 s move bone 0 to X = 0, 1, 2 and 3 in a
                // 1-second clip.
                keyframes.Add(new Keyframe(0, TimeSpan.FromSeconds(i * 0.25), Matrix.CreateTranslation(i, 0, 0)));
            }
            Model model = TestModels.Cube(fixture.Game.GraphicsDevice);
            // The actor looks up clips by name in this dictionary stored in the model's Tag.
            model.Tag = new Dictionary<string, AnimationClip> { { "Wave", new AnimationClip(TimeSpan.FromSeconds(1), keyframes) } };
            mActor = new AnimatedActorProbe(model);
        }

        private class AnimatedActorProbe : AnimatedDynamicActor
        {
            public AnimatedActorProbe(Model model)
                : base(null, "Walker", model, null)
            {
            }

            public Vector3 BoneOffset
            {
                // Exposes the protected bone transform so the tests can see which keyframe was
                // applied.
                get { return mBoneTransforms[0].Translation; }
            }
        }

        /// <summary>
        /// Supplies only Instance, through which the converter reaches the actor's clip names.
        /// Every other member is inert.
        /// </summary>
        private class ActorContext : ITypeDescriptorContext
        {
            public object Instance { get; set; }
            public IContainer Container { get { return null; } }
            public PropertyDescriptor PropertyDescriptor { get { return null; } }
            public void OnComponentChanged() { }
            public bool OnComponentChanging() { return true; }
            public object GetService(Type serviceType) { return null; }
        }

        [Fact]
        public void ClipPlaybackAdvancesKeyframesWhileTheActorWalks()
        {
            mActor.CurrentAnimation = "Wave";
            // At 100 units per second toward a waypoint 1000 units down −Z, the actor is still
            // walking throughout the test.
            mActor.Speed = 100;
            mActor.AddWaypoint(new Vector3(0, 0, -1000));

            // At 300 ms the keyframes at 0 and 250 ms have been applied, so the next index is 2
            // and the offset is 1. The actor has moved 100 × 0.3 = 30.
            mActor.Update(GameFixture.Frame(300));
            Assert.Equal(2, mActor.CurrentKeyframe);
            Assert.Equal(new Vector3(1, 0, 0), mActor.BoneOffset);
            Assert.Equal(-30.0f, mActor.Position.Z, 3);

            // At 800 ms all four keyframes have been applied, so the index is 4 and the offset is
            // 3.
            mActor.Update(GameFixture.Frame(500));
            Assert.Equal(4, mActor.CurrentKeyframe);
            Assert.Equal(new Vector3(3, 0, 0), mActor.BoneOffset);

            // Past the end the clip starts again from the bind pose.
            mActor.Update(GameFixture.Frame(300));
            // 1100 ms wraps at the 1 s duration to 100 ms. Only the 0 ms keyframe is applied, so
            // the offset returns to zero while the walk continues to 110 in total.
            Assert.Equal(100.0, mActor.CurrentTime.TotalMilliseconds, 3);
            Assert.Equal(1, mActor.CurrentKeyframe);
            Assert.Equal(Vector3.Zero, mActor.BoneOffset);
            Assert.Equal(-110.0f, mActor.Position.Z, 3);

            AnimationTypeConverter converter = new AnimationTypeConverter();
            ActorContext context = new ActorContext { Instance = mActor };
            Assert.True(converter.GetStandardValuesSupported(context));
            Assert.Equal("Wave", Assert.Single(converter.GetStandardValues(context)));
        }

        [Fact]
        public void UnknownClipThrows_NoClipStandsStill()
        {
            // A name missing from the Tag dictionary is refused when it is set.
            Assert.Throws<ArgumentException>(() => mActor.CurrentAnimation = "Run");

            mActor.CurrentAnimation = "Wave";
            mActor.Update(GameFixture.Frame(300));
            // Clearing the clip makes the next Update reset the time and the keyframe index to
            // zero.
            mActor.CurrentAnimation = null;
            mActor.Update(GameFixture.Frame(300));
            Assert.Equal(TimeSpan.Zero, mActor.CurrentTime);
            Assert.Equal(0, mActor.CurrentKeyframe);
        }
    }
}
