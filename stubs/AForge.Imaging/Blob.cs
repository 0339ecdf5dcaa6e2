/*
 * Stand-in for AForge.NET's AForge.Imaging.Blob: one object found by the BlobCounter, with its
 * number, bounding rectangle and an image of the object's own pixels.
 */
using System.Drawing;

namespace AForge.Imaging
{
    /// <summary>
    /// An object (connected group of non-background pixels) found in an image.
    /// </summary>
    public class Blob
    {
        #region Private Fields

        private int mID;
        private Rectangle mRectangle;
        private Bitmap mImage;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of the blob, from 1 in the order the blobs were found.
        /// </summary>
        public int ID
        {
            get { return mID; }
        }

        /// <summary>
        /// Gets the bounding rectangle of the blob in the processed image.
        /// </summary>
        public Rectangle Rectangle
        {
            get { return mRectangle; }
        }

        /// <summary>
        /// Gets the blob's image: the rectangle's pixels, with pixels of other blobs and the
        /// background left black.
        /// </summary>
        public Bitmap Image
        {
            get { return mImage; }
        }

        #endregion

        /// <summary>
        /// Initializes a new <see cref="Blob"/> instance.
        /// </summary>
        /// <param name="id">The number of the blob.</param>
        /// <param name="rectangle">The bounding rectangle.</param>
        /// <param name="image">The blob's image.</param>
        public Blob(int id, Rectangle rectangle, Bitmap image)
        {
            mID = id;
            mRectangle = rectangle;
            mImage = image;
        }
    }
}
