/*
 * Stand-in for AForge.NET's AForge.Imaging.Filters.Merge: keeps, channel by channel, the larger of
 * the source and overlay values.
 */
using System;
using System.Drawing;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Merge filter: the maximum of source and overlay.
    /// </summary>
    public class Merge : TwoSourceFilter
    {
        /// <summary>
        /// Initializes a new <see cref="Merge"/> filter.
        /// </summary>
        /// <param name="overlayImage">The image to merge with each source image.</param>
        public Merge(Bitmap overlayImage)
            : base(overlayImage)
        {
        }

        /// <summary>
        /// Returns the larger of the two values.
        /// </summary>
        protected override byte Combine(byte sourceValue, byte overlayValue)
        {
            return Math.Max(sourceValue, overlayValue);
        }
    }
}
