using System;
using System.Collections.Generic;
using System.IO;
using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;

namespace Bespoke.MultiTouch.Framework.Ink
{
    /// <summary>
    /// Represents a collection of trained symbols used by <see cref="StatisticalClassifier"/>.
    /// </summary>
    public class TrainedSymbolCollection : Dictionary<string, TrainedSymbol>
    {
        /// <summary>
        /// Loads the trained symbols from the specified file.
        /// </summary>
        /// <param name="fileName">The file from which to load the trained symbols.</param>
        /// <returns>The collection of loaded trained symbols.</returns>
        public static TrainedSymbolCollection Load(string fileName)
        {
            // Checked first so a missing file fails with FileNotFoundException before any stream
            // is opened.
            if (!File.Exists(fileName))
                throw new FileNotFoundException();

            using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                return Load(new BinaryReader(stream));
        }

        /// <summary>
        /// Loads the trained symbols from the specified byte[] of data.
        /// </summary>
        /// <param name="trainingData">The trained symbols from including sample data.</param>
        /// <returns>The collection of loaded trained symbols.</returns>
        public static TrainedSymbolCollection Load(byte[] trainingData)
        {
            Assert.ParamIsNotNull("trainingData", trainingData);
            using (MemoryStream stream = new MemoryStream(trainingData))
                return Load(new BinaryReader(stream));
        }

        private static TrainedSymbolCollection Load(BinaryReader reader)
        {
            TrainedSymbolCollection trainedSymbols = new TrainedSymbolCollection();
            // The stream begins with an Int32 symbol count, followed by that many symbols written
            // by TrainedSymbol.Save; this must match the order Save writes.
            Int32 count = reader.ReadInt32();
            for (Int32 i = 0; i < count; i++)
            {
                TrainedSymbol trainedSymbol = TrainedSymbol.Load(reader);
                // Keyed by the symbol name, so two stored symbols with the same name make
                // Dictionary.Add throw ArgumentException.
                trainedSymbols.Add(trainedSymbol.Symbol, trainedSymbol);
            }
            return trainedSymbols;
        }

        /// <summary>
        /// Saves the trained symbols to the specified file.
        /// </summary>
        /// <param name="fileName">The file to which the trained symbols will be saved.</param>
        public void Save(string fileName)
        {
            using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                BinaryWriter writer = new BinaryWriter(stream);
                // Count is written before the symbols so Load knows how many records to read back.
                writer.Write(Count);
                foreach (TrainedSymbol trainedSymbol in this.Values)
                    trainedSymbol.Save(writer);
            }
        }

        /// <summary>
        /// Gets the common covariance matrix.  This matrix is computed as an average of all sample covariance matrices.
        /// </summary>
        /// <returns>The common covaraince matrix.</returns>
        public Matrix GetCommonCovarianceMatrix()
        {
            // NOTE: The averaged covariance matrix is returned here; its inverse is used in SetWeights().

            Int32 featureCount = Enum.GetValues(typeof(InkSegment.Features)).Length;
            Matrix averageSampleCovarianceMatrix = new Matrix(featureCount, featureCount);
            if (this.Count > 0)
            {
                // Each cell is the sum of that cell across all symbols' covariance matrices,
                // divided by total samples minus the number of symbols.
                for (Int32 row = 0; row < averageSampleCovarianceMatrix.rows; row++)
                {
                    for (Int32 column = 0; column < averageSampleCovarianceMatrix.cols; column++)
                    {
                        Double sumSquared = 0;
                        Int32 numberOfSamples = 0;
                        foreach (TrainedSymbol trainedSymbol in this.Values)
                        {
                            Matrix covarianceMatrix = trainedSymbol.GetCovarianceMatrix();
                            sumSquared += covarianceMatrix[row, column];
                            // The sample total is rebuilt for every cell; it is the same for all
                            // cells of one call.
                            numberOfSamples += trainedSymbol.Samples.Count;
                        }
                        // Worked example: 3 symbols with 10 samples each give a divisor of 30 - 3
                        // = 27. If every symbol has exactly one sample the divisor is zero, and
                        // the Double division yields infinity or NaN instead of throwing.
                        averageSampleCovarianceMatrix[row, column] = sumSquared / (numberOfSamples - this.Count);
                    }
                }
            }


            // With no symbols this is an all-zero featureCount by featureCount matrix, which
            // SetWeights then tries to invert.
            return averageSampleCovarianceMatrix;
        }

        /// <summary>
        /// Sets the weights in each of the trained symbols using the common covariance matrix inverse.
        /// </summary>
        public void SetWeights()
        {
            // All symbols share one inverse, so this must run again after any symbol is added,
            // removed or retrained.
            Matrix commonCovarianceMatrixInverse = this.GetCommonCovarianceMatrix().Inverse();
            foreach (TrainedSymbol trainedSymbol in this.Values)
                trainedSymbol.SetWeights(commonCovarianceMatrixInverse);
        }
    }
}
