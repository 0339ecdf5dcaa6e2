using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;
using AForge.Imaging;
using System.Linq;
using System.Drawing;

namespace Bespoke.MultiTouch.Framework.Ink
{
	/// <summary>
	/// An ordered group of strokes that yields one feature vector; strokes are kept sorted by the
	/// timestamp of their first point, so stroke order is drawing order.
	/// </summary>
	public class InkSegment : IComparable<InkSegment>
	{
		#region enum Features
		/// <summary>
		/// Features that each stroke has
		/// </summary>
		public enum Features
		{
			InitialAngleCosine,
			InitialAngleSine,
			BoundingBoxLength,
			BoundingBoxDiagonalAngle,
			TotalStrokeDistance,
			FirstLastAngleCosine,
			FirstLastAngleSine,
			TotalSegmentLength,
			TotalAngleTraversed,
			TotalAngleTraversedAbsolute,
			TotalSquaredAngleTraversed,
			MaximumSpeedSquared,
			Duration
		}
		#endregion

		/// <summary>
		/// Maps each feature to the property tagged with it; built once in the static constructor
		/// and read by GetFeatureValueFromSample.
		/// </summary>
		private static Dictionary<Features, PropertyInfo> sFeatureProperties;
		/// <summary>
		/// Keyed by first-point timestamp, so two strokes starting at the same instant cannot both
		/// be added; the second Add throws ArgumentException.
		/// </summary>
		private SortedList<DateTime, Stroke> mStrokes;
		private Rectangle mBoundingBox;
		/// <summary>
		/// Set by every change to the stroke list; the bounding box is recomputed lazily on the
		/// next read.
		/// </summary>
		private bool mDataNeedsCalculation;

		/// <summary>
		/// Gets an array of all strokes for this ink segment
		/// </summary>
		public Stroke[] Strokes
		{
			get
			{
				Stroke[] strokes = new Stroke[mStrokes.Count];
				mStrokes.Values.CopyTo(strokes, 0);

				return strokes;
			}
		}
		
		/// <summary>
		/// Calculates and returns the bounding box of this segment
		/// </summary>
		public Rectangle BoundingBox
		{
			get
			{
				if (this.mDataNeedsCalculation)
				{
					// An empty segment yields Rectangle.Empty, so the derived bounding box
					// features then divide zero by zero.
					Rectangle boundingBox = this.mStrokes.Count > 0 ? this.mStrokes.Values[0].GetBounds() : Rectangle.Empty;

					for (int i = 1; i < this.mStrokes.Count; i++)
					{
						// Union grows the box to cover each stroke; e.g. (0,0,10,10) and
						// (5,5,10,10) give (0,0,15,15).
						boundingBox = Rectangle.Union(this.mStrokes.Values[i].GetBounds(), boundingBox);
					}

					this.mBoundingBox = boundingBox;
					this.mDataNeedsCalculation = false;
				}

				return this.mBoundingBox;
			}
		}

		#region InitialAngleCosine
		/// <summary>
		/// Gets the initial angle cosine, averaged over all strokes.  Calculation is cos(theta) = delta x / delta s
		/// </summary>
		[FeatureAttribute(Features.InitialAngleCosine)]
		public double InitialAngleCosine
		{
			get
			{
				List<double> strokeResults = new List<double>(this.mStrokes.Count);

				foreach (Stroke stroke in this.mStrokes.Values)
				{
					strokeResults.Add(this.GetInitialAngleCosine(stroke));
				}

				double sum = 0;
				foreach (double value in strokeResults)
				{
					sum += value;
				}

				// With no strokes the count is zero and the average is NaN; this holds for every
				// averaged feature below.
				return sum / strokeResults.Count;
			}
		}
		#endregion

