/*
 * Part of the stand-in for AForge.NET's imaging library: a managed copy of a bitmap's pixels
 * (8 bpp grayscale, 24 bpp RGB or 32 bpp RGB/ARGB, rows in BGR(A) byte order as GDI+ keeps them)
 * that the filters and the blob counter work on, and that turns back into a new Bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    /// <summary>
    /// A managed copy of a bitmap's pixels.
    /// </summary>
    internal sealed class ImageBuffer
    {
        #region Private Fields

        private int mWidth;
        private int mHeight;
        private int mStride;
        private int mBytesPerPixel;
        private PixelFormat mPixelFormat;
        private byte[] mPixels;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the width in pixels.
        /// </summary>
        public int Width
        {
            get { return mWidth; }
        }

        /// <summary>
        /// Gets the height in pixels.
        /// </summary>
        public int Height
        {
            get { return mHeight; }
        }

        /// <summary>
        /// Gets the number of bytes in one row.
        /// </summary>
        public int Stride
        {
            get { return mStride; }
        }

        /// <summary>
        /// Gets the number of bytes of one pixel (1, 3 or 4).
        /// </summary>
        public int BytesPerPixel
        {
            get { return mBytesPerPixel; }
        }

        /// <summary>
        /// Gets the pixel format.
        /// </summary>
        public PixelFormat PixelFormat
        {
            get { return mPixelFormat; }
        }

        /// <summary>
        /// Gets the pixel bytes, row after row.
        /// </summary>
        public byte[] Pixels
        {
            get { return mPixels; }
        }

        /// <summary>
        /// Gets whether the image is 8 bpp grayscale.
        /// </summary>
        public bool IsGrayscale
        {
            get { return mPixelFormat == PixelFormat.Format8bppIndexed; }
        }

        #endregion

        /// <summary>
        /// Initializes a new, black <see cref="ImageBuffer"/>.
        /// </summary>
        /// <param name="width">The width in pixels.</param>
        /// <param name="height">The height in pixels.</param>
        /// <param name="pixelFormat">One of the supported pixel formats.</param>
        public ImageBuffer(int width, int height, PixelFormat pixelFormat)
        {
            mWidth = width;
            mHeight = height;
            mPixelFormat = pixelFormat;
            mBytesPerPixel = GetBytesPerPixel(pixelFormat);
            mStride = width * mBytesPerPixel;
            mPixels = new byte[mStride * height];
        }

        #region Public Methods

        /// <summary>
        /// Copies the pixels of a bitmap.
        /// </summary>
        /// <param name="image">The bitmap to copy.</param>
        /// <returns>The copy.</returns>
        public static ImageBuffer FromBitmap(Bitmap image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            ImageBuffer buffer = new ImageBuffer(image.Width, image.Height, image.PixelFormat);
            BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadOnly, image.PixelFormat);
            try
            {
                for (int y = 0; y < buffer.mHeight; y++)
                {
                    Marshal.Copy(new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), buffer.mPixels, y * buffer.mStride, buffer.mStride);
                }
            }
            finally
            {
                image.UnlockBits(data);
            }

            return buffer;
        }

        /// <summary>
        /// Makes a new bitmap holding these pixels; 8 bpp images get a grayscale palette.
        /// </summary>
        /// <returns>The new bitmap.</returns>
        public Bitmap ToBitmap()
        {
            Bitmap image = new Bitmap(mWidth, mHeight, mPixelFormat);
            if (IsGrayscale)
            {
                ColorPalette palette = image.Palette;
                for (int index = 0; index < 256; index++)
                {
                    palette.Entries[index] = Color.FromArgb(index, index, index);
                }
                image.Palette = palette;
            }

            BitmapData data = image.LockBits(new Rectangle(0, 0, mWidth, mHeight), ImageLockMode.WriteOnly, mPixelFormat);
            try
            {
                for (int y = 0; y < mHeight; y++)
                {
                    Marshal.Copy(mPixels, y * mStride, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), mStride);
                }
            }
            finally
            {
                image.UnlockBits(data);
            }

            return image;
        }

        /// <summary>
        /// Throws unless another image has the same size and pixel format as this one.
        /// </summary>
        /// <param name="other">The image to compare.</param>
        public void AssertSameShape(ImageBuffer other)
        {
            if (other.mWidth != mWidth || other.mHeight != mHeight || other.mPixelFormat != mPixelFormat)
            {
                throw new ArgumentException("The overlay image must have the same size and pixel format as the source image.");
            }
        }

        #endregion

        #region Private Methods

        private static int GetBytesPerPixel(PixelFormat pixelFormat)
        {
            switch (pixelFormat)
            {
                case PixelFormat.Format8bppIndexed:
                    return 1;
                case PixelFormat.Format24bppRgb:
                    return 3;
                case PixelFormat.Format32bppRgb:
                case PixelFormat.Format32bppArgb:
                case PixelFormat.Format32bppPArgb:
                    return 4;
                default:
                    throw new UnsupportedImageFormatException("Unsupported pixel format of the source image: " + pixelFormat);
            }
        }

        #endregion
    }
}
