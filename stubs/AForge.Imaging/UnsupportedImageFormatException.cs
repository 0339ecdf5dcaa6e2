/*
 * Stand-in for AForge.NET's AForge.Imaging.UnsupportedImageFormatException: thrown when a filter
 * or the blob counter is handed a pixel format it does not process.
 */
using System;

namespace AForge.Imaging
{
    /// <summary>
    /// The exception thrown when an image's pixel format is not supported by a filter.
    /// </summary>
    public class UnsupportedImageFormatException : ArgumentException
    {
        /// <summary>
        /// Initializes a new <see cref="UnsupportedImageFormatException"/> instance.
        /// </summary>
        /// <param name="message">The message describing the error.</param>
        public UnsupportedImageFormatException(string message)
            : base(message)
        {
        }
    }
}
