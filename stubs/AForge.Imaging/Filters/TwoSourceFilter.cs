/*
 * Part of the stand-in for AForge.NET's imaging library: the shared pixel loop of the filters
 * that combine a source image with an overlay image of the same size and format (Subtract, Merge).
 * Colour channels are combined; the alpha byte of 32 bpp images is kept from the source. The
 * overlay's pixels are read on first use and kept.
 */
using System;
using System.Drawing;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// A filter combining each pixel of the source image with the same pixel of an overlay image.
    /// </summary>
    public abstract class TwoSourceFilter
    {
        #region Private Fields

        private Bitmap mOverlayImage;
        private ImageBuffer mOverlayBuffer;

        #endregion

        /// <summary>
        /// Initializes a new <see cref="TwoSourceFilter"/>.
        /// </summary>
        /// <param name="overlayImage">The overlay image.</param>
        protected TwoSourceFilter(Bitmap overlayImage)
        {
            if (overlayImage == null)
            {
                throw new ArgumentNullException("overlayImage");
            }

            mOverlayImage = overlayImage;
        }

        /// <summary>
        /// Applies the filter to an image.
        /// </summary>
        /// <param name="image">An image of the overlay's size and pixel format.</param>
        /// <returns>A new image.</returns>
        public Bitmap Apply(Bitmap image)
        {
            ImageBuffer source = ImageBuffer.FromBitmap(image);
            // The overlay's pixels are read once and kept.
            ImageBuffer overlay = mOverlayBuffer;
            if (overlay == null)
            {
                overlay = ImageBuffer.FromBitmap(mOverlayImage);
                mOverlayBuffer = overlay;
            }
            source.AssertSameShape(overlay);

            byte[] sourcePixels = source.Pixels;
            byte[] overlayPixels = overlay.Pixels;
            // 8 bpp: every byte; 24 bpp: every byte; 32 bpp: blue, green and red of each pixel.
            int channels = source.BytesPerPixel == 4 ? 3 : source.BytesPerPixel;
            for (int offset = 0; offset < sourcePixels.Length; offset += source.BytesPerPixel)
            {
                for (int channel = 0; channel < channels; channel++)
                {
                    sourcePixels[offset + channel] = Combine(sourcePixels[offset + channel], overlayPixels[offset + channel]);
                }
            }

            return source.ToBitmap();
        }

        /// <summary>
        /// Combines one channel value of the source with the same channel of the overlay.
        /// </summary>
        /// <param name="sourceValue">The source value.</param>
        /// <param name="overlayValue">The overlay value.</param>
        /// <returns>The resulting value.</returns>
        protected abstract byte Combine(byte sourceValue, byte overlayValue);
    }
}