		#region InitialAngleSine
		/// <summary>
		/// Gets the initial angle sine, averaged over all strokes.  Calculation is sin(theta) = delta y / delta s
		/// </summary>
		[FeatureAttribute(Features.InitialAngleSine)]
		public double InitialAngleSine
		{
			get
			{
				List<double> strokeResults = new List<double>(this.mStrokes.Count);

				foreach (Stroke stroke in this.mStrokes.Values)
				{
					strokeResults.Add(this.GetInitialAngleSine(stroke));
				}

				double sum = 0;
				foreach (double value in strokeResults)
				{
					sum += value;
				}

				return sum / strokeResults.Count;
			}
		}
		#endregion

		#region BoundingBoxAspectRatio
		/// <summary>
		/// Gets the bounding box aspect ratio
		/// </summary>
		public double BoundingBoxAspectRatio
		{
			get
			{
				// A zero height, as from a single horizontal stroke, gives infinity or NaN.
				return (double)this.BoundingBox.Width/this.BoundingBox.Height;
			}
		}
		#endregion

		#region BoundingBoxLength
		/// <summary>
		/// Gets the bounding box length (the length of the diagonal)
		/// </summary>
		[FeatureAttribute(Features.BoundingBoxLength)]
		public double BoundingBoxLength
		{
			get
			{
				Vector2 boundsTopLeft = new Vector2(this.BoundingBox.X, this.BoundingBox.Y);
				Vector2 boundsBottomRight = new Vector2(this.BoundingBox.Right, this.BoundingBox.Bottom);

				// The diagonal of the box; e.g. width 3 and height 4 give 5.
				return Vector2.Distance(boundsBottomRight, boundsTopLeft);
			}
		}
		#endregion

		#region BoundingBoxDiagonalAngle
		/// <summary>
		/// Gets the angle of the bounding box diagonal
		/// </summary>
		[FeatureAttribute(Features.BoundingBoxDiagonalAngle)]
		public double BoundingBoxDiagonalAngle
		{
			get
			{
				// Uses Atan of height over width, so the result lies in 0 to pi/2; a zero width
				// gives pi/2, and an empty box gives NaN.
				return Math.Atan((double)(this.BoundingBox.Bottom-this.BoundingBox.Top)/(double)(this.BoundingBox.Right-this.BoundingBox.Left));
			}
		}
		#endregion

		#region TotalStrokeDistance
		/// <summary>
		/// Gets the distance between the first and last point, averaged over all strokes
		/// </summary>
		[FeatureAttribute(Features.TotalStrokeDistance)]
		public double TotalStrokeDistance
		{
			get
			{
				List<double> strokeResults = new List<double>(this.mStrokes.Count);

				foreach (Stroke stroke in this.mStrokes.Values)
				{
					// AddStroke guarantees at least two points, so the first and last indexes are
					// valid.
					strokeResults.Add(Vector2.Distance(stroke.FtirPoints[0].Position, stroke.FtirPoints[stroke.FtirPoints.Length - 1].Position));
				}

				double sum = 0;
				foreach (double value in strokeResults)
				{
					sum += value;
				}

				return sum / strokeResults.Count;
			}
		}
		#endregion

		#region FirstLastAngleCosine
		/// <summary>
		/// Gets the angle cosine between the first and last point, on average over all strokes
		/// </summary>
		[FeatureAttribute(Features.FirstLastAngleCosine)]
		public double FirstLastAngleCosine
		{
			get
			{
				List<double> strokeResults = new List<double>(this.mStrokes.Count);

				foreach (Stroke stroke in this.mStrokes.Values)
				{
					strokeResults.Add(this.GetFirstLastAngleCosine(stroke));
				}

				double sum = 0;
				foreach (double value in strokeResults)
				{
					sum += value;
				}

				return sum / strokeResults.Count;
			}
		}
		#endregion

		#region FirstLastAngleSine
		/// <summary>
		/// Gets the angle sine between the first and last point, on average over all strokes
		/// </summary>
		[FeatureAttribute(Features.FirstLastAngleSine)]
		public double FirstLastAngleSine
		{
			get
			{
				List<double> strokeResults = new List<double>(this.mStrokes.Count);

				foreach (Stroke stroke in this.mStrokes.Values)
				{
					strokeResults.Add(this.GetFirstLastAngleSine(stroke));
				}

				double sum = 0;
				foreach (double value in strokeResults)
				{
					sum += value;
				}

				return sum / strokeResults.Count;
			}
		}
		#endregion

