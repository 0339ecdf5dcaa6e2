/*
 * Turns webcam frames into tracked touch points. The constructor reads surface configuration,
 * loads a calibration table when its file exists and subscribes to the camera's frame event. Start
 * runs the camera on a new thread and enters an initialization phase, in which frames only build a
 * background image after a one-second settling delay. After that phase, each frame is
 * background-subtracted when a background exists, converted to grayscale, thresholded and
 * blob-counted. Blob rectangles are then calibrated or only scaled, fed to the point tracker and
 * published through FtirFrameReceived, all under a lock on the shared current frame.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using Bespoke.Common;
using Bespoke.Common.LinearAlgebra;
using Bespoke.Common.Video;
using AForge.Imaging;
using AForge.Imaging.Filters;

namespace Bespoke.MultiTouch.Framework
{
	public class FtirSurface
	{
		public event FtirFrameReceivedHandler FtirFrameReceived;

		/// <summary>
		/// Background capture starts once more than one second of frame time has passed, then
		/// stores five frames and sleeps 250 ms on the frame thread after each.
		/// </summary>
		private const int MaxBackgroundImageFrameCount = 5;
		private const int BackgroundCaptureInterimDelay = 250;
		private static readonly TimeSpan BackgroundFilterCaptureDelay = TimeSpan.FromMilliseconds(1000);

		private WebCamService mWebCamService;
		private bool mIsRunning;
		private RotateFlipType mRotateFlip;
		private float mVerticalScale;
		private float mHorizontalScale;
		private FtirFrame mCurrentFrame;
		private Bitmap mOriginalImage;
		private Bitmap mFilteredImage;
		private Bitmap mGrayscaleImage;
		private Bitmap mBackgroundSubtractedImage;
		private GrayscaleBT709 mGrayscaleFilter;
		private Threshold mThresholdFilter;
		private Subtract mSubtractFilter;
		private BlobCounter mBlobCounter;
		private FtirPointTracker mFtirPointTracker;
		private CalibrationTable mCalibrationTable;
		private List<Bitmap> mBackgroundImageSourceSet;
		private Bitmap mBackgroundImage;

		private bool mInitializing;
		private DateTime mInitializationFrameTime;
		private TimeSpan mIntializationElapsedTime;
		/// <summary>
		/// Running total of the time between consecutive frames since Start, compared against
		/// BackgroundFilterCaptureDelay.
		/// </summary>
		private TimeSpan mInitializationDelay;

		public bool IsRunning
		{
			get { return mIsRunning; }
		}

		public FtirPointCollection CurrentFtirPoints
		{
			get { return mFtirPointTracker.FtirPoints; }
		}

		/// <summary>
		/// The frame handler overwrites this same object's fields on every frame; Clone yields a
		/// copy of its two main bitmaps.
		/// </summary>
		public FtirFrame CurrentFrame
		{
			get
			{
				lock (mCurrentFrame)
				{
					return mCurrentFrame;
				}
			}
			private set
			{
				lock (mCurrentFrame)
				{
					mCurrentFrame = value;
				}
			}
		}
		public float VerticalScale
		{
            get { return mVerticalScale; }
			set { mVerticalScale = value; }
		}

		public float HorizontalScale
		{
            get { return mHorizontalScale; }
			set { mHorizontalScale = value; }
		}

		public CalibrationTable CalibrationTable
		{
			get { return mCalibrationTable; }
			set { mCalibrationTable = value; }
		}

		public List<Bitmap> BackgroundImageSourceSet
		{
			get { return mBackgroundImageSourceSet; }
		}

		public Bitmap BackgroundImage
		{
			get { return mBackgroundImage; }
			private set { mBackgroundImage = value; }
		}

		public delegate void FtirFrameReceivedHandler(object sender, FtirFrameReceivedEventArgs e);

		
		public FtirSurface()
		{
			mCurrentFrame = new FtirFrame();

			// Without a configured, existing file the table stays null and blob rectangles are
			// only scaled, not calibrated.
			if (Configuration.Surface.CalibrationTable != string.Empty && File.Exists(Configuration.Surface.CalibrationTable))
			{
				// load the calibration table.
				this.CalibrationTable = CalibrationTable.Load(Configuration.Surface.CalibrationTable);
            } 
			
            VideoElement videoConfiguration = Configuration.Surface.Video;
			mWebCamService = new WebCamService(videoConfiguration.Device, videoConfiguration.FrameRate, videoConfiguration.Width, videoConfiguration.Height);
            mWebCamService.FrameReceived += mWebCamService_FrameReceived;
            
            ImagingElement imagingConfiguration = Configuration.Surface.Imaging;
			mRotateFlip = imagingConfiguration.RotateFlip;
		    mVerticalScale = imagingConfiguration.VerticalScale;
			mHorizontalScale = imagingConfiguration.HorizontalScale;
			mGrayscaleFilter = new GrayscaleBT709();
			mThresholdFilter = new Threshold(imagingConfiguration.BinaryFilterThreshold);
			mBlobCounter = new BlobCounter();
			// Blobs narrower or shorter than the configured minimums are dropped by the counter.
			mBlobCounter.FilterBlobs = true;
			mBlobCounter.MinWidth = imagingConfiguration.MinBlobWidth;
			mBlobCounter.MinHeight = imagingConfiguration.MinBlobHeight;
			mFtirPointTracker = new FtirPointTracker();
			mBackgroundImageSourceSet = new List<Bitmap>(MaxBackgroundImageFrameCount);
		}

        
		/// <summary>
		/// Runs the configuration-based constructor first, then replaces its scale factors with the
		/// given ones.
		/// </summary>
		public FtirSurface(float verticalScale, float horizontalScale)
			: this()
		{
			mVerticalScale = verticalScale;
			mHorizontalScale = horizontalScale;
		}

		public void Start()
		{
			
			if (!mIsRunning)
			{
				try
				{
					// A restart captures its background afresh, after the same delay.
					mBackgroundImageSourceSet.Clear();
					// DateTime.MinValue has zero ticks, which the frame handler reads as no frame
					// seen yet.
					mInitializationFrameTime = DateTime.MinValue;
					mInitializationDelay = TimeSpan.Zero;
					mInitializing = true;
					// mIsRunning is set only after the thread starts; if creating or starting it
					// throws, the catch clears both flags and rethrows.
					Thread thread = new Thread(mWebCamService.Start);
					thread.Start();
					mIsRunning = true;
				}
				catch
				{
					mInitializing = false;
					mIsRunning = false;
					throw;			
				}
			}
		}

		public void Stop()
		{
			// IsRunning becomes false even when stopping the camera throws.
			try
			{
				mWebCamService.Stop();
			}
            finally
			{
				mIsRunning = false;
			}
		}



		/// <summary>
		/// With filtering disabled, a null list or an empty list, the background and the subtract
		/// filter are both cleared, so later frames skip subtraction.
		/// </summary>
		public void SetBackgroundImage(List<Bitmap> backgroundImages)
		{
			mBackgroundImage = null;
			if (Configuration.Surface.PerformBackgroundFiltering && backgroundImages != null && backgroundImages.Count > 0)
			{
				// Every frame is merged into the background in turn; a single frame is the
				// background itself.
				mBackgroundImage = backgroundImages[0];
				for (int count = 1; count < backgroundImages.Count; count++)
				{
					Bitmap backgroundImage = backgroundImages[count];
					// Each pass uses the result so far as the Merge overlay, so frames are folded
					// in list order.
					Merge merge = new Merge(mBackgroundImage);
					mBackgroundImage = merge.Apply(backgroundImage);
				}
			}

			mSubtractFilter = mBackgroundImage != null ? new Subtract(mBackgroundImage) : null;
		}

		void mWebCamService_FrameReceived(object sender, FrameReceivedEventArgs e)
		{
			mOriginalImage = e.Frame;
			mOriginalImage.RotateFlip(mRotateFlip);

			if (mInitializing)
			{
				// First initialization frame: start the clock so the elapsed time computed below
				// is zero.
				if (mInitializationFrameTime.Ticks <= 0)
				{
					mInitializationFrameTime = DateTime.Now;
				}
				mIntializationElapsedTime = DateTime.Now - mInitializationFrameTime;
				mInitializationFrameTime = DateTime.Now;
				mInitializationDelay += mIntializationElapsedTime;
				// Example: at 30 frames per second about 30 frames pass before the delay is
				// exceeded. Then five frames are stored, and the next qualifying frame builds the
				// background and ends initialization.
				if (mInitializationDelay > BackgroundFilterCaptureDelay)
				{
					if (mBackgroundImageSourceSet.Count < MaxBackgroundImageFrameCount)
					{
						mBackgroundImageSourceSet.Add(mOriginalImage);
                        Thread.Sleep(BackgroundCaptureInterimDelay);
					}
					else if (mBackgroundImageSourceSet.Count >= MaxBackgroundImageFrameCount)
					{
						SetBackgroundImage(mBackgroundImageSourceSet);
						mInitializing = false;
					}
				}
				
				// Initialization frames are never processed or published.
				return;
			}

            // Without a background, the grayscale step reads the rotated original directly, and
            // mBackgroundSubtractedImage is only refreshed when subtraction runs.
            if(mSubtractFilter != null)
            {
                mBackgroundSubtractedImage = mSubtractFilter.Apply(mOriginalImage);
                mGrayscaleImage = mGrayscaleFilter.Apply(mBackgroundSubtractedImage);
            }
            else
            {
                mGrayscaleImage = mGrayscaleFilter.Apply(mOriginalImage);
            }

			mFilteredImage = mThresholdFilter.Apply(mGrayscaleImage);
			
			mBlobCounter.ProcessImage(mFilteredImage);

			// The shared frame is filled, tracked and published under its own lock, so event
			// handlers run while the lock is held.
			lock (mCurrentFrame)
			{
				mCurrentFrame.OriginalFrame = mOriginalImage;
				mCurrentFrame.BackgroundSubtractedImage = mBackgroundSubtractedImage;
				mCurrentFrame.GrayscaleFrame = mGrayscaleImage;
				mCurrentFrame.FilteredFrame = mFilteredImage;
				mCurrentFrame.Blobs = mBlobCounter.GetObjects(mFilteredImage);
				Rectangle[] rectangles = mBlobCounter.GetObjectRectangles();
				mCurrentFrame.BlobRectangles = rectangles;
				// Calibration replaces plain scaling when a table is loaded; both paths apply the
				// horizontal and vertical scales first.
				mCurrentFrame.CalibratedBlobRectangles = mCalibrationTable != null ? CalibrateRectangles(rectangles).ToArray() : ScaleRectangles(rectangles).ToArray();
				mFtirPointTracker.ProcessFrame(mCurrentFrame);
				OnFtirFrameReceived(mCurrentFrame);
			}

		}

		private List<Rectangle> ScaleRectangles(Rectangle[] unscaledRectangles)
		{
			List<Rectangle> scaledRectangles = new List<Rectangle>(unscaledRectangles.Length);
			foreach (Rectangle unscaledRectangle in unscaledRectangles)
			{
				scaledRectangles.Add(ToScaledRectangle(unscaledRectangle));
			}
			return scaledRectangles;
		}

		/// <summary>
		/// The scaled top-left corner indexes the table as [y, x] (row, column) and must lie inside
		/// it. The table's screen point becomes the new location while the scaled size is kept.
		/// Example: a blob at (100, 50) with both scales 2 reads table[100, 200].
		/// </summary>
		private List<Rectangle> CalibrateRectangles(Rectangle[] uncalibratedRectangles)
		{
			List<Rectangle> calibratedRectangles = new List<Rectangle>(uncalibratedRectangles.Length);
			foreach (Rectangle uncalibratedRectangle in uncalibratedRectangles)
			{
                Rectangle scaledRectangle = ToScaledRectangle(uncalibratedRectangle);
				Vector2 calibratedPoint = mCalibrationTable[scaledRectangle.Y, scaledRectangle.X];
				calibratedRectangles.Add(new Rectangle((int)calibratedPoint.X, (int)calibratedPoint.Y, scaledRectangle.Width, scaledRectangle.Height));
			}
			return calibratedRectangles;
		}


		/// <summary>
		/// Same truncating arithmetic as FtirFrame.ToScaledRectangle, using this surface's current
		/// scales.
		/// </summary>
		private Rectangle ToScaledRectangle(Rectangle unscaledRectangle)
		{
			return new Rectangle((int) (unscaledRectangle.X * mHorizontalScale), (int) (unscaledRectangle.Y * mVerticalScale), (int) (unscaledRectangle.Width * mHorizontalScale), (int) (unscaledRectangle.Height * mVerticalScale));
		}

		private void OnFtirFrameReceived(FtirFrame frame)
		{
			if (this.FtirFrameReceived != null)
			{
				this.FtirFrameReceived(this, new FtirFrameReceivedEventArgs(frame));
			}
		}

	}
}
