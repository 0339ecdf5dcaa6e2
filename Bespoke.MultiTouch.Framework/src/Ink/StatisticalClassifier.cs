using System;
using System.Collections.Generic;
using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;

namespace Bespoke.MultiTouch.Framework.Ink
{
    /// <summary>
    /// Represents a "statistical" <see cref="IClassifier"/> according to Rubine Ink algorithm.
    /// </summary>
    public class StatisticalClassifier : IClassifier
    {
        private TrainedSymbolCollection mTrainedSymbols;

        /// <summary>
        /// Gets or sets the trained symbols used by the classifier.
        /// </summary>
        /// <exception cref="ArgumentNullException">If an attempt is made to set this property to null.</exception>
        public TrainedSymbolCollection TrainedSymbols
        {
            get { return mTrainedSymbols; }
            set
            {
                Assert.ParamIsNotNull("value", value);
                mTrainedSymbols = value;
            }
        }

        /// <summary>
        /// Initializes a new <see cref="StatisticalClassifier"/> instance.
        /// </summary>
        /// <param name="trainedSymbols">Trained symbols for use in the classification.</param>
        /// <exception cref="ArgumentNullException">If trainedSymbols is null.</exception>
        public StatisticalClassifier(TrainedSymbolCollection trainedSymbols)
        {
            Assert.ParamIsNotNull("trainedSymbols", trainedSymbols);
            mTrainedSymbols = trainedSymbols;
        }


        /// <summary>
        /// Computes the features of an ink segment and returns the most likely symbol matching the ink segment.
        /// </summary>
        /// <param name="inkSegment">The ink segment to classify.</param>
        /// <returns>Returns the symbol most likely matching the ink segment.</returns>
        public ClassifiedSymbol ClassifySymbol(InkSegment inkSegment)
        {
            Assert.ParamIsNotNull("inkSegment", inkSegment);

            ClassifiedSymbol classifiedSymbol = null;
            Dictionary<TrainedSymbol, Double> computedScores = new Dictionary<TrainedSymbol, double>();

            foreach (TrainedSymbol sample in mTrainedSymbols.Values)
            {
                // Linear score: the symbol's initial weight plus the sum of weight times feature
                // value over every InkSegment.Features value.
                Double computedScore = sample.InitialWeight;
                foreach (InkSegment.Features feature in (InkSegment.Features[])Enum.GetValues(typeof(InkSegment.Features)))
                    computedScore += sample.Weights[feature] * inkSegment.GetFeatureValue(feature);
                
                // Indexed by TrainedSymbol instance, so every symbol gets exactly one score.
                computedScores.Add(sample, computedScore);
            }

            KeyValuePair<TrainedSymbol, Double> classifiedSample = new KeyValuePair<TrainedSymbol, Double>();
            foreach (KeyValuePair<TrainedSymbol, Double> sample in computedScores)
            {
                // A null Key marks "nothing chosen yet"; because the comparison is strictly
                // greater, the first symbol enumerated wins ties.
                if (classifiedSample.Key == null)
                    classifiedSample = sample;
                else if (sample.Value > classifiedSample.Value)
                    classifiedSample = sample;
            }

            // With no trained symbols nothing is chosen and the method returns null.
            if (classifiedSample.Key != null)
                classifiedSymbol = new ClassifiedSymbol(classifiedSample.Key, 100.0);
                

            return classifiedSymbol;
        }
    }
}
