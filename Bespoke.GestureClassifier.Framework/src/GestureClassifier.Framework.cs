using System;
using System.IO;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;
using Bespoke.Common.Wiimote;

namespace Bespoke.GestureClassifier.Framework
{
	#region ClassifiedGesture Class
	/// <summary>This class represents a Gesture that has already been classified</summary>
	public class ClassifiedGesture : IComparable<ClassifiedGesture>
	{
	///<summary>The name of the classified Gesture</summary>
	private string mGestureName;
	///<summary>The probability that the Gesture matches this ClassifiedGesture</summary>
	private double mProbability;

		///<summary>Gets the name of the classified Gesture</summary>
		public string GestureName
		{
			get {return mGestureName;}
		}

		///<summary>Gets the probability that the Gesture matches this ClassifiedGesture</summary>
		public double Probability
		{
			get {return mProbability;}
		}

	    #region Constructor
	    /// <summary>Constructor that assigns the gestureName and probability</summary>
	    /// <param name="gestureName">A string representing the name of the Gesture</param>
	    /// <param name="probability">A double representing the probability of the Gesture</param>
	    public ClassifiedGesture(string gestureName, double probability)
	    {
	    	mGestureName = gestureName;
	    	mProbability = probability;
	    }
	    #endregion
	
	    #region CompareTo Method
	    /// <summary>A method that compares this object to another classifier</summary>
	    /// <param name="other">An object of type ClassifiedGesture</param>
	    /// <returns>An int ordering the ClassifiedGestures by descending Probability</returns>
	    public int CompareTo(ClassifiedGesture other)
	    {
	    	// The comparison is negated so that sorting puts the highest probability first.
	    	return -(mProbability.CompareTo(other.mProbability));
	    }
	    #endregion
	}
	#endregion

	#region ClassifiedGestureCollection Class
	/// <summary>This class is a collection of ClassifiedGestures</summary>
	public class ClassifiedGestureCollection : List<ClassifiedGesture>
	{
	}
	#endregion

	#region StatisticalClassifier Class
	/// <summary>A class that Classifies Gestures statistically</summary>
	public class StatisticalClassifier : IClassifier
	{
	///<summary>A TrainedGestureCollection reference containing a collection of trained Gestures</summary>
	private TrainedGestureCollection mTrainedGestures;

		#region TrainedGestures Property
		/// <summary>Gets or sets the TrainedGestures</summary>
		public TrainedGestureCollection TrainedGestures
		{
			get {return mTrainedGestures;}
			set 
			{
				Assert.ParamIsNotNull("value", value);
				mTrainedGestures = value;
			}
		}
		#endregion

		#region Constructor
		/// <summary>Constructor that sets the TrainedGestures</summary>
		/// <param name="trainedGestures">A TrainedGestureCollection reference containing a collection of trained Gestures</param>
		public StatisticalClassifier(TrainedGestureCollection trainedGestures)
		{
			Assert.ParamIsNotNull("trainedGestures", trainedGestures);
			mTrainedGestures = trainedGestures;
		}
		#endregion

		#region ClassifyGesture Method
		/// <summary>A method that compares a Gesture on a test sample using statistics</summary>
		/// <param name="gesture">A Gesture referenec that represent the gesture to compare with the trained Gestures</param>
		/// <returns>A ClassifiedGestureCollection holding the best matching trained Gesture, if any</returns>
		public ClassifiedGestureCollection ClassifyGesture(Gesture gesture)
		{
			Assert.ParamIsNotNull("gesture", gesture);
			ClassifiedGestureCollection returnValue = new ClassifiedGestureCollection();
			Dictionary<TrainedGesture, double> decisionMatrix = new Dictionary<TrainedGesture, double>();

            // The score is the linear discriminant: the initial weight plus the weights dotted
            // with the test gesture's features. Weights stays null until SetWeights has run, so
            // classifying before training throws.
            foreach (TrainedGesture trainedGesture in mTrainedGestures.Values)
			{
				double result = trainedGesture.InitialWeight;
				foreach (Gesture.Features feature in Enum.GetValues(typeof(Gesture.Features)))
				{
					result += trainedGesture.Weights[feature] * gesture.GetFeatureValue(feature);
				}
				decisionMatrix.Add(trainedGesture, result);
			}

			// The default pair has a null Key, which marks that no entry has been taken yet.
			// Scores are compared only after the first entry, so negative scores still win
			// correctly.
			KeyValuePair<TrainedGesture, double> maxDecisionMatrixValue = new KeyValuePair<TrainedGesture, double>();
			foreach(KeyValuePair<TrainedGesture, double> entry in decisionMatrix)
			{
				if (maxDecisionMatrixValue.Key == null)
				{
					maxDecisionMatrixValue = entry;
				}
				else
				{
					// Strict greater-than keeps the first gesture found when scores tie.
					// Dictionary enumeration order decides which one that is.
					if (entry.Value > maxDecisionMatrixValue.Value)
					{
						maxDecisionMatrixValue = entry;
					}
				}
			}

			if (maxDecisionMatrixValue.Key != null)
			{
				// Only the single top match is returned, with a fixed probability of 100. The
				// result is an empty collection when no gestures are trained.
				returnValue.Add(new ClassifiedGesture(maxDecisionMatrixValue.Key.GestureName, 100));
			}

			return returnValue;
		}
		#endregion
	}
	#endregion