		#region TotalSegmentLength
		/// <summary>
		/// Gets the total summed segment length on average over all strokes
		/// </summary>
		[FeatureAttribute(Features.TotalSegmentLength)]
		public double TotalSegmentLength
		{
			get
			{
				List<double> strokeResults = new List<double>(this.mStrokes.Count);


				foreach (Stroke stroke in this.mStrokes.Values)
				{
					strokeResults.Add(this.GetTotalSegmentLength(stroke));
				}

				double sum = 0;
				foreach (double value in strokeResults)
				{
					sum += value;
				}

				return sum / strokeResults.Count;
			}
		}
		#endregion

		#region TotalAngleTraversed
		/// <summary>
		/// Gets the average total angle traversed along all points, averaged over all strokes
		/// </summary>
		[FeatureAttribute(Features.TotalAngleTraversed)]
		public double TotalAngleTraversed
		{
			get
			{
				List<double> strokeResults = new List<double>(this.mStrokes.Count);

				foreach (Stroke stroke in this.mStrokes.Values)
				{
					strokeResults.Add(this.GetTotalAngleTraversed(stroke));
				}

				double sum = 0;
				foreach (double value in strokeResults)
				{
					sum += value;
				}

				return sum / strokeResults.Count;
			}
		}
		#endregion

		#region TotalAngleTraversedAbsolute
		/// <summary>
		/// Gets the average total angle traversed along all points, averaged over all strokes, with absolute values taken
		/// </summary>
		[FeatureAttribute(Features.TotalAngleTraversedAbsolute)]
		public double TotalAngleTraversedAbsolute
		{
			get
			{
				List<double> strokeResults = new List<double>(this.mStrokes.Count);

				foreach (Stroke stroke in this.mStrokes.Values)
				{
					strokeResults.Add(this.GetTotalAngleTraversedAbsolute(stroke));
				}

				double sum = 0;
				foreach (double value in strokeResults)
				{
					sum += value;
				}

				return sum / strokeResults.Count;
			}
		}
		#endregion

		#region TotalSquaredAngleTraversed
		/// <summary>
		/// Gets the average total angle traversed squared along all points, averaged over all strokes
		/// </summary>
		[FeatureAttribute(Features.TotalSquaredAngleTraversed)]
		public double TotalSquaredAngleTraversed
		{
			get
			{
				List<double> strokeResults = new List<double>(this.mStrokes.Count);

				foreach (Stroke stroke in this.mStrokes.Values)
				{
					strokeResults.Add(this.GetTotalSquaredAngleTraversed(stroke));
				}

				double sum = 0;
				foreach (double value in strokeResults)
				{
					sum += value;
				}

				return sum / strokeResults.Count;
			}
		}
		#endregion

		#region MaximumSpeedSquared
		/// <summary>
		/// Get the maximum speed squared
		/// </summary>
		[FeatureAttribute(Features.MaximumSpeedSquared)]
		public double MaximumSpeedSquared
		{
			get
			{
				// Starts at double.MinValue, so an empty segment returns double.MinValue rather
				// than zero.
				double maxValue = double.MinValue;

				foreach (Stroke stroke in this.mStrokes.Values)
				{
					double tempValue = GetMaximumSpeedSquared(stroke);
					if (tempValue > maxValue)
					{
						maxValue = tempValue;
					}
				}

				return maxValue;
			}
		}
		#endregion

		#region Duration
		/// <summary>
		/// Gets the duration of the whole ink segment (time from first to last stroke), in seconds
		/// </summary>
		[Feature(Features.Duration)]
		public double Duration
		{
			get
			{
				// Takes the first stroke by start time and the last point of the last-started
				// stroke; with no strokes this indexing throws.
				DateTime initialTime = this.mStrokes.Values[0].FtirPoints[0].TimeStamp;
				var lastStroke = this.mStrokes.Values[this.mStrokes.Count - 1];
				DateTime finalTime = lastStroke.FtirPoints[lastStroke.FtirPoints.Length-1].TimeStamp;

				return (finalTime-initialTime).TotalSeconds;
			}
		}
		#endregion

