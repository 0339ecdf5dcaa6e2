/*
 * Stand-in for AForge.NET's AForge.Imaging.Filters.GrayscaleBT709: turns a 24/32 bpp colour
 * image into an 8 bpp grayscale image with the ITU-R BT.709 weights (0.2125 R + 0.7154 G +
 * 0.0721 B).
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace AForge.Imaging.Filters
{
    /// <summary>
    /// Grayscale image using the BT709 algorithm.
    /// </summary>
    public class GrayscaleBT709
    {
        #region Constants

        // The weights 0.2125, 0.7154 and 0.0721 in ten-thousandths, for integer arithmetic.
        private const int RedCoefficient = 2125;
        private const int GreenCoefficient = 7154;
        private const int BlueCoefficient = 721;
        private const int CoefficientScale = 10000;

        #endregion

        /// <summary>
        /// Applies the filter to an image.
        /// </summary>
        /// <param name="image">A 24 or 32 bpp colour image.</param>
        /// <returns>A new 8 bpp grayscale image.</returns>
        public Bitmap Apply(Bitmap image)
        {
            ImageBuffer source = ImageBuffer.FromBitmap(image);
            if (source.IsGrayscale)
            {
                throw new UnsupportedImageFormatException("The grayscale filter takes colour images only.");
            }

            ImageBuffer destination = new ImageBuffer(source.Width, source.Height, PixelFormat.Format8bppIndexed);
            byte[] sourcePixels = source.Pixels;
            byte[] destinationPixels = destination.Pixels;
            int bytesPerPixel = source.BytesPerPixel;
            for (int y = 0; y < source.Height; y++)
            {
                int sourceOffset = y * source.Stride;
                int destinationOffset = y * destination.Stride;
                for (int x = 0; x < source.Width; x++, sourceOffset += bytesPerPixel)
                {
                    // GDI+ keeps colour pixels in blue, green, red order.
                    int luminance = RedCoefficient * sourcePixels[sourceOffset + 2] + GreenCoefficient * sourcePixels[sourceOffset + 1] + BlueCoefficient * sourcePixels[sourceOffset];
                    destinationPixels[destinationOffset + x] = (byte)(luminance / CoefficientScale);
                }
            }

            return destination.ToBitmap();
        }
    }
}
