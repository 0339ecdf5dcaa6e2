/*
 * Collects ink samples for one named symbol and derives linear-classifier statistics from them.
 * GetFeatureVector gives the per-feature mean over all samples. GetFeatureVariances and
 * GetCovarianceMatrix give the summed squared and cross deviations from that mean. SetWeights
 * turns the mean and a supplied inverted common covariance matrix into per-feature weights plus an
 * initial weight. The mean vector and covariance matrix are cached, every sample change marks both
 * stale, and Load and Save read and write the samples in matching order.
 */
using System;
using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;
using Bespoke.MultiTouch.Framework.Ink;
using System.Collections.Generic;
using System.IO;
using System.Collections.ObjectModel;

namespace Bespoke.MultiTouch.Framework.Ink
{
    public class TrainedSymbol
    {
        private string mSymbol;
        private InkSegmentCollection mSamples;
        private Dictionary<InkSegment.Features, double> mFeatureVector;
        private Matrix mCovarianceMatrix;
        private bool mFeatureVectorNeedsCalculation;
        private bool mCovarianceMatrixNeedsCalculation;
        /// <summary>
        /// mWeights is null and mInitialWeight zero until SetWeights runs.
        /// </summary>
        private Dictionary<InkSegment.Features, double> mWeights;
        private double mInitialWeight;

        public string Symbol
        {
            get { return mSymbol; }
        }

        public ReadOnlyCollection<InkSegment> Samples
        {
            get { return mSamples.AsReadOnly(); }
        }

        public Dictionary<InkSegment.Features, double> Weights
        {
            get { return mWeights; }
        }

        public double InitialWeight
        {
            get { return mInitialWeight; }
        }


        public TrainedSymbol(string symbol)
        {
            mSymbol = symbol;
            mSamples = new InkSegmentCollection();
            mFeatureVectorNeedsCalculation = true;
            mCovarianceMatrixNeedsCalculation = true;
        }

        /// <summary>
        /// Format: symbol string, Int32 sample count, then each sample as InkSegment.Load reads it,
        /// the same order Save writes. Samples pass through AddSample, so each loaded one must have
        /// at least one stroke.
        /// </summary>
        public static TrainedSymbol Load(BinaryReader reader)
        {
            string symbol = reader.ReadString();
            TrainedSymbol loadedSymbol = new TrainedSymbol(symbol);
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                InkSegment sample = InkSegment.Load(reader);
                loadedSymbol.AddSample(sample);
            }
            return loadedSymbol;
        }
		public void Save(BinaryWriter writer)
		{
			writer.Write(mSymbol);
			writer.Write(mSamples.Count);
			foreach (InkSegment sample in mSamples)
			{
				sample.Save(writer);
			}
		}
        
        /// <summary>
        /// Every sample must have at least one stroke; adding one invalidates both caches.
        /// </summary>
        public void AddSample(InkSegment sample)
        {
            Assert.ParamIsNotNull("sample", sample);
            Assert.IsTrue("sample", (sample.Strokes.Length > 0));
            mSamples.Add(sample);
            mFeatureVectorNeedsCalculation = true;
            mCovarianceMatrixNeedsCalculation = true;
        }
        /// <summary>
        /// The caches are invalidated even when the sample was not in the collection.
        /// </summary>
        public void RemoveSample(InkSegment sample)
        {
            Assert.ParamIsNotNull("sample", sample);
            mSamples.Remove(sample);
            mFeatureVectorNeedsCalculation = true;
            mCovarianceMatrixNeedsCalculation = true;
        }

        /// <summary>
        /// Mean of each feature over the samples, added in Enum.GetValues order; for example,
        /// values 2, 4, 6 give 4. With no samples the cached result is empty.
        /// </summary>
        public Dictionary<InkSegment.Features, double> GetFeatureVector()
        {
            if (mFeatureVectorNeedsCalculation)
            {
                mFeatureVector = new Dictionary<InkSegment.Features, double>();
                if (mSamples.Count > 0)
                {
                    foreach (InkSegment.Features feature in (InkSegment.Features[])Enum.GetValues(typeof(InkSegment.Features)))
                    {
                        double mean = 0;
                        foreach (InkSegment sample in mSamples)
                        {
                            mean += InkSegment.GetFeatureValueFromSample(feature, sample);
                        }
                        mFeatureVector.Add(feature, mean / mSamples.Count);
                    }
                }
                mFeatureVectorNeedsCalculation = false;
            }
            return mFeatureVector;
        }