		/// <summary>
		/// Each Features value is bound to the first property found carrying its attribute; later
		/// duplicates are ignored.
		/// </summary>
		static InkSegment()
		{
			// build out feature dictionary
			sFeatureProperties = new Dictionary<Features, PropertyInfo>();
			PropertyInfo[] segmentProperies = typeof(InkSegment).GetProperties();
			foreach (PropertyInfo property in segmentProperies)
			{
				// find all Feature attributes
				foreach (var attribute in property.GetCustomAttributes(true))
				{
					FeatureAttribute featureAttribute = attribute as FeatureAttribute;
					bool addFeatureProperty = featureAttribute != null && !sFeatureProperties.ContainsKey(featureAttribute.Feature);

					if (addFeatureProperty)
					{
						sFeatureProperties.Add(featureAttribute.Feature, property);
					}
				}
			}
		}

		/// <summary>
		/// Initializes an instance of the InkSegment class
		/// </summary>
		public InkSegment()
		{
			this.mDataNeedsCalculation = true;
			this.mStrokes = new SortedList<System.DateTime, Stroke>();
		}

		#region GetFeatureVectorFromSample
		/// <summary>
		/// Gets a feature vector from a training sample
		/// </summary>
		/// <param name="sample"></param>
		/// <returns></returns>
		public static Dictionary<Features, double> GetFeatureVectorFromSample(InkSegment sample)
		{
			return sample.GetFeatureVector();
		}
		#endregion

		#region GetFeatureVector
		/// <summary>
		/// Gets a feature vector of the strokes in this segment
		/// </summary>
		/// <returns></returns>
		public Dictionary<Features, double> GetFeatureVector()
		{
			Dictionary<Features, double> returnValue = new Dictionary<Features, double>();

			// Values are taken in enum declaration order, and a feature with no tagged property
			// makes this throw.
			foreach (Features feature in (Features[])Enum.GetValues(typeof(Features)))
			{
				double featureValue = this.GetFeatureValue(feature);
				returnValue.Add(feature, featureValue);
			}

			return returnValue;
		}
		#endregion

		#region GetFeatureVectorValues
		/// <summary>
		/// Gets the feature vector, with just the doubles instead of a key-value pair
		/// </summary>
		/// <returns></returns>
		public double[] GetFeatureVectorValues()
		{
			var vector = this.GetFeatureVector();

			double[] values = new double[vector.Count];
			// The order of the values is the order of insertion into the dictionary, so callers
			// rely on that order being the enum order.
			vector.Values.CopyTo(values, 0);

			return values;
		}
		#endregion
		
		#region CompareTo
		/// <summary>
		/// Compares two training samples
		/// </summary>
		/// <param name="other">Other value to compare to</param>
		/// <returns>0, 1, -1</returns>
		public int CompareTo(InkSegment other)
		{
			// Ordering is by bounding box left, then top, then width, then height; it does not
			// look at strokes or time.
			int returnValue = this.BoundingBox.Left.CompareTo(other.BoundingBox.Left);
			if (returnValue == 0)
			{
				returnValue = this.BoundingBox.Top.CompareTo(other.BoundingBox.Top);
				if (returnValue == 0)
				{
					returnValue = this.BoundingBox.Width.CompareTo(other.BoundingBox.Width);
					if (returnValue == 0)
					{
						returnValue = this.BoundingBox.Height.CompareTo(other.BoundingBox.Height);
					}
				}
			}

			return returnValue;
		}
		#endregion

		#region GetFeatureValueFromSample
		/// <summary>
		/// Gets the feature value from a sample
		/// </summary>
		/// <param name="feature"></param>
		/// <param name="sample"></param>
		/// <returns></returns>
		public static double GetFeatureValueFromSample(Features feature, InkSegment sample)
		{
			if (sFeatureProperties.ContainsKey(feature))
			{
				// The property getter runs by reflection, so any exception it throws arrives
				// wrapped in TargetInvocationException.
				return (double)sFeatureProperties[feature].GetValue(sample, null);
			}
			else
			{
				throw new Exception("Feature [" + feature.ToString() + "] not found");
			}
		}
		#endregion

