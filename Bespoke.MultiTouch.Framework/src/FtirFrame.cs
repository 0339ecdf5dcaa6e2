/*
 * Carries the images and blob results of one processed camera frame. Its setters are internal, so
 * code in this assembly fills it stage by stage, while Clone and the static rectangle scaler serve
 * consumers.
 */
using System.Drawing;
using AForge.Imaging;

namespace Bespoke.MultiTouch.Framework
{
	public class FtirFrame
	{
		private Bitmap mOriginalFrame;
		private Bitmap mGrayscaleFrame;
		private Bitmap mFilteredFrame;
		private Bitmap mBackgroundSubtractedImage;
		private Rectangle[] mBlobRectangles;
		private Rectangle[] mCalibratedBlobRectangles;
		private Blob[] mBlobs;
		private FtirPointCollection mFtirPoints;

        public Bitmap OriginalFrame
		{
            get { return mOriginalFrame; }
            internal set { mOriginalFrame = value; }
		}
		public Bitmap BackgroundSubtractedImage
		{
			get { return mBackgroundSubtractedImage; }
			internal set { mBackgroundSubtractedImage = value; }
		}
		public Bitmap GrayscaleFrame
		{
            get { return mGrayscaleFrame; }
            internal set { mGrayscaleFrame = value; }
		}
		public Bitmap FilteredFrame
		{
            get { return mFilteredFrame; }
            internal set { mFilteredFrame = value; }
		}
		public Rectangle[] BlobRectangles
		{
            get { return mBlobRectangles; }
            internal set { mBlobRectangles = value; }
		}
		public Rectangle[] CalibratedBlobRectangles
		{
            get { return mCalibratedBlobRectangles; }
            internal set { mCalibratedBlobRectangles = value; }
		}
		public Blob[] Blobs
		{
            get { return mBlobs; }
            internal set { mBlobs = value; }
		}
		public FtirPointCollection FtirPoints
		{
            get { return mFtirPoints; }
            internal set { mFtirPoints = value; }
		}

		/// <summary>
		/// The point collection starts empty; every bitmap and rectangle array stays null until
		/// set.
		/// </summary>
		public FtirFrame()
		{
			mFtirPoints = new FtirPointCollection();
		}

        public FtirFrame(Bitmap originalFrame, Bitmap filteredFrame)
		{
			this.mFtirPoints = new FtirPointCollection();
            this.mOriginalFrame = originalFrame;
			this.mFilteredFrame = filteredFrame;
		}

		/// <summary>
		/// Copies only the original and filtered bitmaps, each through Bitmap.Clone; the other
		/// images, blobs and rectangles are left null and the points empty. Both bitmaps must be
		/// set, or the call throws.
		/// </summary>
		public FtirFrame Clone()
		{
			return new FtirFrame((Bitmap) this.mOriginalFrame.Clone(), (Bitmap) this.mFilteredFrame.Clone());
		}
		/// <summary>
		/// Each field is multiplied and truncated toward zero: (10, 20, 5, 5) at scales 1.5 and 2
		/// becomes (15, 40, 7, 10).
		/// </summary>
		public static Rectangle ToScaledRectangle(Rectangle rectangle, float horizontalScale, float verticalScale)
		{
			return new Rectangle((int)(rectangle.X * horizontalScale), (int)(rectangle.Y * verticalScale), (int)(rectangle.Width * horizontalScale), (int)(rectangle.Height * verticalScale));
		}
	}
}
