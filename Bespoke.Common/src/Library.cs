/*
 * Small comparisons shared by the parts.
 */
using System;

namespace Bespoke.Common
{
    /// <summary>
    /// General helper methods.
    /// </summary>
    public static class Library
    {
        #region ValuesInProximity

        /// <summary>
        /// Gets whether two values lie within the threshold of each other (inclusive).
        /// </summary>
        /// <param name="value1">The first value.</param>
        /// <param name="value2">The second value.</param>
        /// <param name="threshold">The largest difference still counted as in proximity.</param>
        /// <returns>true if the absolute difference is no larger than the threshold.</returns>
        public static bool ValuesInProximity(float value1, float value2, float threshold)
        {
            return Math.Abs(value1 - value2) <= threshold;
        }

        /// <summary>
        /// Gets whether two times lie within the threshold of each other (inclusive).
        /// </summary>
        /// <param name="value1">The first time.</param>
        /// <param name="value2">The second time.</param>
        /// <param name="threshold">The largest difference still counted as in proximity.</param>
        /// <returns>true if the absolute difference is no larger than the threshold.</returns>
        public static bool ValuesInProximity(DateTime value1, DateTime value2, TimeSpan threshold)
        {
            return (value1 - value2).Duration() <= threshold;
        }

        #endregion
    }
}
