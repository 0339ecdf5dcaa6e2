/*
 * Builds a lookup table that maps each camera pixel to a screen position from four corner
 * correspondences. BuildMatrix derives the projective mapping from the unit square onto a
 * quadrilateral. BuildCameraMatrix inverts that mapping for the camera corners.
 * CreateCalibrationTable multiplies the two, so camera space passes through the unit square into
 * screen space. The product is kept in a static field that GetCalibratedPoint reads while the
 * table is filled, so the field must be assigned before the fill loop.
 */
using System.Collections.Generic;
using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;

namespace Bespoke.MultiTouch.Framework
{
	public class FourPointCalibration
	{
		/// <summary>
		/// Camera-to-screen homography from the latest CreateCalibrationTable call, shared by all
		/// callers of the class.
		/// </summary>
		private static Matrix sCalibrationMatrix;

		/// <summary>
		/// Limitations:
		/// 1) Requires exactly four calibration points to create the table
		/// 2) The FTIR surface needs to be square and the calibration points need to be situated on the corners.
		/// </summary>
		/// <param name="rows"></param>
		/// <param name="columns"></param>
		/// <param name="calibrationPoints"></param>
		public static CalibrationTable CreateCalibrationTable(int rows, int columns, CalibrationPointCollection calibrationPoints)
		{
			Assert.IsTrue("calibrationPoints.Count", (calibrationPoints.Count == 4));
			CalibrationTable calibrationTable = new CalibrationTable(rows, columns, calibrationPoints);
			// Row vectors [x y 0 w] are multiplied from the left, so the camera inverse (camera to
			// unit square) acts first and the screen mapping second. Example: camera corners
			// (0,0), (2,0), (2,2), (0,2) and screen corners (0,0), (4,0), (4,4), (0,4) give a
			// scale by 2, so cell [1, 3] (camera x 3, y 1) becomes (6, 2).
			Matrix sourceMatrix = BuildCameraMatrix(calibrationTable.CalibrationPoints.CameraPositions);
			Matrix outputMatrix = BuildMatrix(calibrationTable.CalibrationPoints.ScreenPositions);
			sCalibrationMatrix = sourceMatrix * outputMatrix;
			for (int row = 0; row < calibrationTable.Rows; row++)
			{
				for (int column = 0; column < calibrationTable.Columns; column++)
				{
					calibrationTable[row, column] = GetCalibratedPoint(row, column);
				}
			}
			return calibrationTable;
		}

		/// <summary>
		/// Maps the unit-square corners (0,0), (1,0), (1,1), (0,1) onto positions 0, 1, 2, 3 in
		/// that order, so the list needs four points in that winding.
		/// </summary>
		private static Matrix BuildMatrix(List<Vector2> sourcePositions)
		{
			Matrix matrix = new Matrix(4);
			Vector2 d1 = sourcePositions[1] - sourcePositions[2];
			Vector2 d2 = sourcePositions[3] - sourcePositions[2];
			Vector2 sumD = sourcePositions[0] - sourcePositions[1] + (sourcePositions[2] - sourcePositions[3]);

			// The shared denominator is the cross product of d1 and d2. sumD is zero for a
			// parallelogram, which zeroes gm and hm and leaves an affine map.
			float gm = (sumD.X * d2.Y - d2.X * sumD.Y) / (d1.X * d2.Y - d2.X * d1.Y);
			float hm = (d1.X * sumD.Y - sumD.X * d1.Y) / (d1.X * d2.Y - d2.X * d1.Y);
			float a = (sourcePositions[1].X - sourcePositions[0].X) + gm * sourcePositions[1].X;
			float d = (sourcePositions[3].X - sourcePositions[0].X) + hm * sourcePositions[3].X;
			float g = sourcePositions[0].X;
			float b = (sourcePositions[1].Y - sourcePositions[0].Y) + gm * sourcePositions[1].Y;
			float e = (sourcePositions[3].Y - sourcePositions[0].Y) + hm * sourcePositions[3].Y;
			float h = sourcePositions[0].Y;

			// Column 0 yields x, column 1 y and column 3 the homogeneous w; row and column 2 form
			// a z slot kept at identity.
			matrix[0, 0] = a;
			matrix[0, 1] = b;
			matrix[0, 2] = 0;
			matrix[0, 3] = gm;
			matrix[1, 0] = d;
			matrix[1, 1] = e;
			matrix[1, 2] = 0;
			matrix[1, 3] = hm;
			matrix[2, 0] = 0;
			matrix[2, 1] = 0;
			matrix[2, 2] = 1;
			matrix[2, 3] = 0;
			matrix[3, 0] = g;
			matrix[3, 1] = h;
			matrix[3, 2] = 0;
			matrix[3, 3] = 1;

			return matrix;
		}
				