	#region MultiGesture Class
	/// <summary>This class is basically the exact same thing as a TrainedGestureCollection except that the 
	/// dictionary is stored with the index being a PlayerIndex and not the actual trained Gesture name.</summary>
	public class MultiGesture
	{
    ///<summary>A string representing the name of the MultiGesture</summary>
    private string mGestureName;
    ///<summary>A Dictionary reference containing a collection of TrainedGesturess</summary>
    private Dictionary<PlayerIndex, TrainedGesture> mTrainedGestures;

        #region GestureName Property
        /// <summary>Gets or sets the GestureName</summary>
        public string GestureName
        {
            get { return mGestureName; }
            set { mGestureName = value; }
        }
        #endregion

        #region TrainedGestures Property
        /// <summary>Gets the TrainedGestures</summary>
        public Dictionary<PlayerIndex, TrainedGesture> TrainedGestures
        {
            get { return mTrainedGestures; }
        }
        #endregion

        #region Constructor
        /// <summary>Constructor that sets the GestureName and creates a new mTrainedGestures instance</summary>
        /// <param name="gestureName">A string representing the name of the MultiGesture</param>
        public MultiGesture(string gestureName)
        {
            Assert.ParamIsNotNull("gestureName", gestureName);

            mGestureName = gestureName;

            mTrainedGestures = new Dictionary<PlayerIndex, TrainedGesture>();
        }
        #endregion

        #region Load Method
        /// <summary>Static method that takes in a binaryReader and a TrainedGestureSet reference and sets it all up</summary>
        /// <param name="reader">The BinaryReader reference to read from</param>
        /// <param name="trainedGestureSet">A TrainedGestureSet reference that contains a collection of 
        /// TrainedGestureCollections</param>
        /// <returns>A MultiGesture instance containing all the read in TrainedGestures</returns>
        public static MultiGesture Load(BinaryReader reader, TrainedGestureSet trainedGestureSet)
        {
            string gestureName = reader.ReadString();
            MultiGesture multiGesture = new MultiGesture(gestureName);

            int cnt = reader.ReadInt32();
            for (int i=0; i<cnt; i++)
            {
                PlayerIndex playerIndex = (PlayerIndex)Enum.Parse(typeof(PlayerIndex), reader.ReadString());

                string refGestureName = reader.ReadString();

                // A reference to a gesture missing from the loaded set fails the whole load rather
                // than being skipped.
                if (!trainedGestureSet.TrainedGestureCollections[playerIndex].ContainsKey(refGestureName))
                {
                    throw new Exception(string.Format("Could not find referenced gesture [{0}:{1}] in MultiGesture [{2}]", playerIndex, refGestureName, multiGesture.GestureName));
                }

                TrainedGesture refGesture = trainedGestureSet.TrainedGestureCollections[playerIndex][refGestureName];
                // The key is the gesture's own PlayerIndex, not the one just read. Both come from
                // the same collection, and a duplicate player within one MultiGesture throws
                // ArgumentException.
                multiGesture.mTrainedGestures.Add(refGesture.PlayerIndex, refGesture);
            }

            return multiGesture;
        }
        #endregion

        #region Save Method
        /// <summary>A write method that writes to a file</summary>
        /// <param name="writer">The binaryWriter reference to write to</param>
        public void Save(BinaryWriter writer)
        {
            writer.Write(mGestureName);

            writer.Write(mTrainedGestures.Count);

            // Each entry is written as the player name followed by the gesture name. Only
            // references are stored; the samples are saved by the player collections.
            foreach (TrainedGesture trainedGesture in mTrainedGestures.Values)
            {
                writer.Write(trainedGesture.PlayerIndex.ToString());
                writer.Write(trainedGesture.GestureName);
            }
        }
        #endregion
    }
	#endregion

	#region TrainedGestureSet Class
	/// <summary>This class represents a set of TrainedGestures.</summary>
	public class TrainedGestureSet
	{
    ///<summary>A Dictionary reference containing multiple TrainedGestureCollections for each PlayerIndex that
    ///exists on a system</summary> 
		private Dictionary<PlayerIndex, TrainedGestureCollection> mTrainedGestureCollections;

    ///<summary>A List reference containing MultiGesture references</summary>
		private List<MultiGesture> mMultiGestures;

        #region TrainedGestureCollections Property
        /// <summary>Gets the TrainedGestureCollections</summary>
        public Dictionary<PlayerIndex, TrainedGestureCollection> TrainedGestureCollections
        {
            get { return mTrainedGestureCollections; }
        }
        #endregion

        #region MultiGestures Property
        /// <summary>Gets a read only version of the mMultiGestures list</summary>
        public ReadOnlyCollection<MultiGesture> MultiGestures
        {
            get { return mMultiGestures.AsReadOnly(); }
        }
        #endregion

