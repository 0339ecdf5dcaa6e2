/*
 * One recorded Wiimote gesture: the accelerometer readings taken while the gesture was made, in
 * time order, and the features the statistical classifier compares. The features are those of the
 * ink classifier's InkSegment carried over from a 2D pen stroke to the 3D path that the
 * acceleration (X, Y, Z, in g) traces over time: initial direction, bounding box, first-to-last
 * distance, path length, angle traversed, maximum speed and duration, plus the mean acceleration
 * on each axis, which tells how the remote was held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Bespoke.Common;

namespace Bespoke.GestureClassifier.Framework
{
	#region Gesture Class
	/// <summary>This class represents a single gesture sample: the WiimotePoints recorded while it was made</summary>
	public class Gesture
	{
		#region Features Enum
		/// <summary>The features computed for every gesture; their order is the row and column order of the
		/// covariance matrices</summary>
		public enum Features
		{
			///<summary>X part of the unit vector from the first point to the third (the second if there are only two)</summary>
			InitialDirectionX,
			///<summary>Y part of the initial direction</summary>
			InitialDirectionY,
			///<summary>Z part of the initial direction</summary>
			InitialDirectionZ,
			///<summary>Extent of the acceleration on the X axis</summary>
			BoundingBoxWidth,
			///<summary>Extent of the acceleration on the Y axis</summary>
			BoundingBoxHeight,
			///<summary>Extent of the acceleration on the Z axis</summary>
			BoundingBoxDepth,
			///<summary>Length of the bounding box diagonal</summary>
			BoundingBoxLength,
			///<summary>Distance between the first and the last point</summary>
			FirstLastDistance,
			///<summary>Summed distance between consecutive points</summary>
			TotalLength,
			///<summary>Summed angle turned between consecutive steps</summary>
			TotalAngleTraversed,
			///<summary>Summed squared angle turned between consecutive steps</summary>
			TotalSquaredAngleTraversed,
			///<summary>Largest squared rate of change of the acceleration between consecutive points</summary>
			MaximumSpeedSquared,
			///<summary>Time from the first to the last point, in seconds</summary>
			Duration,
			///<summary>Mean acceleration on the X axis</summary>
			MeanX,
			///<summary>Mean acceleration on the Y axis</summary>
			MeanY,
			///<summary>Mean acceleration on the Z axis</summary>
			MeanZ
		}
		#endregion

		///<summary>The recorded points, sorted by their timestamps</summary>
		private WiimotePointCollection mPoints;

		#region Points Property
		/// <summary>Gets the recorded points in time order (a copy)</summary>
		public WiimotePoint[] Points
		{
			get { return mPoints.ToArray(); }
		}
		#endregion

		#region InitialDirection Properties
		/// <summary>Gets the X part of the initial direction. The direction runs from the first point to the third,
		/// which smooths the first reading as InkSegment does; it is zero when those points coincide.</summary>
		public double InitialDirectionX
		{
			get { return GetInitialDirection()[0]; }
		}

		/// <summary>Gets the Y part of the initial direction</summary>
		public double InitialDirectionY
		{
			get { return GetInitialDirection()[1]; }
		}

		/// <summary>Gets the Z part of the initial direction</summary>
		public double InitialDirectionZ
		{
			get { return GetInitialDirection()[2]; }
		}
		#endregion

		#region BoundingBox Properties
		/// <summary>Gets the extent of the acceleration on the X axis (maximum minus minimum)</summary>
		public double BoundingBoxWidth
		{
			get { return GetBoundingBoxSize()[0]; }
		}

		/// <summary>Gets the extent of the acceleration on the Y axis</summary>
		public double BoundingBoxHeight
		{
			get { return GetBoundingBoxSize()[1]; }
		}

		/// <summary>Gets the extent of the acceleration on the Z axis</summary>
		public double BoundingBoxDepth
		{
			get { return GetBoundingBoxSize()[2]; }
		}

		/// <summary>Gets the length of the bounding box diagonal; e.g. extents 1, 2 and 2 give 3</summary>
		public double BoundingBoxLength
		{
			get
			{
				double[] size = GetBoundingBoxSize();
				return Math.Sqrt(size[0] * size[0] + size[1] * size[1] + size[2] * size[2]);
			}
		}
		#endregion

		#region FirstLastDistance Property
		/// <summary>Gets the distance between the first and the last point</summary>
		public double FirstLastDistance
		{
			get
			{
				WiimotePoint[] points = Points;
				if (points.Length == 0)
				{
					return 0;
				}

				return Distance(points[0], points[points.Length - 1]);
			}
		}
		#endregion

		#region TotalLength Property
		/// <summary>Gets the summed distance between consecutive points</summary>
		public double TotalLength
		{
			get
			{
				WiimotePoint[] points = Points;
				double sum = 0;
				for (int i = 1; i < points.Length; i++)
				{
					sum += Distance(points[i - 1], points[i]);
				}

				return sum;
			}
		}
		#endregion

		#region TotalAngleTraversed Properties
		/// <summary>Gets the summed angle, in radians, between each step and the next. In 3D the turn has no
		/// sign, so each term lies in 0 to pi; a step of length zero turns by zero.</summary>
		public double TotalAngleTraversed
		{
			get
			{
				double sum = 0;
				foreach (double angle in GetTurnAngles())
				{
					sum += angle;
				}

				return sum;
			}
		}

		/// <summary>Gets the summed squared angle between each step and the next</summary>
		public double TotalSquaredAngleTraversed
		{
			get
			{
				double sum = 0;
				foreach (double angle in GetTurnAngles())
				{
					sum += angle * angle;
				}

				return sum;
			}
		}
		#endregion

		#region MaximumSpeedSquared Property
		/// <summary>Gets the largest squared rate of change of the acceleration between consecutive points, in
		/// (g per second) squared; zero with fewer than two points</summary>
		public double MaximumSpeedSquared
		{
			get
			{
				WiimotePoint[] points = Points;
				double maxValue = 0;
				for (int i = 1; i < points.Length; i++)
				{
					// The points are keyed by timestamp, so consecutive points never share one.
					double deltaT = (points[i].TimeStamp - points[i - 1].TimeStamp).TotalSeconds;
					double distance = Distance(points[i - 1], points[i]);
					double speedSquared = (distance * distance) / (deltaT * deltaT);
					if (speedSquared > maxValue)
					{
						maxValue = speedSquared;
					}
				}

				return maxValue;
			}
		}
		#endregion

		#region Duration Property
		/// <summary>Gets the time from the first to the last point, in seconds</summary>
		public double Duration
		{
			get
			{
				WiimotePoint[] points = Points;
				if (points.Length == 0)
				{
					return 0;
				}

				return (points[points.Length - 1].TimeStamp - points[0].TimeStamp).TotalSeconds;
			}
		}
		#endregion

		#region Mean Properties
		/// <summary>Gets the mean acceleration on the X axis</summary>
		public double MeanX
		{
			get { return GetMean()[0]; }
		}

		/// <summary>Gets the mean acceleration on the Y axis</summary>
		public double MeanY
		{
			get { return GetMean()[1]; }
		}

		/// <summary>Gets the mean acceleration on the Z axis</summary>
		public double MeanZ
		{
			get { return GetMean()[2]; }
		}
		#endregion

		#region Constructor
		/// <summary>Constructor that creates an empty gesture; points are added while it is recorded</summary>
		public Gesture()
		{
			mPoints = new WiimotePointCollection();
		}
		#endregion

		#region AddPoint Method
		/// <summary>Adds a recorded point to the gesture</summary>
		/// <param name="wiimotePoint">The WiimotePoint to add; its timestamp must differ from those already added</param>
		public void AddPoint(WiimotePoint wiimotePoint)
		{
			Assert.ParamIsNotNull("wiimotePoint", wiimotePoint);

			mPoints.Add(wiimotePoint);
		}
		#endregion

		#region GetFeatureValue Methods
		/// <summary>Gets the value of a feature for this gesture</summary>
		/// <param name="feature">The feature to compute</param>
		/// <returns>The feature value</returns>
		public double GetFeatureValue(Features feature)
		{
			return GetFeatureValueFromSample(feature, this);
		}

		/// <summary>Gets the value of a feature for a gesture sample</summary>
		/// <param name="feature">The feature to compute</param>
		/// <param name="sample">The gesture sample</param>
		/// <returns>The feature value</returns>
		public static double GetFeatureValueFromSample(Features feature, Gesture sample)
		{
			Assert.ParamIsNotNull("sample", sample);

			switch (feature)
			{
				case Features.InitialDirectionX: return sample.InitialDirectionX;
				case Features.InitialDirectionY: return sample.InitialDirectionY;
				case Features.InitialDirectionZ: return sample.InitialDirectionZ;
				case Features.BoundingBoxWidth: return sample.BoundingBoxWidth;
				case Features.BoundingBoxHeight: return sample.BoundingBoxHeight;
				case Features.BoundingBoxDepth: return sample.BoundingBoxDepth;
				case Features.BoundingBoxLength: return sample.BoundingBoxLength;
				case Features.FirstLastDistance: return sample.FirstLastDistance;
				case Features.TotalLength: return sample.TotalLength;
				case Features.TotalAngleTraversed: return sample.TotalAngleTraversed;
				case Features.TotalSquaredAngleTraversed: return sample.TotalSquaredAngleTraversed;
				case Features.MaximumSpeedSquared: return sample.MaximumSpeedSquared;
				case Features.Duration: return sample.Duration;
				case Features.MeanX: return sample.MeanX;
				case Features.MeanY: return sample.MeanY;
				case Features.MeanZ: return sample.MeanZ;
				default: throw new Exception("Feature [" + feature.ToString() + "] not found");
			}
		}
		#endregion

		#region Load Method
		/// <summary>Reads a gesture written by Save: the point count followed by each point</summary>
		/// <param name="reader">The BinaryReader to read from</param>
		/// <returns>A new Gesture</returns>
		public static Gesture Load(BinaryReader reader)
		{
			Assert.ParamIsNotNull("reader", reader);

			Gesture gesture = new Gesture();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				gesture.AddPoint(WiimotePoint.Load(reader));
			}

			return gesture;
		}
		#endregion

		#region Save Method
		/// <summary>Writes the point count followed by each point in time order</summary>
		/// <param name="writer">The BinaryWriter to write to</param>
		public void Save(BinaryWriter writer)
		{
			Assert.ParamIsNotNull("writer", writer);

			writer.Write(mPoints.Count);
			foreach (WiimotePoint point in mPoints.Values)
			{
				point.Save(writer);
			}
		}
		#endregion

		#region Private Methods
		/// <summary>Gets the acceleration of a point as an array of X, Y and Z</summary>
		private static double[] GetAcceleration(WiimotePoint point)
		{
			return new double[] { point.AccelState.X, point.AccelState.Y, point.AccelState.Z };
		}

		/// <summary>Gets the distance between the accelerations of two points</summary>
		private static double Distance(WiimotePoint point1, WiimotePoint point2)
		{
			double[] a = GetAcceleration(point1);
			double[] b = GetAcceleration(point2);
			return Math.Sqrt((b[0] - a[0]) * (b[0] - a[0]) + (b[1] - a[1]) * (b[1] - a[1]) + (b[2] - a[2]) * (b[2] - a[2]));
		}

		/// <summary>Gets the unit vector from the first point to the third (or second), or zeros</summary>
		private double[] GetInitialDirection()
		{
			WiimotePoint[] points = Points;
			double[] direction = new double[3];
			if (points.Length > 1)
			{
				double[] first = GetAcceleration(points[0]);
				double[] next = GetAcceleration(points.Length > 2 ? points[2] : points[1]);
				double length = Distance(points[0], points.Length > 2 ? points[2] : points[1]);
				if (length > 0)
				{
					for (int axis = 0; axis < 3; axis++)
					{
						direction[axis] = (next[axis] - first[axis]) / length;
					}
				}
			}

			return direction;
		}

		/// <summary>Gets the extent of the points on each axis, or zeros when there are none</summary>
		private double[] GetBoundingBoxSize()
		{
			WiimotePoint[] points = Points;
			double[] size = new double[3];
			if (points.Length > 0)
			{
				double[] min = GetAcceleration(points[0]);
				double[] max = GetAcceleration(points[0]);
				foreach (WiimotePoint point in points)
				{
					double[] acceleration = GetAcceleration(point);
					for (int axis = 0; axis < 3; axis++)
					{
						min[axis] = Math.Min(min[axis], acceleration[axis]);
						max[axis] = Math.Max(max[axis], acceleration[axis]);
					}
				}

				for (int axis = 0; axis < 3; axis++)
				{
					size[axis] = max[axis] - min[axis];
				}
			}

			return size;
		}

		/// <summary>Gets the mean acceleration on each axis, or zeros when there are no points</summary>
		private double[] GetMean()
		{
			WiimotePoint[] points = Points;
			double[] mean = new double[3];
			foreach (WiimotePoint point in points)
			{
				double[] acceleration = GetAcceleration(point);
				for (int axis = 0; axis < 3; axis++)
				{
					mean[axis] += acceleration[axis] / points.Length;
				}
			}

			return mean;
		}

		/// <summary>Gets the angle at each inner point between the step into it and the step out of it</summary>
		private List<double> GetTurnAngles()
		{
			WiimotePoint[] points = Points;
			List<double> angles = new List<double>();
			for (int i = 1; i < points.Length - 1; i++)
			{
				double[] previous = GetAcceleration(points[i - 1]);
				double[] current = GetAcceleration(points[i]);
				double[] next = GetAcceleration(points[i + 1]);

				double[] stepIn = new double[3];
				double[] stepOut = new double[3];
				for (int axis = 0; axis < 3; axis++)
				{
					stepIn[axis] = current[axis] - previous[axis];
					stepOut[axis] = next[axis] - current[axis];
				}

				// atan2 of the cross product's length and the dot product gives the angle in 0 to pi
				// and is zero, not NaN, when either step has no length.
				double crossX = stepIn[1] * stepOut[2] - stepIn[2] * stepOut[1];
				double crossY = stepIn[2] * stepOut[0] - stepIn[0] * stepOut[2];
				double crossZ = stepIn[0] * stepOut[1] - stepIn[1] * stepOut[0];
				double cross = Math.Sqrt(crossX * crossX + crossY * crossY + crossZ * crossZ);
				double dot = stepIn[0] * stepOut[0] + stepIn[1] * stepOut[1] + stepIn[2] * stepOut[2];
				angles.Add(Math.Atan2(cross, dot));
			}

			return angles;
		}
		#endregion
	}
	#endregion

	#region GestureCollection Class
	/// <summary>A list of Gesture samples saved as a 32-bit count followed by each gesture in list order</summary>
	public class GestureCollection : List<Gesture>
	{
		#region Load Method
		/// <summary>Reads a collection written by Save</summary>
		/// <param name="reader">The BinaryReader to read from</param>
		/// <returns>A new GestureCollection</returns>
		public static GestureCollection Load(BinaryReader reader)
		{
			Assert.ParamIsNotNull("reader", reader);

			GestureCollection gestures = new GestureCollection();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				gestures.Add(Gesture.Load(reader));
			}

			return gestures;
		}
		#endregion

		#region Save Method
		/// <summary>Writes the count followed by each gesture</summary>
		/// <param name="writer">The BinaryWriter to write to</param>
		public void Save(BinaryWriter writer)
		{
			Assert.ParamIsNotNull("writer", writer);

			writer.Write(this.Count);
			foreach (Gesture gesture in this)
			{
				gesture.Save(writer);
			}
		}
		#endregion
	}
	#endregion
}