		/// <summary>
		/// Returns the inverse of BuildMatrix's mapping, taking the camera quadrilateral back to
		/// the unit square. Each entry is a cofactor of the 3×3 projective part times 1 /
		/// determinant.
		/// </summary>
		private static Matrix BuildCameraMatrix(List<Vector2> sourcePositions)
		{
			Matrix cameraMatrix = new Matrix(4);
			Matrix calibrationMatrix = BuildMatrix(sourcePositions);
			float a11 = (float) calibrationMatrix[0, 0];
			float a21 = (float) calibrationMatrix[1, 0];
			float a13 = (float) calibrationMatrix[3, 0];
			float a12 = (float) calibrationMatrix[0, 1];
			float a22 = (float) calibrationMatrix[1, 1];
			float a23 = (float) calibrationMatrix[3, 1];
			float a14 = (float) calibrationMatrix[0, 3];
			float a24 = (float) calibrationMatrix[1, 3];

			float xpart1 = (a22 - a23 * a24);
			float xpart2 = a13 * a24 - a21;
			float xpart3 = a21 * a23 - a13 * a22;
			float ypart1= a23 * a14 - a12;
			float ypart2 = a11 - a13 * a14;
			float ypart3 = a13 * a12 - a11 * a23;
			float part12 = (a12 * a24 - a22 * a14);
			float part22 = (a21 * a14 - a11 * a24);
			float part32 = a11 * a22 - a21 * a12;

			float val = 1 / (a11 * xpart1 + a21 * ypart1 + a13 * part12);

			cameraMatrix[0, 0] = xpart1 * val;
			cameraMatrix[0, 1] = ypart1 * val;
			cameraMatrix[0, 2] = 0;
			cameraMatrix[0, 3] = part12 * val;
			cameraMatrix[1, 0] = xpart2 * val;
			cameraMatrix[1, 1] = ypart2 * val;
			cameraMatrix[1, 2] = 0;
			cameraMatrix[1, 3] = part22 * val;
			cameraMatrix[2, 0] = 0;
			cameraMatrix[2, 1] = 0;
			cameraMatrix[2, 2] = 1;
			cameraMatrix[2, 3] = 0;
			cameraMatrix[3, 0] = xpart3 * val;
			cameraMatrix[3, 1] = ypart3 * val;
			cameraMatrix[3, 2] = 0;
			cameraMatrix[3, 3] = part32 * val;

			return cameraMatrix;
		}


		/// <summary>
		/// Applies sCalibrationMatrix to (column, row, 1) and divides x and y by the resulting w.
		/// </summary>
		private static Vector2 GetCalibratedPoint(int row, int column)
		{
			Vector2 inputVector = new Vector2(column, row);
			float[] v = new float[3];
			v[0] = (float) (inputVector.X * sCalibrationMatrix[0, 0] + inputVector.Y * sCalibrationMatrix[1, 0] + sCalibrationMatrix[3, 0]);
			v[1] = (float)(inputVector.X * sCalibrationMatrix[0, 1] + inputVector.Y * sCalibrationMatrix[1, 1] + sCalibrationMatrix[3, 1]);
			v[2] = (float)(inputVector.X * sCalibrationMatrix[0, 3] + inputVector.Y * sCalibrationMatrix[1, 3] + sCalibrationMatrix[3, 3]);
			return new Vector2(v[0] / v[2], v[1] / v[2]);
		}
	}
}