		#region GetFeatureValue
		/// <summary>
		/// Gets the feature value for this ink segment
		/// </summary>
		/// <param name="feature">Feature to retrieve</param>
		/// <returns>Returns double</returns>
		public double GetFeatureValue(Features feature)
		{
			return InkSegment.GetFeatureValueFromSample(feature, this);
		}
		#endregion

		#region AddStroke
		/// <summary>
		/// Adds a stroke to the segment
		/// </summary>
		/// <param name="stroke">Stroke to add</param>
		public void AddStroke(Stroke stroke)
		{
			// Every per-stroke feature reads a first and a later point, so strokes with fewer than
			// two points are rejected here.
			if (stroke.FtirPoints.Length < 2)
			{
				throw new System.ArgumentOutOfRangeException("stroke", "Stroke must contain at least 2 points");
			}
			this.mStrokes.Add(this.GetInitialTimeStamp(stroke), stroke);
			this.mDataNeedsCalculation = true;
		}
		#endregion

		#region AddStrokes
		/// <summary>
		/// Adds a collection of strokes to this segment
		/// </summary>
		/// <param name="strokes"></param>
		public void AddStrokes(IEnumerable<Stroke> strokes)
		{
			foreach (var stroke in strokes)
			{
				this.AddStroke(stroke);
			}
		}
		#endregion
				
		#region RemoveStroke
		/// <summary>
		/// Removes a stroke from a segment
		/// </summary>
		/// <param name="stroke">Stroke to remove</param>
		public void RemoveStroke(Stroke stroke)
		{
			// If the stroke is not present the index is -1 and RemoveAt throws.
			int strokeIndex = this.mStrokes.IndexOfValue(stroke);
			this.mStrokes.RemoveAt(strokeIndex);
			this.mDataNeedsCalculation = true;
		}
		#endregion

		#region Clear
		/// <summary>
		/// Clears the data in this segment
		/// </summary>
		public void Clear()
		{
			this.mStrokes.Clear();
			this.mDataNeedsCalculation = true;
		}
		#endregion

		#region Load
		/// <summary>
		/// Loads a segment from a binary reader input
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		public static InkSegment Load(BinaryReader reader)
		{
			InkSegment newSegment = new InkSegment();
			// The layout is a 32-bit stroke count followed by each stroke; it must match Save.
			int strokesCount = reader.ReadInt32();
			for (int strokeIndex = 0; strokeIndex < strokesCount; strokeIndex++)
			{
				// Loaded strokes pass through AddStroke, so a file holding a short stroke or
				// duplicate start times fails to load.
				newSegment.AddStroke(Stroke.Load(reader));
			}

			return newSegment;
		}
		#endregion

		#region Save
		/// <summary>
		/// Saves a segment to a binary writer
		/// </summary>
		/// <param name="writer"></param>
		public void Save(BinaryWriter writer)
		{
			// Strokes are written in start-time order, which is the order Load restores them in.
			writer.Write(this.mStrokes.Count);
			foreach (var stroke in this.mStrokes.Values)
			{
				stroke.Save(writer);
			}
		}
		#endregion

		#region GetInitialAngleCosine
		/// <summary>
		/// Gets the initial angle cosine
		/// </summary>
		/// <param name="stroke"></param>
		/// <returns></returns>
		private double GetInitialAngleCosine(Stroke stroke)
		{
			Assert.IsTrue("stroke.FtirPoints.Length", stroke.FtirPoints.Length > 1);
			Vector2 initOne = stroke.FtirPoints[0].Position;
			// Uses the third point when there is one, which smooths the direction given by the
			// first sample; e.g. points (0,0),(1,5),(4,3) give direction (4,3) and cosine 0.8.
			Vector2 initTwo = stroke.FtirPoints.Length > 2 ? stroke.FtirPoints[2].Position : stroke.FtirPoints[1].Position;
			double length = Vector2.Distance(initTwo, initOne);
			double delta = initTwo.X - initOne.X;

			// A zero delta returns 0; if both points coincide the length is 0 and this guard also
			// avoids 0/0.
			return delta != 0 ? delta / length : 0;
		}
		#endregion

