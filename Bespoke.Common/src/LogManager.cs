/*
 * Writes diagnostic lines to the trace listeners and standard error.
 */
using System;
using System.Diagnostics;

namespace Bespoke.Common
{
    /// <summary>
    /// Writes log messages.
    /// </summary>
    public static class LogManager
    {
        #region Write

        /// <summary>
        /// Writes a time-stamped message to standard error and the trace listeners.
        /// </summary>
        /// <param name="message">The message to write.</param>
        public static void Write(string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message;
            Console.Error.WriteLine(line);
            Trace.WriteLine(line);
        }

        #endregion
    }
}
