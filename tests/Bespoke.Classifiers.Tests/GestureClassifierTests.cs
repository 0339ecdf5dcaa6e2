/*
 * Tests the gesture classifier from start to end: synthetic accelerometer gestures are built from
 * seeded random numbers, trained per player, classified, saved and loaded back, and the tests
 * check feature values, covariance matrices and weights against numbers worked out by hand. The
 * helpers build on one another: Point makes one timed reading, Sample builds a noisy gesture of a
 * given kind from points, and TrainedSet trains one gesture name per kind for player one. Each
 * test makes its own Random with a fixed seed, so the samples, and so the classification results,
 * are the same on every run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bespoke.Common.LinearAlgebra;
using Bespoke.Common.Wiimote;
using Bespoke.GestureClassifier.Framework;
using Xunit;

namespace ClassifierTests
{
    using Assert = Xunit.Assert;

    public class GestureClassifierTests
    {
        private static readonly DateTime sStart = new DateTime(2009, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Puts the reading on all three axes, with an empty button state and a time that is the
        /// given seconds after the fixed start.
        /// </summary>
        private static WiimotePoint Point(double x, double y, double z, double seconds)
        {
            AccelState accelState = new AccelState();
            accelState.X = (float)x;
            accelState.Y = (float)y;
            accelState.Z = (float)z;
            return new WiimotePoint(accelState, new ButtonState(), sStart.AddSeconds(seconds));
        }

        // A noisy thrust and stop along one axis (0 = X, 1 = Y) or a turn in the X-Z plane (2).
        private static Gesture Sample(Random random, int kind)
        {
            Gesture gesture = new Gesture();
            // Each sample has 30 to 44 readings with a strength of 1.5 to 2.5. Phase runs from 0
            // to 2π over the readings, so the wave makes one full swing out and back. Readings are
            // 8 to 12 ms apart.
            int count = 30 + random.Next(15);
            double strength = 1.5 + random.NextDouble(), seconds = 0;
            for (int i = 0; i < count; i++)
            {
                double phase = 2 * Math.PI * i / (count - 1), wave = strength * Math.Sin(phase);
                // Kinds 0 and 2 put the sine wave on X and kind 1 puts it on Y. Z stays at 1
                // except for kind 2, where it follows the cosine and dips to 1 - strength at
                // mid-phase, turning the path through the X-Z plane.
                double[] a = { kind == 1 ? 0 : wave, kind == 1 ? wave : 0, kind == 2 ? 1 + strength * (Math.Cos(phase) - 1) / 2 : 1 };
                gesture.AddPoint(Point(a[0] + random.NextDouble() * 0.1, a[1] + random.NextDouble() * 0.1, a[2] + random.NextDouble() * 0.1, seconds));
                seconds += 0.008 + random.Next(5) / 1000.0;
            }
            return gesture;
        }

        private static TrainedGestureSet TrainedSet(Random random)
        {
            TrainedGestureSet set = new TrainedGestureSet();
            // The index of each name is the kind passed to Sample, so Sample(random, k) is a new
            // example of names[k].
            string[] names = { "Swipe", "Punch", "Circle" };
            for (int kind = 0; kind < names.Length; kind++)
            {
                TrainedGesture trainedGesture = new TrainedGesture(names[kind], PlayerIndex.One);
                for (int i = 0; i < 8; i++)
                {
                    trainedGesture.AddSample(Sample(random, kind));
                }
                set.TrainedGestureCollections[PlayerIndex.One].Add(names[kind], trainedGesture);
            }
            // Weights are set once every gesture has its samples, before any classifier uses the
            // collection.
            set.TrainedGestureCollections[PlayerIndex.One].SetWeights();
            return set;
        }

        private static string[] ClassifyAll(TrainedGestureCollection trained, Gesture[] gestures)
        {
            StatisticalClassifier classifier = new StatisticalClassifier(trained);
            // Keeps only the name of the first result from each classification.
            return Array.ConvertAll(gestures, g => classifier.ClassifyGesture(g)[0].GestureName);
        }

        [Fact]
        public void TrainedGesturesClassifyNewSamplesAndNothingTrainedGivesEmpty()
        {
            Random random = new Random(1);
            TrainedGestureSet set = TrainedSet(random);
            Gesture[] tests = { Sample(random, 0), Sample(random, 1), Sample(random, 2), Sample(random, 1) };

            Assert.Equal(new[] { "Swipe", "Punch", "Circle", "Punch" }, ClassifyAll(set.TrainedGestureCollections[PlayerIndex.One], tests));
            // With three well-separated kinds, the best match for a new Swipe is expected to get
            // the full probability of 100.
            Assert.Equal(100, new StatisticalClassifier(set.TrainedGestureCollections[PlayerIndex.One]).ClassifyGesture(tests[0])[0].Probability);
            // Player two has nothing trained in this set, so classification against that
            // collection gives no results.
            Assert.Empty(new StatisticalClassifier(set.TrainedGestureCollections[PlayerIndex.Two]).ClassifyGesture(tests[0]));
        }

        [Fact]
        public void SavedSetLoadsBackPerPlayerWithMultiGesturesAndSameResults()
        {
            Random random = new Random(2);
            TrainedGestureSet set = TrainedSet(random);
            TrainedGesture playerTwoPunch = new TrainedGesture("Punch", PlayerIndex.Two);
            playerTwoPunch.AddSample(Sample(random, 1));
            set.TrainedGestureCollections[PlayerIndex.Two].Add("Punch", playerTwoPunch);
            MultiGesture multiGesture = new MultiGesture("Punch");
            multiGesture.TrainedGestures.Add(PlayerIndex.One, set.TrainedGestureCollections[PlayerIndex.One]["Punch"]);
            multiGesture.TrainedGestures.Add(PlayerIndex.Two, playerTwoPunch);
            set.AddMultiGesture(multiGesture);
            Gesture[] tests = { Sample(random, 0), Sample(random, 1), Sample(random, 2) };
            string file = Path.GetTempFileName();
            try
            {
                set.Save(file);
                // Loads from the saved bytes here, and later from the path, so both Load overloads
                // are run.
                TrainedGestureSet loaded = TrainedGestureSet.Load(File.ReadAllBytes(file));
                TrainedGestureCollection one = loaded.TrainedGestureCollections[PlayerIndex.One];
                // Weights are set on the loaded collection before it classifies, just as
                // TrainedSet does for the original.
                one.SetWeights();

                Assert.Equal(ClassifyAll(set.TrainedGestureCollections[PlayerIndex.One], tests), ClassifyAll(one, tests));
                Assert.Equal(8, one["Circle"].Samples.Count);
                Assert.Equal(new[] { "Punch" }, loaded.TrainedGestureCollections[PlayerIndex.Two].Keys);
                Assert.Equal(PlayerIndex.Two, loaded.TrainedGestureCollections[PlayerIndex.Two]["Punch"].PlayerIndex);
                Assert.Empty(loaded.TrainedGestureCollections[PlayerIndex.Three]);
                // Assert.Same checks that the loaded multi-gesture points at the very objects in
                // the loaded player collections.
                Assert.Same(loaded.TrainedGestureCollections[PlayerIndex.Two]["Punch"], loaded.MultiGestures[0].TrainedGestures[PlayerIndex.Two]);
                Assert.Same(one["Punch"], loaded.MultiGestures[0].TrainedGestures[PlayerIndex.One]);
                Assert.Equal(Gesture.GetFeatureValueFromSample(Gesture.Features.MaximumSpeedSquared, playerTwoPunch.Samples[0]),
                    loaded.TrainedGestureCollections[PlayerIndex.Two]["Punch"].Samples[0].GetFeatureValue(Gesture.Features.MaximumSpeedSquared));

                // A multi-gesture naming a gesture the players do not hold fails the load.
                set.AddMultiGesture(new MultiGesture("Kick"));
                set.MultiGestures[1].TrainedGestures.Add(PlayerIndex.Three, new TrainedGesture("Kick", PlayerIndex.Three));
                set.Save(file);
                Exception error = Assert.Throws<Exception>(() => TrainedGestureSet.Load(file));
                Assert.Contains("[Three:Kick]", error.Message);
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void FeatureValuesOfKnownGesture()
        {
            // Steps (3,0,0) in 0.5 s then (0,4,0) in 0.5 s: a right-angle turn.
            Gesture gesture = new Gesture();
            // The readings are added out of time order. The expected TotalLength of 7 (3 + 4)
            // holds only if they are taken in time order; in the order added, the path would be 3
            // + 5 = 8.
            gesture.AddPoint(Point(3, 0, 0, 0.5));
            gesture.AddPoint(Point(0, 0, 0, 0));
            gesture.AddPoint(Point(3, 4, 0, 1));

            // Worked values: InitialDirection is (3,4,0) divided by its length 5.
            // MaximumSpeedSquared is (4 / 0.5)² = 64. MeanX is (0 + 3 + 3) / 3 = 2 and MeanY is 4
            // / 3.
            Dictionary<Gesture.Features, double> expected = new Dictionary<Gesture.Features, double>
            {
                { Gesture.Features.InitialDirectionX, 0.6 }, { Gesture.Features.InitialDirectionY, 0.8 }, { Gesture.Features.InitialDirectionZ, 0 },
                { Gesture.Features.BoundingBoxWidth, 3 }, { Gesture.Features.BoundingBoxHeight, 4 }, { Gesture.Features.BoundingBoxDepth, 0 },
                { Gesture.Features.BoundingBoxLength, 5 }, { Gesture.Features.FirstLastDistance, 5 }, { Gesture.Features.TotalLength, 7 },
                { Gesture.Features.TotalAngleTraversed, Math.PI / 2 }, { Gesture.Features.TotalSquaredAngleTraversed, Math.PI * Math.PI / 4 },
                { Gesture.Features.MaximumSpeedSquared, 64 }, { Gesture.Features.Duration, 1 },
                { Gesture.Features.MeanX, 2 }, { Gesture.Features.MeanY, 4.0 / 3 }, { Gesture.Features.MeanZ, 0 },
            };
            // Makes sure the table names every feature, so a feature added later cannot go
            // untested.
            Assert.Equal(Enum.GetValues(typeof(Gesture.Features)).Length, expected.Count);
            foreach (KeyValuePair<Gesture.Features, double> entry in expected)
            {
                Assert.Equal(entry.Value, gesture.GetFeatureValue(entry.Key), 9);
            }

            // A single reading has no direction, turn, speed or duration, and nothing is NaN.
            Gesture single = new Gesture();
            single.AddPoint(Point(1, 2, 3, 0));
            foreach (Gesture.Features feature in expected.Keys)
            {
                Assert.Equal(feature == Gesture.Features.MeanX ? 1 : feature == Gesture.Features.MeanY ? 2 : feature == Gesture.Features.MeanZ ? 3 : 0, single.GetFeatureValue(feature));
            }
        }

        // Two readings at one place: every feature is zero except MeanX (= x) and Duration (= seconds).
        private static Gesture Still(double x, double seconds)
        {
            Gesture gesture = new Gesture();
            gesture.AddPoint(Point(x, 0, 0, 0));
            gesture.AddPoint(Point(x, 0, 0, seconds));
            return gesture;
        }

        [Fact]
        public void CovarianceCommonMatrixAndWeightsOfSmallSet()
        {
            TrainedGestureCollection collection = new TrainedGestureCollection(PlayerIndex.One);
            collection.Add("A", new TrainedGesture("A"));
            collection.Add("B", new TrainedGesture("B"));
            collection["A"].AddSample(Still(1, 1));
            collection["A"].AddSample(Still(3, 2));
            collection["B"].AddSample(Still(5, 1));
            collection["B"].AddSample(Still(5, 3));
            int x = (int)Gesture.Features.MeanX, d = (int)Gesture.Features.Duration;

            Matrix a = collection["A"].GetCovarianceMatrix();
            // For A, MeanX is 1 and 3 and Duration is 1 and 2. Dividing by n - 1 = 1 gives a
            // variance of 2 for x, a covariance of (-1)(-0.5) + (1)(0.5) = 1, and a Duration
            // variance of 0.5.
            Assert.Equal(new[] { 2.0, 1.0, 0.5 }, new[] { a[x, x], a[x, d], a[d, d] });
            Assert.Equal(0.5, collection["A"].GetFeatureVariances()[Gesture.Features.Duration]);
            Matrix common = collection.GetCommonCovarianceMatrix();
            // (A + B) / (4 samples - 2 gestures)
            Assert.Equal(new[] { 1.0, 0.5, 0.5, 1.25, 0.0 }, new[] { common[x, x], common[x, d], common[d, x], common[d, d], common[0, 0] });

            int size = Enum.GetValues(typeof(Gesture.Features)).Length;
            Matrix identity = new Matrix(size);
            for (int i = 0; i < size; i++)
            {
                identity[i, i] = 1;
            }
            // With the identity matrix, each weight equals A's mean feature value: MeanX (1 + 3) /
            // 2 = 2, Duration (1 + 2) / 2 = 1.5, and TotalLength 0.
            Dictionary<Gesture.Features, double> weights = collection["A"].SetWeights(identity);
            Assert.Equal(2, weights[Gesture.Features.MeanX]);
            Assert.Equal(1.5, weights[Gesture.Features.Duration]);
            Assert.Equal(0, weights[Gesture.Features.TotalLength]);
            // InitialWeight is minus half the dot product of the weights with those means.
            Assert.Equal(-(2 * 2 + 1.5 * 1.5) / 2, collection["A"].InitialWeight);

            // The other features never vary, so the common matrix cannot be inverted.
            Exception error = Assert.Throws<Exception>(() => collection.SetWeights());
            Assert.Equal("Invalid Common Covariance Matrix", error.Message);
        }

        [Fact]
        public void EmptySampleIsRefused()
        {
            // A gesture with no readings is refused with ArgumentException when it is added as a
            // training sample.
            Assert.Throws<ArgumentException>(() => new TrainedGesture("A").AddSample(new Gesture()));
        }
    }
}