		#region GetInitialAngleSine
		/// <summary>
		/// Gets the initial angle sine
		/// </summary>
		/// <param name="stroke"></param>
		/// <returns></returns>
		private double GetInitialAngleSine(Stroke stroke)
		{
			Vector2 initOne = stroke.FtirPoints[0].Position;
			Vector2 initTwo = stroke.FtirPoints.Length > 2 ? stroke.FtirPoints[2].Position : stroke.FtirPoints[1].Position;
			double length = Vector2.Distance(initTwo, initOne);
			double delta = initTwo.Y - initOne.Y;

			return delta != 0 ? delta / length : 0;
		}
		#endregion

		#region GetFirstLastAngleCosine
		/// <summary>
		/// GetFirstLastAngleCosine
		/// </summary>
		/// <param name="stroke"></param>
		/// <returns></returns>
		private double GetFirstLastAngleCosine(Stroke stroke)
		{
			Vector2 initOne = stroke.FtirPoints[0].Position;
			Vector2 initTwo = stroke.FtirPoints[stroke.FtirPoints.Length - 1].Position;
			double length = Vector2.Distance(initTwo, initOne);
			// No zero-length guard: a stroke that ends where it starts gives NaN.
			return (initTwo.X - initOne.X) / length;
		}
		#endregion

		#region GetFirstLastAngleSine
		/// <summary>
		/// Gets the first last angle sine
		/// </summary>
		/// <param name="stroke"></param>
		/// <returns></returns>
		private double GetFirstLastAngleSine(Stroke stroke)
		{
			Vector2 initOne = stroke.FtirPoints[0].Position;
			Vector2 initTwo = stroke.FtirPoints[stroke.FtirPoints.Length - 1].Position;
			double length = Vector2.Distance(initTwo, initOne);
			return (initTwo.Y - initOne.Y) / length;
		}
		#endregion

		#region GetTotalSegmentLength
		/// <summary>
		/// GetTotalSegmentLength
		/// </summary>
		/// <param name="stroke"></param>
		/// <returns></returns>
		private double GetTotalSegmentLength(Stroke stroke)
		{
			double sum = 0;
			for (int pointIndex = 0; pointIndex < stroke.FtirPoints.Length - 1; pointIndex++)
			{
				Vector2 pOne = stroke.FtirPoints[pointIndex].Position;
				Vector2 pTwo = stroke.FtirPoints[pointIndex + 1].Position;
				sum += Vector2.Distance(pTwo, pOne);
			}

			return sum;
		}
		#endregion

		#region GetTotalAngleTraversed
		/// <summary>
		/// GetTotalAngleTraversed
		/// </summary>
		/// <param name="stroke"></param>
		/// <returns></returns>
		private double GetTotalAngleTraversed(Stroke stroke)
		{
			double sum = 0;
			for (int pointIndex = 1; pointIndex < stroke.FtirPoints.Length - 1; pointIndex++)
			{
				Vector2 pJ = stroke.FtirPoints[pointIndex].Position;
				Vector2 pJPlus1 = stroke.FtirPoints[pointIndex+1].Position;
				Vector2 pJMinus1 = stroke.FtirPoints[pointIndex - 1].Position;

				double deltaX1 = pJPlus1.X - pJ.X;
				double deltaX2 = pJ.X - pJMinus1.X;
				double deltaY1 = pJPlus1.Y - pJ.Y;
				double deltaY2 = pJ.Y - pJMinus1.Y;

				// The angle turned at each interior point from the cross and dot products of the
				// incoming and outgoing steps; Atan keeps each term within plus or minus pi/2, and
				// a zero dot product gives plus or minus pi/2.
				sum += Math.Atan((deltaX1 * deltaY2 - deltaX2 * deltaY1) / (deltaX1 * deltaX2 + deltaY1 * deltaY2));
			}

			return sum;
		}
		#endregion

