/*
 * Trains a statistical ink classifier on generated strokes, then checks its labels, a save and
 * load round trip, hand-computed feature values, and the covariance and weight arithmetic. Stroke
 * turns a polyline into jittered, timestamped touch points. Sample uses it to draw one of four
 * shapes at a random size and place, and Trained gathers eight samples per shape before calling
 * SetWeights. Every generated point reads and advances the shared static clock. Because each test
 * seeds its own Random, training and test samples come out the same on every run. Zigzag builds a
 * tiny stroke whose features can be worked out by hand.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Bespoke.Common.LinearAlgebra;
using Bespoke.MultiTouch.Framework;
using Bespoke.MultiTouch.Framework.Ink;
using Xunit;

namespace ClassifierTests
{
    using Assert = Xunit.Assert;

    public class InkClassifierTests
    {
        /// <summary>
        /// Shared by every helper and only ever moved forward, so timestamps rise within a stroke
        /// and later strokes start after earlier ones.
        /// </summary>
        private static DateTime sClock = new DateTime(2008, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        // One stroke through the given corners, a jittered touch point about every 4 pixels and 10 ms.
        private static Stroke Stroke(Random random, params Point[] corners)
        {
            List<FtirPoint> points = new List<FtirPoint>();
            for (int leg = 1; leg < corners.Length; leg++)
            {
                int dx = corners[leg].X - corners[leg - 1].X, dy = corners[leg].Y - corners[leg - 1].Y;
                // Roughly one point per 4 pixels of leg length, with at least 4: a 100-pixel leg
                // gives 100 / 4 = 25 steps, and a 10-pixel leg gives 2, raised to 4.
                int steps = Math.Max(4, (int)Math.Sqrt(dx * dx + dy * dy) / 4);
                for (int i = 0; i < steps; i++)
                {
                    // Point i sits i/steps of the way along the leg, using integer division, plus
                    // a jitter of -1, 0 or 1 on each axis. The upper bound of Next is exclusive.
                    // The leg's end corner is not added here, because the next leg's i = 0 adds
                    // it.
                    points.Add(new FtirPoint(new Rectangle(corners[leg - 1].X + dx * i / steps + random.Next(-1, 2), corners[leg - 1].Y + dy * i / steps + random.Next(-1, 2), 6, 6), sClock));
                    // Consecutive points are 8 to 12 ms apart, since Next(5) yields 0 to 4.
                    sClock = sClock.AddMilliseconds(8 + random.Next(5));
                }
            }
            // The last corner is added without jitter, and a 200 ms gap then separates this stroke
            // from the next one.
            points.Add(new FtirPoint(new Rectangle(corners[corners.Length - 1], new Size(6, 6)), sClock));
            sClock = sClock.AddMilliseconds(200);
            return new Stroke(points);
        }

        // 0 = line to the right, 1 = vee, 2 = ell, 3 = plus (two strokes).
        private static InkSegment Sample(Random random, int kind)
        {
            // Shape size ranges from 80 to 139 and the origin from 0 to 199 on each axis.
            int s = 80 + random.Next(60), x = random.Next(200), y = random.Next(200);
            InkSegment segment = new InkSegment();
            switch (kind)
            {
                case 0: segment.AddStroke(Stroke(random, new Point(x, y), new Point(x + s, y))); break;
                case 1: segment.AddStroke(Stroke(random, new Point(x, y), new Point(x + s / 2, y + s), new Point(x + s, y))); break;
                case 2: segment.AddStroke(Stroke(random, new Point(x, y), new Point(x, y + s), new Point(x + s / 2, y + s))); break;
                default:
                    // The plus is a horizontal stroke followed by a vertical one, crossing at the
                    // centre.
                    segment.AddStroke(Stroke(random, new Point(x, y + s / 2), new Point(x + s, y + s / 2)));
                    segment.AddStroke(Stroke(random, new Point(x + s / 2, y), new Point(x + s / 2, y + s)));
                    break;
            }
            return segment;
        }

        private static readonly string[] sNames = { "Line", "Vee", "Ell", "Plus" };

        private static TrainedSymbolCollection Trained(Random random)
        {
            TrainedSymbolCollection symbols = new TrainedSymbolCollection();
            for (int kind = 0; kind < sNames.Length; kind++)
            {
                // The key and the symbol's name are the same string, and ClassifyAll reads that
                // name back from the result.
                symbols.Add(sNames[kind], new TrainedSymbol(sNames[kind]));
                for (int i = 0; i < 8; i++)
                {
                    symbols[sNames[kind]].AddSample(Sample(random, kind));
                }
            }
            // Called only after every sample has been added, because the classifier uses the
            // weights it computes.
            symbols.SetWeights();
            return symbols;
        }

        private static string[] ClassifyAll(TrainedSymbolCollection symbols, InkSegment[] segments)
        {
            StatisticalClassifier classifier = new StatisticalClassifier(symbols);
            return Array.ConvertAll(segments, segment => classifier.ClassifySymbol(segment).Symbol.Symbol);
        }

        [Fact]
        public void TrainedSymbolsClassifyNewSamplesAndNothingTrainedGivesNull()
        {
            // Training and test samples come from the same generator in sequence, so reordering
            // any Sample call changes all the data that follows it.
            Random random = new Random(3);
            TrainedSymbolCollection symbols = Trained(random);
            InkSegment[] tests = { Sample(random, 0), Sample(random, 1), Sample(random, 2), Sample(random, 3), Sample(random, 1) };

            Assert.Equal(new[] { "Line", "Vee", "Ell", "Plus", "Vee" }, ClassifyAll(symbols, tests));
            // A clear match reports a probability of 100.0.
            Assert.Equal(100.0, new StatisticalClassifier(symbols).ClassifySymbol(tests[0]).Probability);
            // An empty collection yields a null result rather than a throw.
            Assert.Null(new StatisticalClassifier(new TrainedSymbolCollection()).ClassifySymbol(tests[0]));
        }

        [Fact]
        public void SavedSymbolsLoadBackWithSameResults()
        {
            Random random = new Random(4);
            TrainedSymbolCollection symbols = Trained(random);
            InkSegment[] tests = { Sample(random, 0), Sample(random, 1), Sample(random, 2), Sample(random, 3) };
            string file = Path.GetTempFileName();
            try
            {
                symbols.Save(file);
                // Save writes to a path, while Load reads from the file's bytes.
                TrainedSymbolCollection loaded = TrainedSymbolCollection.Load(File.ReadAllBytes(file));
                // Weights are recomputed for the loaded collection before it classifies anything.
                loaded.SetWeights();

                Assert.Equal(ClassifyAll(symbols, tests), ClassifyAll(loaded, tests));
                // Keys come back in the order they were added.
                Assert.Equal(sNames, loaded.Keys);
                Stroke saved = symbols["Plus"].Samples[3].Strokes[1], read = loaded["Plus"].Samples[3].Strokes[1];
                Assert.Equal(saved.ID, read.ID);
                Assert.Equal(saved.FtirPoints, read.FtirPoints);
                Assert.Equal(symbols["Vee"].InitialWeight, loaded["Vee"].InitialWeight, 9);
            }
            finally
            {
                File.Delete(file);
            }
        }

        // Corners (0,0), (3,0), (3,4), (6,4), one every secondsPerStep, as zero-size touch points.
        private static InkSegment Zigzag(double secondsPerStep)
        {
            Point[] corners = { new Point(0, 0), new Point(3, 0), new Point(3, 4), new Point(6, 4) };
            List<FtirPoint> points = new List<FtirPoint>();
            for (int i = 0; i < corners.Length; i++)
            {
                // Zero-size rectangles put each point exactly on its corner. Points are
                // secondsPerStep apart, so the stroke lasts 3 × secondsPerStep.
                points.Add(new FtirPoint(new Rectangle(corners[i], Size.Empty), sClock.AddSeconds(i * secondsPerStep)));
            }
            sClock = sClock.AddSeconds(10);
            InkSegment segment = new InkSegment();
            segment.AddStroke(new Stroke(points));
            return segment;
        }

        [Fact]
        public void FeatureValuesOfKnownSegment()
        {
            InkSegment segment = Zigzag(1);
            // The bounding box is 6 by 4, so its diagonal is sqrt(36 + 16). The first-to-last
            // distance from (0,0) to (6,4) is the same.
            double diagonal = Math.Sqrt(52);
            Dictionary<InkSegment.Features, double> expected = new Dictionary<InkSegment.Features, double>
            {
                // Initial direction uses the third point: (3,4).
                { InkSegment.Features.InitialAngleCosine, 0.6 }, { InkSegment.Features.InitialAngleSine, 0.8 },
                { InkSegment.Features.BoundingBoxLength, diagonal }, { InkSegment.Features.BoundingBoxDiagonalAngle, Math.Atan(4.0 / 6) },
                { InkSegment.Features.TotalStrokeDistance, diagonal },
                { InkSegment.Features.FirstLastAngleCosine, 6 / diagonal }, { InkSegment.Features.FirstLastAngleSine, 4 / diagonal },
                // Every step counts; the turn at (3,0) is to the left, -pi/2, the one at (3,4) back, +pi/2.
                { InkSegment.Features.TotalSegmentLength, 10 }, { InkSegment.Features.TotalAngleTraversed, 0 },
                { InkSegment.Features.TotalAngleTraversedAbsolute, Math.PI }, { InkSegment.Features.TotalSquaredAngleTraversed, Math.PI * Math.PI / 2 },
                // 4 pixels in 10^7 ticks, squared.
                { InkSegment.Features.MaximumSpeedSquared, 16e-14 }, { InkSegment.Features.Duration, 3 },
            };
            // Fails whenever a feature is added to the enum without an expected value here.
            Assert.Equal(Enum.GetValues(typeof(InkSegment.Features)).Length, expected.Count);
            foreach (KeyValuePair<InkSegment.Features, double> entry in expected)
            {
                Assert.Equal(entry.Value, segment.GetFeatureValue(entry.Key), 5);
            }
            // 4 pixels per second is 4e-7 pixels per tick, and squared that is 16e-14. Scaling by
            // 1e14 gives 16.
            Assert.Equal(16, segment.MaximumSpeedSquared * 1e14, 9);

            // A two-point stroke: its one step is counted too.
            InkSegment line = new InkSegment();
            // (0,0) to (3,4) one second apart gives a length of 5 and a squared speed of 25e-14.
            line.AddStroke(new Stroke(new List<FtirPoint> { new FtirPoint(new Rectangle(0, 0, 0, 0), sClock), new FtirPoint(new Rectangle(3, 4, 0, 0), sClock.AddSeconds(1)) }));
            Assert.Equal(5, line.GetFeatureValue(InkSegment.Features.TotalSegmentLength), 9);
            Assert.Equal(25, line.MaximumSpeedSquared * 1e14, 9);
        }

        [Fact]
        public void CovarianceCommonMatrixAndWeightsOfSmallSet()
        {
            TrainedSymbolCollection symbols = new TrainedSymbolCollection();
            symbols.Add("A", new TrainedSymbol("A"));
            symbols.Add("B", new TrainedSymbol("B"));
            // Same shape drawn in 1 s and in 3 s; B twice the same.
            symbols["A"].AddSample(Zigzag(1.0 / 3));
            symbols["A"].AddSample(Zigzag(1));
            symbols["B"].AddSample(Zigzag(1));
            symbols["B"].AddSample(Zigzag(1));
            // Feature enum values double as row and column indices into the covariance matrices.
            int d = (int)InkSegment.Features.Duration, c = (int)InkSegment.Features.InitialAngleCosine;

            Assert.Equal(2, symbols["A"].GetFeatureVariances()[InkSegment.Features.Duration], 9);
            Matrix a = symbols["A"].GetCovarianceMatrix();
            Assert.Equal(2, a[d, d], 9);
            // Only Duration differs between A's samples, so every cross term is exactly zero.
            Assert.Equal(0, a[c, d]);
            // (2 + 0) / (4 samples - 2 symbols)
            Assert.Equal(1, symbols.GetCommonCovarianceMatrix()[d, d], 9);

            int size = Enum.GetValues(typeof(InkSegment.Features)).Length;
            // With the identity as the common covariance, each weight equals A's mean feature
            // value, for example Duration 2 and InitialAngleCosine 0.6.
            Matrix identity = new Matrix(size);
            for (int i = 0; i < size; i++)
            {
                identity[i, i] = 1;
            }
            Dictionary<InkSegment.Features, double> weights = symbols["A"].SetWeights(identity);
            Assert.Equal(2, weights[InkSegment.Features.Duration], 9);
            Assert.Equal(0.6, weights[InkSegment.Features.InitialAngleCosine], 6);
            // Squares of A's mean features: cosine and sine, the diagonal squared twice, the box
            // angle, the first-last cosine and sine, length 100, pi², (pi²/2)², and duration 2² =
            // 4. TotalAngleTraversed adds 0, and the mean squared speed of about 8e-13 is too
            // small to matter at 4 decimals.
            double squares = 0.36 + 0.64 + 52 + Math.Pow(Math.Atan(4.0 / 6), 2) + 52 + 36.0 / 52 + 16.0 / 52 + 100
                + Math.PI * Math.PI + Math.Pow(Math.PI, 4) / 4 + 4;
            Assert.Equal(-squares / 2, symbols["A"].InitialWeight, 4);
        }
    }
}