        /// <summary>
        /// Not cached and not divided by the sample count: values 2, 4, 6 around mean 4 give 4 + 0
        /// + 4 = 8. Empty when there are no samples.
        /// </summary>
        public Dictionary<InkSegment.Features, double> GetFeatureVariances()
        {
            Dictionary<InkSegment.Features, double> variances = new Dictionary<InkSegment.Features, double>();
            Dictionary<InkSegment.Features, double> featureVector = GetFeatureVector();
            foreach (InkSegment.Features feature in featureVector.Keys)
            {
                double featureVariance = 0;
                foreach (InkSegment inkSegment in mSamples)
                {
                    double diff = InkSegment.GetFeatureValueFromSample(feature, inkSegment) - featureVector[feature];
                    featureVariance += (diff * diff);
                }
                variances.Add(feature, featureVariance);
            }
            return variances;
        }

        /// <summary>
        /// Entry [i, j] is the sum over samples of (feature i minus mean i) times (feature j minus
        /// mean j), not divided by the count. Rows and columns follow the key order of the mean
        /// dictionary, and the diagonal matches GetFeatureVariances.
        /// </summary>
        public Matrix GetCovarianceMatrix()
        {
            if (mCovarianceMatrixNeedsCalculation)
            {
                Dictionary<InkSegment.Features, double> featureVector = GetFeatureVector();
                mCovarianceMatrix = new Matrix(featureVector.Keys.Count, featureVector.Keys.Count);
                int featureRow = 0;
                foreach (InkSegment.Features rowFeature in featureVector.Keys)
                {
                    double rowFeatureValue = featureVector[rowFeature];
                    int featureCol = 0;
                    foreach (InkSegment.Features colFeature in featureVector.Keys)
                    {
                        double colFeatureValue = featureVector[colFeature];
                        double covariance = 0;
                        foreach (InkSegment sample in mSamples)
                        {
                            double rowSampleValue = InkSegment.GetFeatureValueFromSample(rowFeature, sample);
                            double colSampleValue = InkSegment.GetFeatureValueFromSample(colFeature, sample);
                            covariance += ((rowSampleValue - rowFeatureValue) * (colSampleValue - colFeatureValue));
                        }
                        mCovarianceMatrix[featureRow, featureCol] = covariance;
                        featureCol++;
                    }
                    featureRow++;
                }
                mCovarianceMatrixNeedsCalculation = false;
            }
            return mCovarianceMatrix;
        }

        /// <summary>
        /// The weight of feature j is the sum over i of matrix[i, j] times mean i, with i and j in
        /// Enum.GetValues order, so the supplied matrix must use that feature order. The initial
        /// weight is minus one half of the sum of weight times mean. Example with one feature:
        /// matrix [0.5] and mean 4 give weight 2 and initial weight -4. At least one sample is
        /// needed, because otherwise the mean dictionary is empty and the lookups throw.
        /// </summary>
        public Dictionary<InkSegment.Features, double> SetWeights(Matrix invertedCommonCovarianceMatrix)
        {
            mWeights = new Dictionary<InkSegment.Features, double>();
            Dictionary<InkSegment.Features, double> featureVector = GetFeatureVector();
            int col = 0;
            foreach (InkSegment.Features feature in (InkSegment.Features[]) Enum.GetValues(typeof(InkSegment.Features)))
            {
                double value = 0;
                int row = 0;
                foreach (InkSegment.Features matrixFeature in (InkSegment.Features[]) Enum.GetValues(typeof(InkSegment.Features)))
                {
                    value += (invertedCommonCovarianceMatrix[row, col] * featureVector[matrixFeature]);
                    row++;
                }
                mWeights.Add(feature, value);
                col++;
            }

            double sum = 0;
            foreach (InkSegment.Features feature in (InkSegment.Features[])Enum.GetValues(typeof(InkSegment.Features)))
            {
                sum += (mWeights[feature] * featureVector[feature]);
            }

            mInitialWeight = sum / -2;

            return mWeights;
        }

        public override string ToString()
        {
            return mSymbol;
        }
    }


}