        #region Constructor
        /// <summary>Default constructor that creates a new instance of a TrainedGestureCollection as well as a list
        /// that contains TrainedGestures</summary>
        public TrainedGestureSet()
        {
            mTrainedGestureCollections = new Dictionary<PlayerIndex, TrainedGestureCollection>();
            foreach (PlayerIndex playerIndex in Enum.GetValues(typeof(PlayerIndex)))
            {
                mTrainedGestureCollections.Add(playerIndex, new TrainedGestureCollection(playerIndex));
            }

            mMultiGestures = new List<MultiGesture>();
        }
        #endregion

        #region Load Method
        /// <summary>Static method that takes in a fileName as a string and returns a new TrainedGestureSet</summary>
        /// <param name="fileName">A string representing the file name with Load</param>
        /// <returns>A new TrainedGestureSet</returns>
        public static TrainedGestureSet Load(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException();
            }

            // The reader is not disposed separately. Disposing the stream when the using block
            // ends is enough for reading.
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return Load(new BinaryReader(fileStream));
            }
        }

        /// <summary>Static method that takes in an array of bytes as the trainingSet and returns a new
        /// TrainedGestureSet</summary>
        /// <param name="trainingSet">An array of bytes containing the file from a train set</param>
        /// <returns>A new TrainedGestureSet</returns>
        public static TrainedGestureSet Load(byte[] trainingSet)
        {
            Assert.ParamIsNotNull("trainingData", trainingSet);

            using (MemoryStream memoryStream = new MemoryStream(trainingSet))
            {
                return Load(new BinaryReader(memoryStream));
            }
        }

        /// <summary>Static method that takes in a binaryReader reference as the parameter and returns a new TGS
        /// whcih reads from the binaryReader</summary>
        /// <param name="reader">The BinaryReader that contains the file to be read from</param>
        /// <returns>A new TrainedGestureSet</returns>
        private static TrainedGestureSet Load(BinaryReader reader)
        {
            TrainedGestureSet newTrainedGestureSet = new TrainedGestureSet();

            // The file holds one block per PlayerIndex in enum order, each block preceded by its
            // name. Save writes these blocks in dictionary insertion order, and that matches only
            // because the constructor adds the players in enum order.
            foreach (PlayerIndex playerIndex in Enum.GetValues(typeof(PlayerIndex)))
            {
                PlayerIndex currentPlayerIndex = (PlayerIndex)Enum.Parse(typeof(PlayerIndex), reader.ReadString());

                // A player name out of order means the stream is misaligned or was written with a
                // different enum, so reading stops here.
                Assert.IsTrue("PlayerIndex", currentPlayerIndex == playerIndex);

                newTrainedGestureSet.TrainedGestureCollections[playerIndex] = TrainedGestureCollection.Load(reader, playerIndex);
            }

            // MultiGestures are read after every player collection because each one refers to
            // gestures by player and name. Those gestures must already be loaded.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                MultiGesture multiGesture = MultiGesture.Load(reader, newTrainedGestureSet);

                newTrainedGestureSet.AddMultiGesture(multiGesture);
            }

            return newTrainedGestureSet;
        }
        #endregion

        #region Save Method
        /// <summary>A write method taht takes in a fileName as a string and writes to the file</summary>
        /// <param name="fileName">A string representing the file being opened to write to</param>
        public void Save(string fileName)
        {
            // The BinaryWriter is never flushed explicitly. Its output reaches the file because it
            // buffers nothing beyond the stream, which the using block closes.
            FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            using (fileStream)
            {
                BinaryWriter binaryWriter = new BinaryWriter(fileStream);

                // The write order here must match the read order in Load.
                foreach (TrainedGestureCollection collection in mTrainedGestureCollections.Values)
                {
                    binaryWriter.Write(collection.PlayerIndex.ToString());
                    collection.Save(binaryWriter);
                }

                binaryWriter.Write(mMultiGestures.Count);
                foreach (MultiGesture multiGesture in mMultiGestures)
                {
                    multiGesture.Save(binaryWriter);
                }
            }
        }
        #endregion

        #region AddMultiGesture Method
        /// <summary>A method that adds a MultiGesture</summary>
        /// <param name="multiGesture">A MultiGesture reference to be added to the collection</param>
        public void AddMultiGesture(MultiGesture multiGesture)
        {
        	Assert.ParamIsNotNull("multiGesture", multiGesture);
        	
            mMultiGestures.Add(multiGesture);
        }
        #endregion

        #region RemoveMultiGesture Method
        /// <summary>A method that removes a specified MultiGesture</summary>
        /// <param name="multiGesture">A MultiGesture reference to be removed</param>
        public void RemoveMultiGesture(MultiGesture multiGesture)
        {
        	Assert.ParamIsNotNull("multiGesture", multiGesture);
        	
            mMultiGestures.Remove(multiGesture);
        }
        #endregion
	}
	#endregion

	#region TrainedGesture Class
	/// <summary>This class represents a Gesture that has been trained from recorded samples.</summary>
	public class TrainedGesture
	{
    #region Fields
    ///<summary>A string representing the name of the TrainedGesture</summary>
    private string mGestureName;
    ///<summary>A PlayerIndex reference representing the playerIndex assigned to this TrainedGesture</summary>
    private PlayerIndex mPlayerIndex;
    ///<summary>A GestureCollection reference containing all the available Gesture samples</summary>
    private GestureCollection mSamples;
    ///<summary>A Dictionary reference of type Gesture.Features that maps each feature to its average over the samples</summary>
    private Dictionary<Gesture.Features, double> mFeatureVector;
    ///<summary>A Matrix reference into the covariance matrix.</summary>
    private Matrix mCovarianceMatrix;
    ///<summary>A private boolean flag property</summary>
    private bool mFeatureVectorNeedsCalculation=true;
    ///<summary>A private boolean flag property</summary>
    private bool mCovarianceMatrixNeedsCalculation=true;
    ///<summary>A Dictionary reference of type Gesture.Features that uses doubles to store the weights</summary>
    private Dictionary<Gesture.Features, double> mWeights;
    ///<summary>A double used to store a recently set initial weight</summary>
    private double mInitialWeight;
    #endregion

        #region GestureName Property
        /// <summary>Gets or sets the mGestureName</summary>
        public string GestureName
        {
            get {return mGestureName;}
            set {mGestureName = value;}
        }
        #endregion

        #region PlayerIndex Property
        /// <summary>Gets or sets the mPlayerIndex</summary>
        public PlayerIndex PlayerIndex
        {
            get { return mPlayerIndex; }
            set { mPlayerIndex = value; }
        }
        #endregion

        #region Samples Property
        /// <summary>Gets a read only collection of sample type GestureCollecction</summary>
        public ReadOnlyCollection<Gesture> Samples
        {
            get { return mSamples.AsReadOnly(); }
        }
        #endregion 

        #region Weights Property
        /// <summary>Gets the weights dictionary</summary>
        public Dictionary<Gesture.Features, double> Weights
        {
            get { return mWeights; }
        }
        #endregion
        
        #region InitialWeight Property
        /// <summary>Gets the initial weight</summary>
        public double InitialWeight
        {
            get { return mInitialWeight; }
        }
        #endregion

        #region Constructors
        /// <summary>Constructor which assigns the gesture to the first player by default</summary>
        /// <param name="gestureName">A string representing the name of the trained gesture to be constructed</param>
        public TrainedGesture(string gestureName )
            : this(gestureName, PlayerIndex.One)
        {
        }

        /// <summary>Constructor that takes in both the gestureName and playerIndex parameters</summary>
        /// <param name="gestureName">A string representing the name of the trained gesture to be constructed</param>
        /// <param name="playerIndex">A PlayerIndex reference representing the player for TrainedGesture</param>
        public TrainedGesture(string gestureName, PlayerIndex playerIndex)
        {
            mGestureName = gestureName;
            mPlayerIndex = playerIndex;
            mSamples = new GestureCollection();
            mFeatureVectorNeedsCalculation = true;
            mCovarianceMatrixNeedsCalculation = true;
        }
        #endregion

        #region Load Method
        /// <summary>This method loads the TrainedGestures based on the gestureName and playerIndex</summary>
        /// <param name="reader">A BinaryReader reference which is read from</param>
        /// <returns>A new TrainedGesture</returns>
        public static TrainedGesture Load(BinaryReader reader)
        {
            string gestureName = reader.ReadString();
            PlayerIndex playerIndex = (PlayerIndex)Enum.Parse(typeof(PlayerIndex), reader.ReadString());

            TrainedGesture gesture = new TrainedGesture(gestureName, playerIndex);

            // Samples go through AddSample, so the same checks apply as for live recording. A
            // stored empty sample throws here.
            GestureCollection gestureSamples = GestureCollection.Load(reader);
            foreach (Gesture sample in gestureSamples)
            {
                gesture.AddSample(sample);
            }
            return gesture;
        }
        #endregion

        #region Save Method
        /// <summary>A write method.  Writes to a file based on the TrainedGesture.</summary>
        /// <param name="writer">A BinaryWriter reference which is written to</param>
        public void Save(BinaryWriter writer)
        {
            writer.Write(mGestureName);
            writer.Write(mPlayerIndex.ToString());
            mSamples.Save(writer);
        }
        #endregion

        #region AddSample Method
        /// <summary>A method that adds a new gesture sample to a TrainedGesture</summary>
        /// <param name="sample">A Gesture reference which represents the gesture sample to be added</param>
        public void AddSample(Gesture sample)
        {
            Assert.ParamIsNotNull("sample", sample);
            // An empty sample would give no feature values to average, so it is refused.
            Assert.IsTrue("sample", sample.Points.Length > 0);
            mSamples.Add(sample);
            mFeatureVectorNeedsCalculation = true;
            mCovarianceMatrixNeedsCalculation = true;
        }
        #endregion

        #region RemoveSample Method
        /// <summary>A method that removes a sample from the TrainedGesture</summary>
        /// <param name="sample">A Gesture reference representing the gestures sample to be removed</param>
        public void RemoveSample(Gesture sample)
        {
            Assert.ParamIsNotNull("sample", sample);
            // The cached results are invalidated only when something was actually removed.
            if (mSamples.Remove(sample))
            {
                mFeatureVectorNeedsCalculation = true;
                mCovarianceMatrixNeedsCalculation = true;
            }
        }
        #endregion

        #region GetFeatureVector Method
        /// <summary>A method that averages each feature over all the samples</summary>
        /// <returns>A dictionary containing the feature vector</returns>
        public Dictionary<Gesture.Features, double> GetFeatureVector()
        {
            // The cached vector is returned by reference. Callers must not modify it, or later
            // covariance and weight calculations will change silently.
            if (mFeatureVectorNeedsCalculation)
            {
                mFeatureVector = new Dictionary<Gesture.Features, double>();

                // With no samples the vector stays empty. It is not filled with zeros, which
                // avoids dividing by a count of zero.
                if (mSamples.Count > 0)
                {
                    foreach (Gesture.Features feature in Enum.GetValues(typeof(Gesture.Features)))
                    {
                        double avg = 0;
                        foreach (Gesture sample in mSamples)
                        {
                            avg += Gesture.GetFeatureValueFromSample(feature, sample);
                        }

                        mFeatureVector.Add(feature, avg / mSamples.Count);
                    }
                }
                
                // We don't really need to recalculate this until there is a change
                mFeatureVectorNeedsCalculation = false;
            }
            return mFeatureVector;
        }
        #endregion

        #region GetFeatureVariances Method
        /// <summary>A method that calculates the summed squared deviation of each feature over the samples</summary>
        /// <returns>A dictionary containing the variances of the TrainedGestures of type Gesture.Features</returns>
        public Dictionary<Gesture.Features, double> GetFeatureVariances()
        {
            Dictionary<Gesture.Features, double> returnValue = new Dictionary<Gesture.Features, double>();

            Dictionary<Gesture.Features, double> featureVector = GetFeatureVector();

            foreach (Gesture.Features feature in featureVector.Keys)
            {
                double variance = 0;

                foreach (Gesture sample in mSamples)
                {
                    // This is the summed squared deviation, not divided by the count. It matches
                    // the diagonal of the covariance matrix.
                    double result = Gesture.GetFeatureValueFromSample(feature, sample) - featureVector[feature];
                    variance += result * result;
                }
                returnValue.Add(feature, variance);
            }

            return returnValue;
        }
        #endregion

        #region GetCovarianceMatrix Method
        /// <summary>This method calculates the an n by n matrix filled with the covariance of the samples
        /// where n is the number of features
        /// </summary>
        /// <returns>A Matrix reference referring to information in the covariance matrix</returns>
        public Matrix GetCovarianceMatrix()
        {
            if (mCovarianceMatrixNeedsCalculation)
            {
                Dictionary<Gesture.Features, double> featureVector = GetFeatureVector();

                // The matrix is sized from the feature vector, which is empty when there are no
                // samples. In that case it is 0 by 0 rather than one row and column per feature,
                // and indexing it in the common matrix will fail.
                mCovarianceMatrix = new Matrix(featureVector.Keys.Count, featureVector.Keys.Count);

                int row = 0;
                // Rows and columns follow the key order of the feature vector. That order matches
                // the enum order used by SetWeights and the common matrix only because the keys
                // were added in Enum.GetValues order.
                foreach (Gesture.Features rowFeature in featureVector.Keys)
                {
                    double rowFeatureAvg = featureVector[rowFeature];
                    int col = 0;
                    foreach (Gesture.Features colFeature in featureVector.Keys)
                    {
                        double colFeatureAvg = featureVector[colFeature];

                        double covariance = 0;

                        foreach (Gesture sample in mSamples)
                        {
                            double rowFeatureValue = Gesture.GetFeatureValueFromSample(rowFeature, sample);
                            double colFeatureValue = Gesture.GetFeatureValueFromSample(colFeature, sample);
                            covariance += (rowFeatureValue - rowFeatureAvg) * (colFeatureValue  - colFeatureAvg);
                            // A NaN feature value makes the covariance NaN. Training stops here
                            // and names the feature pair involved.
                            if (double.IsNaN(covariance)) {
                            	throw new Exception(string.Format("NaN found in covariance matrix at feature: [{0}][{1}", rowFeature, colFeature));
                            }
                        }

                        mCovarianceMatrix[row, col] = covariance;

                        ++col;
                    }
                    ++row;
                }
                
                // We don't really need to recalculate this until there is a change
                mCovarianceMatrixNeedsCalculation = false;
            }
            return mCovarianceMatrix;
        }
        #endregion

        #region SetWeights Method
        /// <summary>This method sets the weight vector and the initial weight</summary>
        /// <param name="invertedCommonCovarianceMatrix">The inverted common covariance matrix</param>
        /// <returns>The weight vector</returns>
        public Dictionary<Gesture.Features, double> SetWeights(Matrix invertedCommonCovarianceMatrix)
        {
            mWeights = new Dictionary<Gesture.Features, double>();
            // The mean vector is empty when there are no samples, so featureVector[feature2]
            // throws KeyNotFoundException. Every gesture needs at least one sample before weights
            // are set.
            Dictionary<Gesture.Features, double> featureVector = GetFeatureVector();

            int featureCount = Enum.GetValues(typeof(Gesture.Features)).Length;
            int col = 0;
            foreach (Gesture.Features feature1 in Enum.GetValues(typeof(Gesture.Features)))
            {
                double rowValue = 0;
                int row = 0;
                foreach (Gesture.Features feature2 in Enum.GetValues(typeof(Gesture.Features)))
                {
                    // The index pair is [row, col] with the row walking feature2, so this reads a
                    // column of the inverse. That equals the row only while the matrix is
                    // symmetric, which holds for a covariance matrix. The result is w = inverse(S)
                    // * mean.
                    rowValue += invertedCommonCovarianceMatrix[row, col] * featureVector[feature2];
                    ++row;
                }

                mWeights.Add(feature1, rowValue);
                ++col;
            }

            double temp = 0;
            foreach (Gesture.Features feature in Enum.GetValues(typeof(Gesture.Features)))
            {
                temp += mWeights[feature] * featureVector[feature];
            }
            
            // The bias is -0.5 * (w · mean), which gives the linear discriminant score w · x - 0.5
            // * w · mean. For example, w = (2, 1) and mean = (3, 4) give 10, so the initial weight
            // is -5.
            mInitialWeight = temp / -2;

            return mWeights;
        }
        #endregion
        
        #region ToString Method
        /// <summary>This method returns the gestureName</summary>
        /// <returns>A string representing the TrainedGestures name</returns>
        public override string ToString()
        {
            return mGestureName;
        }
        #endregion
	}
	#endregion

	#region TrainedGestureCollection Class
	/// <summary>A dictionary of type TrainedGesture indexed by the name of the Gesture.  This class inherits
	/// from the Dictionary class</summary>
	public class TrainedGestureCollection : Dictionary<string, TrainedGesture>
	{
	///<summary>A PlayerIndex reference that keeps track of the PlayerIndex.</summary>
	private PlayerIndex mPlayerIndex;

        #region PlayerIndex Property
        public PlayerIndex PlayerIndex
        {
            get {return mPlayerIndex;}
            set {mPlayerIndex = value;}
        }
        #endregion

        #region Constructor
        /// <summary>Constructor that assigns the PlayerIndex</summary>
        /// <param name="playerIndex">A PlayerIndex reference assigned to the PlayerIndex of the current instance
        /// of a TrainedGestureCollection</param>
        public TrainedGestureCollection(PlayerIndex playerIndex)
        {
        	mPlayerIndex = playerIndex;
        }
        #endregion

        #region Load Method
        /// <summary>A static method that loads a file based on the fileName and playerIndex parameters and
        /// returns an instance of a TrainedGestureCollection</summary>
        /// <param name="fileName">A string representing the file name to open</param>
        /// <param name="playerIndex">A PlayerIndex reference of the player to load</param>
        /// <returns>A new TrainedGestureCollection based on certain parameters for PlayerIndex and FileName</returns>
        public static TrainedGestureCollection Load(string fileName, PlayerIndex playerIndex)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException();
            }

            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return Load(new BinaryReader(fileStream), playerIndex);
            }
        }

        /// <summary>A static method that takes in a file as a byte array and a PlayerIndex and returns a new
        /// instance of a TrainedGestureCollection based off the read in file</summary>
        /// <param name="trainingData">A byte array containing the training data</param>
        /// <param name="playerIndex">A PlayerIndex reference representing the player to open</param>
        /// <returns>A new TrainedGestureCollection based off the parameters</returns>
        public static TrainedGestureCollection Load(byte[] trainingData, PlayerIndex playerIndex)
        {
            Assert.ParamIsNotNull("trainingData", trainingData);

            using (MemoryStream memoryStream = new MemoryStream(trainingData))
            {
                return Load(new BinaryReader(memoryStream), playerIndex);
            }
        }

        /// <summary>A static method that takes in a BinaryReader reference and a PlayerIndex and returns a
        /// new TrainedGestureCollection based off the parameters</summary>
        /// <param name="reader">The reference to a BinaryReader from which to read</param>
        /// <param name="playerIndex">The reference to a PlayerIndex for the new TrainedGestureCollection to be made</param>
        /// <returns>A new TrainedGestureCollection</returns>
        public static TrainedGestureCollection Load(BinaryReader reader, PlayerIndex playerIndex)
        {
            TrainedGestureCollection results = new TrainedGestureCollection(playerIndex);
            int count = reader.ReadInt32();

            for (int i = 0; i < count; i++)
            {
                TrainedGesture trainedGesture = TrainedGesture.Load(reader);
                // A duplicate gesture name in the stream throws ArgumentException from
                // Dictionary.Add.
                results.Add(trainedGesture.GestureName, trainedGesture);
            }

            return results;
        }
        #endregion

        #region Save Method
        /// <summary>Save method that takes in a fileName as a parameter</summary>
        /// <param name="fileName">A string representing the file to be opened and written to</param>
        public void Save(string fileName)
        {
            FileStream fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write);
            using (fileStream)
            {
                BinaryWriter writer = new BinaryWriter(fileStream);
                // The layout is the count followed by each gesture, the same as
                // Save(BinaryWriter). This file does not carry the player-name prefix that
                // TrainedGestureSet writes.
                writer.Write(this.Count);

                foreach (TrainedGesture gesture in this.Values)
                {
                    gesture.Save(writer);
                }
            }
        }

        /// <summary>A write method that writes the count and every TrainedGesture to the given writer</summary>
        /// <param name="writer">The BinaryWriter reference to write to</param>
        public void Save(BinaryWriter writer)
        {
            writer.Write(this.Count);

            foreach (TrainedGesture gesture in this.Values)
            {
                gesture.Save(writer);
             }
        }
        #endregion

        #region GetCommonCovarianceMatrix Method
        /// <summary>A method that pools the covariance matrices of all the TrainedGestures
        /// and builds the common matrix.  This is based on iterating through the entire features table</summary>
        /// <returns>A Matrix refernce containing a covariance matrix</returns>
        public Matrix GetCommonCovarianceMatrix()
        {
            int size = Enum.GetValues(typeof(Gesture.Features)).Length;
            Matrix commonCovarianceMatrix = new Matrix(size, size);

            if (this.Count > 0)
            {
                for (int row = 0; row < commonCovarianceMatrix.rows; ++row)
                {
                    for (int col = 0; col < commonCovarianceMatrix.cols; ++col)
                    {
                        double variance = 0;
                        int totalSamples = 0;
                        foreach (TrainedGesture trainedGesture in this.Values)
                        {
                            Matrix gestureCovarianceMatrix = trainedGesture.GetCovarianceMatrix();
                            variance += gestureCovarianceMatrix[row, col];
                            totalSamples += trainedGesture.Samples.Count;
                        }
                        // Pooled within-class covariance: the summed deviation products of every
                        // gesture divided by total samples minus the number of gestures. For
                        // example, 3 gestures with 10 samples each divide by 30 - 3 = 27. If every
                        // gesture holds exactly one sample the divisor is zero, and a gesture with
                        // no samples adds nothing to the sum and nothing to the count.
                        commonCovarianceMatrix[row, col] = variance / (totalSamples - this.Count);
                    }
                }
            }
            return commonCovarianceMatrix;
        }
        #endregion

        #region SetWeights Method
        /// <summary>This method calculates the common covariance matrix and sets the weights accordingly</summary>
        public void SetWeights()
        {
        	
            Matrix commonCovarianceMatrix = GetCommonCovarianceMatrix();
            Matrix invertedCommonCovarianceMatrix = commonCovarianceMatrix.Inverse();
            
            // The inverse is only checked for NaN before any weight is written. A matrix divided
            // by zero samples, or a singular matrix, stops training here with the old weights left
            // in place.
            for (int row=0; row<invertedCommonCovarianceMatrix.rows; row++) {
            	for (int col=0; col<invertedCommonCovarianceMatrix.cols; col++) {
            		if (double.IsNaN(invertedCommonCovarianceMatrix.Data[row, col])) {
            			throw new Exception("Invalid Common Covariance Matrix");
            		}
            	}
            }
            
            // Every gesture in this collection shares one inverted matrix, so adding or removing a
            // sample anywhere means calling SetWeights again on the whole collection.
            foreach (TrainedGesture trainedGesture in this.Values)
            {
                trainedGesture.SetWeights(invertedCommonCovarianceMatrix);
            }

        }
        #endregion
	}
	#endregion


    #region WiimotePoint Class
    /// <summary>This class represents a point on the grid when a WiiMote timestamp inputs something at a point 
    /// in time.  This implements the IComparable interface</summary>
    public class WiimotePoint : IComparable<WiimotePoint>
    {
    ///<summary>A DateTime structure that keeps track of the time a Wiimote point was entered</summary>
    private DateTime mTimeStamp;
    ///<summary>A structure containing accelerometer data</summary>
    private AccelState mAccelState;
    ///<summary>A structure containing button states</summary>
    private ButtonState mButtonState;

        #region TimeStamp Property
        /// <summary>Gets or sets the timestamp</summary>
        public DateTime TimeStamp
        {
        	get {return mTimeStamp;}
        	set {mTimeStamp = value;}
        }
        #endregion

        #region AccelState Property
        /// <summary>Gets or sets the accelerometer state</summary>
        public AccelState AccelState
        {
        	get {return mAccelState;}
        	set {mAccelState = value;}
        }
        #endregion
        
        #region ButtonState Property
        /// <summary>Gets or sets the buttons that are pressed on the Wii remote</summary>
        public ButtonState ButtonState
        {
        	get {return mButtonState;}
        	set {mButtonState = value;}
        }
        #endregion

        #region Constructors
        /// <summary>Constructor that assigns the timestamp and wiimote state to the passed in timestamp.</summary>
        /// <param name="wiimoteState">A structure containing accelerometer data and button states</param>
        /// <param name="timestamp">A DateTime structure that contains the time when the button was entered or when the accelereometer point was written to</param>
        public WiimotePoint(WiimoteState wiimoteState, DateTime timestamp)
        {
            mTimeStamp = timestamp;
            mAccelState = wiimoteState.AccelState;
            mButtonState = wiimoteState.ButtonState;
        }

        /// <summary>Constructor that assigns the WiimotePoint properties to the passed in values</summary>
        /// <param name="accelState">A structure containing accelerometer data</param>
        /// <param name="buttonState">A structure containing button states of a Wiimote</param>
        /// <param name="timeStamp">A structure containing the timestamp</param>
        public WiimotePoint(AccelState accelState, ButtonState buttonState, DateTime timeStamp)
        {
            mTimeStamp = timeStamp;
            mAccelState = accelState;
            mButtonState = buttonState;
        }
        #endregion

        #region Load Method
        /// <summary>A static method that takes in a BinaryReader reference and returns a new instance of
        /// a WiimotePoint filled with property data for the TimeStamp, byte value for the rawX, rawY,
        /// and rawZ coordinates, the floats x, y, and z coordinates represnting the offset,
        /// and the the various button states</summary>
        /// <param name="reader">A BinaryReader reference which is read from</param>
        /// <returns>A new WiimotePoint</returns>
        public static WiimotePoint Load(BinaryReader reader)
        {
            // ToBinary keeps the DateTimeKind, so the timestamp reads back with the same kind it
            // had when saved.
            DateTime timeStamp = DateTime.FromBinary(reader.ReadInt64());

            AccelState accelState = new AccelState();
            // The field order must match Save exactly: three raw bytes, three floats, then the
            // eleven button flags.
            accelState.RawX = reader.ReadByte();
            accelState.RawY = reader.ReadByte();
            accelState.RawZ = reader.ReadByte();
            accelState.X = reader.ReadSingle();
            accelState.Y = reader.ReadSingle();
            accelState.Z = reader.ReadSingle();

            ButtonState buttonState = new ButtonState();
            buttonState.A = reader.ReadBoolean();
            buttonState.B = reader.ReadBoolean();
            buttonState.Plus = reader.ReadBoolean();
            buttonState.Home = reader.ReadBoolean();
            buttonState.Minus = reader.ReadBoolean();
            buttonState.One = reader.ReadBoolean();
            buttonState.Two = reader.ReadBoolean();
            buttonState.Up = reader.ReadBoolean();
            buttonState.Down = reader.ReadBoolean();
            buttonState.Left = reader.ReadBoolean();
            buttonState.Right = reader.ReadBoolean();

            return new WiimotePoint(accelState, buttonState, timeStamp);
        }
        #endregion

        #region Save Method
        /// <summary>A write method that writes to a file from the BinaryWriters parameter</summary>
        /// <param name="writer">The BinaryWriter reference to write to</param>
        public void Save(BinaryWriter writer)
        {
            writer.Write(mTimeStamp.ToBinary());

            writer.Write(mAccelState.RawX);
            writer.Write(mAccelState.RawY);
            writer.Write(mAccelState.RawZ);
            writer.Write(mAccelState.X);
            writer.Write(mAccelState.Y);
            writer.Write(mAccelState.Z);

            writer.Write(mButtonState.A);
            writer.Write(mButtonState.B);
            writer.Write(mButtonState.Plus);
            writer.Write(mButtonState.Home);
            writer.Write(mButtonState.Minus);
            writer.Write(mButtonState.One);
            writer.Write(mButtonState.Two);
            writer.Write(mButtonState.Up);
            writer.Write(mButtonState.Down);
            writer.Write(mButtonState.Left);
            writer.Write(mButtonState.Right);
        }
        #endregion

        #region CompareTo Method
        /// <summary>A method that compares a WiimotePoint with another WiimotePoint</summary>
        /// <param name="other">A WiimotePoint to compare to</param>
        /// <returns>An interger which represents the comparison done by the DateTime CompareTo method</returns>
        public int CompareTo(WiimotePoint other)
        {
            return this.mTimeStamp.CompareTo(other.mTimeStamp);
        }
        #endregion
    }
    #endregion

	#region WiimotePointCollection Class
	/// <summary>This class represents a collection of WiimotePoint instances and adds to the "Add"
	/// concept by storing the timestamp of the WiimotePoints as the index.</summary>
	public class WiimotePointCollection : SortedList<DateTime, WiimotePoint>
	{
	    #region Add Method
	    /// <summary>Method that adds a new Wiimote point based off the timestamp</summary>
	    /// <param name="wiimotePoint">A WiimotePoint reference which is added into the list</param>
	    public void Add(WiimotePoint wiimotePoint)
	    {
	        // Points are keyed by timestamp, so two points with the same DateTime throw
	        // ArgumentException.
	        base.Add(wiimotePoint.TimeStamp, wiimotePoint);
	    }
	    #endregion
	
	    #region ToArray Method
	    /// <summary>A method that coverts the WiimotePoints into an array of Wiimote Points</summary>
	    /// <returns>An array of WiimotePoints</returns>
	    public WiimotePoint[] ToArray()
	    {
	        WiimotePoint[] wiimotePoints = new WiimotePoint[this.Count];
	        // Values come out in timestamp order, because the SortedList orders its entries by
	        // their DateTime keys.
	        this.Values.CopyTo(wiimotePoints, 0);
	        return wiimotePoints;
	    }
	    #endregion
	}
	#endregion
}
