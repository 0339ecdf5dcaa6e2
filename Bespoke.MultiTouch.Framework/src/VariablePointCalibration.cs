/*
 * Fills a calibration table by inverse-distance weighting: each cell (column, row) is moved by a
 * blend of every calibration point's correction vector, with nearer camera positions weighing
 * more. The points reach GetCalibratedPoint through a static field, so CreateCalibrationTable sets
 * it before filling any cell.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;

#endregion Using Directives

namespace Bespoke.MultiTouch.Framework
{
    public static class VariablePointCalibration
    {
        private static CalibrationPointCollection sCalibrationPoints;

        /// <summary>
        /// Creates a calibration table given the rows and columns,
        /// weighting the correction vectors of the calibration points by their distance.
        /// </summary>
        public static CalibrationTable CreateCalibrationTable(
            Int32 rows, Int32 columns, CalibrationPointCollection calibrationPoints)
        {
            Assert.ParamIsNotNull(calibrationPoints);
            // The table gets its own empty point collection; the points passed in are only read to
            // compute the cells.
            var returnVal = new CalibrationTable(rows, columns);
            sCalibrationPoints = calibrationPoints;

            for (Int32 row = 0; row < returnVal.Rows; row++)
            {
                for (Int32 column = 0; column < returnVal.Columns; column++)
                {
                    returnVal[row, column] = GetCalibratedPoint(row, column);
                }
            }

            return returnVal;
        }

        private static Vector2 GetCalibratedPoint(Int32 row, Int32 column)
        {
            // Column is X and row is Y, measured against each point's camera position; adding the
            // same point instance twice makes Dictionary.Add throw.
            Vector2 screenPosition = new Vector2(column, row);
            Dictionary<CalibrationPoint, Single> distances = new Dictionary<CalibrationPoint, Single>();
            Single totalDistance = 0;
            foreach (var cal in sCalibrationPoints)
            {
                Single dist = Vector2.Distance(cal.CameraPosition, screenPosition);
                distances.Add(cal, dist);
                totalDistance += dist;
            }

            var distanceQuotients = new List<Single>();
            Single sumOfQuotients = 0;
            foreach (var dist in distances.Values)
            {
                // Each quotient is totalDistance / dist, then normalised by the sum of all
                // quotients: distances 1 and 3 give a total of 4, quotients 4 and 4/3, and weights
                // 0.75 and 0.25. A zero distance gets Single.MaxValue instead of a division by
                // zero.
                Single quotient = (dist == 0) ? Single.MaxValue : (totalDistance / dist);
                distanceQuotients.Add(quotient);
                sumOfQuotients += quotient;
            }

            Vector2 sum = Vector2.Zero;
            for (Int32 i = 0; i < sCalibrationPoints.Count; i++)
            {
                // Pairs each quotient with the point at the same index, in the order the distances
                // were added.
                var weight = distanceQuotients[i] / sumOfQuotients;
                var value = weight * sCalibrationPoints[i].CorrectionVector;
                sum += value;
            }

            // With no calibration points the loops never run, the sum stays zero and the cell maps
            // to (column, row) unchanged.
            return new Vector2(column + sum.X, row + sum.Y);
        }
    }
}
