/*
 * Stand-in for AForge.NET's AForge.Imaging.Filters.Threshold: binarizes an 8 bpp grayscale image,
 * pixels at or above the threshold become white (255), the rest black (0).
 */
using System.Drawing;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Threshold binarization.
    /// </summary>
    public class Threshold
    {
        #region Private Fields

        private byte mThresholdValue;

        #endregion

        /// <summary>
        /// Initializes a new <see cref="Threshold"/> filter.
        /// </summary>
        /// <param name="threshold">The threshold value.</param>
        public Threshold(byte threshold)
        {
            mThresholdValue = threshold;
        }

        /// <summary>
        /// Applies the filter to an image.
        /// </summary>
        /// <param name="image">An 8 bpp grayscale image.</param>
        /// <returns>A new 8 bpp binary image.</returns>
        public Bitmap Apply(Bitmap image)
        {
            ImageBuffer buffer = ImageBuffer.FromBitmap(image);
            if (!buffer.IsGrayscale)
            {
                throw new UnsupportedImageFormatException("The threshold filter takes 8 bpp grayscale images only.");
            }

            byte[] pixels = buffer.Pixels;
            for (int index = 0; index < pixels.Length; index++)
            {
                pixels[index] = (byte)(pixels[index] >= mThresholdValue ? 255 : 0);
            }

            return buffer.ToBitmap();
        }
    }
}
