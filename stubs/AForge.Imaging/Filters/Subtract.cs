/*
 * Stand-in for AForge.NET's AForge.Imaging.Filters.Subtract: subtracts the overlay image from the
 * source image, channel by channel, clipping at 0.
 */
using System.Drawing;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Subtract filter: source minus overlay, never below 0.
    /// </summary>
    public class Subtract : TwoSourceFilter
    {
        /// <summary>
        /// Initializes a new <see cref="Subtract"/> filter.
        /// </summary>
        /// <param name="overlayImage">The image to subtract from each source image.</param>
        public Subtract(Bitmap overlayImage)
            : base(overlayImage)
        {
        }

        /// <summary>
        /// Returns the source value minus the overlay value, or 0 if that is negative.
        /// </summary>
        protected override byte Combine(byte sourceValue, byte overlayValue)
        {
            return (byte)(sourceValue > overlayValue ? sourceValue - overlayValue : 0);
        }
    }
}
