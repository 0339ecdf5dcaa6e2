/*
 * Argument and condition checks used at the public entry points of every part. Each check throws
 * when it fails; none is compiled away, so a condition with side effects always runs.
 */
using System;

namespace Bespoke.Common
{
    /// <summary>
    /// Checks parameters and conditions and throws when one does not hold.
    /// </summary>
    public static class Assert
    {
        #region ParamIsNotNull

        /// <summary>
        /// Throws an ArgumentNullException when the parameter is null.
        /// </summary>
        /// <param name="param">The parameter to check.</param>
        public static void ParamIsNotNull(object param)
        {
            if (param == null)
            {
                throw new ArgumentNullException();
            }
        }

        /// <summary>
        /// Throws an ArgumentNullException naming the parameter when it is null.
        /// </summary>
        /// <param name="paramName">The name of the parameter.</param>
        /// <param name="param">The parameter to check.</param>
        public static void ParamIsNotNull(string paramName, object param)
        {
            if (param == null)
            {
                throw new ArgumentNullException(paramName);
            }
        }

        #endregion

        #region IsTrue

        /// <summary>
        /// Throws an ArgumentException naming the checked item when the condition is false.
        /// </summary>
        /// <param name="name">The name of what was checked.</param>
        /// <param name="condition">The condition that must hold.</param>
        public static void IsTrue(string name, bool condition)
        {
            if (!condition)
            {
                throw new ArgumentException("Assertion failed: " + name, name);
            }
        }

        #endregion
    }
}