		#region GetTotalAngleTraversedAbsolute
		/// <summary>
		/// GetTotalAngleTraversedAbsolute
		/// </summary>
		/// <param name="stroke"></param>
		/// <returns></returns>
		private double GetTotalAngleTraversedAbsolute(Stroke stroke)
		{
			double sum = 0;
			for (int pointIndex = 1; pointIndex < stroke.FtirPoints.Length - 1; pointIndex++)
			{
				Vector2 pJ = stroke.FtirPoints[pointIndex].Position;
				Vector2 pJPlus1 = stroke.FtirPoints[pointIndex + 1].Position;
				Vector2 pJMinus1 = stroke.FtirPoints[pointIndex - 1].Position;

				double deltaX1 = pJPlus1.X - pJ.X;
				double deltaX2 = pJ.X - pJMinus1.X;
				double deltaY1 = pJPlus1.Y - pJ.Y;
				double deltaY2 = pJ.Y - pJMinus1.Y;

				sum += Math.Abs(Math.Atan((deltaX1 * deltaY2 - deltaX2 * deltaY1) / (deltaX1 * deltaX2 + deltaY1 * deltaY2)));
			}

			return sum;
		}
		#endregion

		#region GetTotalSquaredAngleTraversed
		/// <summary>
		/// GetTotalSquaredAngleTraversed
		/// </summary>
		/// <param name="stroke"></param>
		/// <returns></returns>
		private double GetTotalSquaredAngleTraversed(Stroke stroke)
		{
			double sum = 0;
			for (int pointIndex = 1; pointIndex < stroke.FtirPoints.Length - 1; pointIndex++)
			{
				Vector2 pJ = stroke.FtirPoints[pointIndex].Position;
				Vector2 pJPlus1 = stroke.FtirPoints[pointIndex + 1].Position;
				Vector2 pJMinus1 = stroke.FtirPoints[pointIndex - 1].Position;

				double deltaX1 = pJPlus1.X - pJ.X;
				double deltaX2 = pJ.X - pJMinus1.X;
				double deltaY1 = pJPlus1.Y - pJ.Y;
				double deltaY2 = pJ.Y - pJMinus1.Y;

				sum += Math.Pow(Math.Atan((deltaX1 * deltaY2 - deltaX2 * deltaY1) / (deltaX1 * deltaX2 + deltaY1 * deltaY2)), 2);
			}

			return sum;
		}
		#endregion

		/// <summary>
		/// Get the maximum speed squared of a vector
		/// </summary>
		/// <param name="stroke"></param>
		/// <returns></returns>
		private double GetMaximumSpeedSquared(Stroke stroke)
		{
			double maxValue = double.MinValue;
			for (int pointIndex = 0; pointIndex < stroke.FtirPoints.Length - 1; pointIndex++)
			{
				FtirPoint point1 = stroke.FtirPoints[pointIndex];
				FtirPoint point2 = stroke.FtirPoints[pointIndex + 1];

				double deltaX = point2.Position.X - point1.Position.X;
				double deltaY = point2.Position.Y - point1.Position.Y;
				// Time is in ticks of 100 ns, so speeds are pixels per tick, squared; two points
				// with the same timestamp make this divide by zero.
				double deltaT = point2.TimeStamp.Ticks - point1.TimeStamp.Ticks;
				double answer = (deltaX * deltaX + deltaY * deltaY) / (deltaT * deltaT);
				if (answer > maxValue)
				{
					maxValue = answer;
				}
			}

			return maxValue;
		}

		/// <summary>
		/// Gets the initial timestamp for a stroke, this should be the first one.
		/// </summary>
		/// <param name="stroke"></param>
		/// <returns></returns>
		private DateTime GetInitialTimeStamp(Stroke stroke)
		{
			Assert.ParamIsNotNull("stroke", stroke);
			Assert.IsTrue("stroke", stroke.FtirPoints.Length > 0);


			return stroke.FtirPoints[0].TimeStamp;
		}
	}
}
