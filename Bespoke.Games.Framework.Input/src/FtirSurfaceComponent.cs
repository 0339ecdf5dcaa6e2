using System;
using System.Drawing.Imaging;
using System.IO;
using Bespoke.Common;
using Bespoke.Games.Framework;
using Bespoke.MultiTouch.Framework;
using Bespoke.MultiTouch.Framework.Gateway;
using Bespoke.MultiTouch.Framework.Gateway.Osc;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Rectangle = Microsoft.Xna.Framework.Rectangle;
using Vector2 = Bespoke.Common.LinearAlgebra.Vector2;

namespace Bespoke.Games.Framework.Input
{
    /// <summary>
    /// Game component that displays, tracks and calibrates an FTIR surface.
    /// </summary>
    public class FtirSurfaceComponent : DrawableGameComponent
    {
        #region Display Modes Enumeration
        /// <summary>
        /// Display Modes Enumeration
        /// </summary>
        public enum DisplayModes
        {
            /// <summary>
            /// Shows no video.
            /// </summary>
            Normal,

            /// <summary>
            /// Show the original unprocessed video frame.
            /// </summary>
            ShowOriginalFrame,

            /// <summary>
            /// Show the frame with the background subtracted.
            /// </summary>
            ShowBackgroundSubtractedFrame,

            /// <summary>
            /// Show the frame after all filters have been applied.
            /// </summary>
            ShowFilteredFrame,

            /// <summary>
            /// Show the bounding rectangles of the tracked points, labelled with their position and size.
            /// </summary>
            ShowHitTestTracking,

            /// <summary>
            /// Show the bounding rectangles of the tracked points.
            /// </summary>
            ShowPointTracking
        }
        #endregion

        #region Private Fields
        private FtirSurface mFtirSurface;
        private Receiver mGatewayReceiver;
        private bool mUseLocalSurface;
        private KeyboardComponent mKeyboardComponent;
        private SpriteBatch mSpriteBatch;
        private Texture2D mRectangleTexture;
        private Texture2D mVideoTexture;
        private Rectangle mFullScreenRectangle;

        private MemoryStream mImageStream;
        private DisplayModes mDisplayMode;
        private Keys mToggleKey;
        private Keys mCalibrationKey;
        private bool mShowTrackingLabels;

        private Texture2D mCalibrationTexture;
        private bool mCalibrating;
        private int mCalibrationPointIndex;
        private FtirPoint mLastCalibrationPoint;
        private CalibrationPointCollection mCalibrationPoints;
        private FtirPointCollection mCurrentFtirPoints;
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the current video frame from this component.
        /// </summary>
        public FtirFrame CurrentFrame
        {
            // In gateway mode there is no local frame, so this returns null.
            get { return mUseLocalSurface ? mFtirSurface.CurrentFrame : null; }
        }

        /// <summary>
        /// Gets the current FTIR points on this surface.
        /// </summary>
        public FtirPointCollection CurrentFtirPoints
        {
            // Depending on the source, the points come from either the local surface or the
            // gateway receiver.
            get { return mUseLocalSurface ? mFtirSurface.CurrentFtirPoints : mGatewayReceiver.CurrentFtirPoints; }
        }

        /// <summary>
        /// Gets or sets the display mode.
        /// </summary>
        public DisplayModes DisplayMode
        {
            get { return mDisplayMode; }
            set { mDisplayMode = value; }
        }

        /// <summary>
        /// Gets or sets the key used by the user to toggle between display modes.
        /// </summary>
        public Keys DisplayModeToggleKey
        {
            get { return mToggleKey; }
            set { mToggleKey = value; }
        }

        /// <summary>
        /// Gets or sets the key used by the user to calibrate the surface.
        /// </summary>
        public Keys CalibrationKey
        {
            get { return mCalibrationKey; }
            set { mCalibrationKey = value; }
        }

        /// <summary>
        /// Gets or sets whether or not to show the tracking labels.
        /// </summary>
        public bool ShowTrackingLabels
        {
            get { return mShowTrackingLabels; }
            set { mShowTrackingLabels = value; }
        }

        /// <summary>
        /// Gets or sets the texture to be used for calibration (optional)
        /// </summary>
        public Texture2D CalibrationTexture
        {
            get { return mCalibrationTexture; }
            set
            {
                // Null is rejected, so a texture must always be supplied.
                Assert.ParamIsNotNull("CalibrationTexture", value);
                mCalibrationTexture = value;
            }
        }

        /// <summary>
        /// Gets whether or not the surface is configured to use a local <see cref="FtirSurface"/>.
        /// </summary>
        public bool UseLocalSurface
        {
            get { return mUseLocalSurface; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Surface Component Constructor
        /// </summary>
        /// <param name="game">The game this service will run in.</param>
        /// <param name="verticalScale">The vertical scale of the visual display of the surface.</param>
        /// <param name="horizontalScale">The horizontal scale of the visual display of the surface.</param>
        public FtirSurfaceComponent(Microsoft.Xna.Framework.Game game, float verticalScale, float horizontalScale)
            : this(game)
        {
            // These scales are set on the local surface; in gateway mode there is none to scale.
            if (mUseLocalSurface)
            {
                mFtirSurface.VerticalScale = verticalScale;
                mFtirSurface.HorizontalScale = horizontalScale;
            }
        }

        /// <summary>
        /// Surface Component Constructor
        /// </summary>
        /// <param name="game">The game this service will run in.</param>
        public FtirSurfaceComponent(Microsoft.Xna.Framework.Game game)
            : base(game)
        {
            // load the surface settings
            if (Configuration.Surface.UseLocalSurface)
            {
                mUseLocalSurface = true;
                mFtirSurface = new FtirSurface();
            }
            else
            {
                GatewayElement gateway = Configuration.Surface.Gateway;
                mUseLocalSurface = false;
                mGatewayReceiver = new Receiver(gateway.IPAddress, gateway.Port, gateway.TransmissionType);
            }
            mToggleKey = Keys.V;
            mCalibrationKey = Keys.C;
            mDisplayMode = DisplayModes.Normal;
            mShowTrackingLabels = true;
            mCalibrating = false;
            mCalibrationPointIndex = 0;
            mCalibrationPoints = new CalibrationPointCollection();
        }
        #endregion

        #region GameComponent Methods
        /// <summary>
        /// Allows the game component to perform any initialization it needs to before starting
        /// to run.  This is where it can query for any required services and load content.
        /// </summary>
        public override void Initialize()
        {
            // If no KeyboardComponent is registered this is null, and Update then ignores the
            // toggle and calibration keys.
            mKeyboardComponent = (KeyboardComponent)this.Game.Services.GetService(typeof(KeyboardComponent));
            mSpriteBatch = new SpriteBatch(this.Game.GraphicsDevice);
            // The size is captured once, here in Initialize, so later viewport changes do not
            // resize the video.
            mFullScreenRectangle = new Rectangle(0, 0, this.Game.GraphicsDevice.Viewport.Width, this.Game.GraphicsDevice.Viewport.Height);
            // The configured size is only the starting capacity, and the stream grows if a bitmap
            // is larger.
            mImageStream = new MemoryStream(Configuration.Surface.Imaging.MemoryStreamSize);
            // MonoGame's DrawableGameComponent, unlike XNA's, does not unload its content when the
            // game's device goes away, so the surface would go on running after the game ends.
            this.Game.Exiting += delegate { this.UnloadContent(); };

            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            if (mUseLocalSurface)
            {
                // The point source is started here and stopped in UnloadContent.
                mFtirSurface.Start();
            }
            else
            {
                mGatewayReceiver.Start();
            }
            mRectangleTexture = this.Game.Content.Load<Texture2D>("Content\\Textures\\RedRectangle");
            // A texture assigned through CalibrationTexture before LoadContent runs is kept.
            if (mCalibrationTexture == null)
            {
                mCalibrationTexture = this.Game.Content.Load<Texture2D>("Content\\Textures\\CalibrationIconWhite");
            }
            // set calibration points
            int width = this.Game.GraphicsDevice.Viewport.Width;
            int height = this.Game.GraphicsDevice.Viewport.Height;
            // The marker offset is minus half the texture size, and the screen inset is the same
            // amount made positive. For example, a 64x64 texture gives an offset of (-32,-32) and
            // an inset of (32,32).
            Vector2 textureAdjust = new Vector2(-mCalibrationTexture.Width / 2f, -mCalibrationTexture.Height / 2f);
            Vector2 screenAdjust = -textureAdjust;

            // The points are added top-left, top-right, bottom-left, bottom-right, and the user is
            // asked to touch them in that order. On a 1024x768 viewport with a 64x64 texture they
            // are (32,32), (992,32), (32,736) and (992,736).
            mCalibrationPoints.Add(new CalibrationPoint(screenAdjust, textureAdjust));
            mCalibrationPoints.Add(new CalibrationPoint(new Vector2(width - screenAdjust.X, screenAdjust.Y), textureAdjust));
            mCalibrationPoints.Add(new CalibrationPoint(new Vector2(screenAdjust.X, height - screenAdjust.Y), textureAdjust));
            mCalibrationPoints.Add(new CalibrationPoint(new Vector2(width - screenAdjust.X, height - screenAdjust.Y), textureAdjust));

            base.LoadContent();
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            if (mUseLocalSurface)
            {
                mFtirSurface.Stop();
            }
            else
            {
                mGatewayReceiver.Stop();
            }

            base.UnloadContent();
        }

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // handle input
            if (mKeyboardComponent != null)
            {
                if(mKeyboardComponent.WasKeyPressedThisFrame(mToggleKey))
                {
                    this.ToggleDisplayMode();
                }
                if (mKeyboardComponent.WasKeyPressedThisFrame(mCalibrationKey))
                {
                    this.Calibrate();
                }
            }

            // only do the calibration when on-
            if(mCalibrating)
            {
                // The points are read once per Update so that every check below uses the same
                // collection.
                mCurrentFtirPoints = this.CurrentFtirPoints;
                // if a single point is recognized as being touched, go onto the next
                if(mCurrentFtirPoints.Count == 1)
                {
                    // if the point has changed since last time
                    if (mCurrentFtirPoints[0] != mLastCalibrationPoint)
                    {
                        // This touch is remembered so that the next frames can tell a new touch
                        // from a held one.
                        mLastCalibrationPoint = mCurrentFtirPoints[0];
                        // set the calibration point's camera location
                        mCalibrationPoints[mCalibrationPointIndex].CameraPosition = mLastCalibrationPoint.Center;
                        // move on to the next one
                        mCalibrationPointIndex++;
                        // if we've finished
                        if(mCalibrationPointIndex > (mCalibrationPoints.Count - 1))
                        {
                            // save out the calibration table and set it on the surface.
                            CalibrationTable table = FourPointCalibration.CreateCalibrationTable(this.Game.GraphicsDevice.Viewport.Height, this.Game.GraphicsDevice.Viewport.Width, mCalibrationPoints);
                            table.Save();
                            // The new table replaces the one cleared when calibration started.
                            mFtirSurface.CalibrationTable = table;
                            // reset and turn calibration off.
                            mCalibrationPointIndex = 0;
                            mCalibrating = false;
                        }
                    }
                }

            }
            // otherwise look at the frame that was rendered last.
            else
            {
                switch(mDisplayMode)
                {
                    case DisplayModes.ShowOriginalFrame:
                        // CurrentFrame is only read when mUseLocalSurface is true, so in gateway
                        // mode the video texture is left unchanged.
                        if(mUseLocalSurface && mFtirSurface.CurrentFrame.OriginalFrame != null)
                        {
                            mFtirSurface.CurrentFrame.OriginalFrame.Save(mImageStream, ImageFormat.Bmp);
                            // The stream is rewound so FromStream reads the bitmap that was just
                            // written.
                            mImageStream.Position = 0;
                            if (mVideoTexture != null)
                            {
                                mVideoTexture.Dispose();
                            }
                            mVideoTexture = Texture2D.FromStream(this.GraphicsDevice, mImageStream);
                            // Emptying the stream lets the same buffer be reused for each frame.
                            mImageStream.SetLength(0);
                        }
                        break;

                    case DisplayModes.ShowBackgroundSubtractedFrame:
                        if (mUseLocalSurface && mFtirSurface.CurrentFrame.BackgroundSubtractedImage != null)
                        {
                            mFtirSurface.CurrentFrame.BackgroundSubtractedImage.Save(mImageStream, ImageFormat.Bmp);
                            mImageStream.Position = 0;
                            if (mVideoTexture != null)
                            {
                                mVideoTexture.Dispose();
                            }
                            mVideoTexture = Texture2D.FromStream(this.GraphicsDevice, mImageStream);
                            mImageStream.SetLength(0);
                        }
                        break;

                    case DisplayModes.ShowFilteredFrame:
                        if (mUseLocalSurface && mFtirSurface.CurrentFrame.FilteredFrame != null)
                        {
                            mFtirSurface.CurrentFrame.FilteredFrame.Save(mImageStream, ImageFormat.Bmp);
                            mImageStream.Position = 0;
                            if (mVideoTexture != null)
                            {
                                mVideoTexture.Dispose();
                            }
                            mVideoTexture = Texture2D.FromStream(this.GraphicsDevice, mImageStream);
                            mImageStream.SetLength(0);
                        }
                        break;

                    case DisplayModes.Normal:
                        // The hit-test and point-tracking modes leave mVideoTexture as it was, but
                        // Draw never shows it in those modes.
                        if (mVideoTexture != null)
                        {
                            mVideoTexture.Dispose();
                        }
                        mVideoTexture = null;
                        break;

                }
            }
            
            base.Update(gameTime);
        }

        /// <summary>
        /// Draws this component.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Draw(GameTime gameTime)
        {
            // if we're calibrating, draw the marker.
            if(mCalibrating)
            {
                mSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                // The index here is always in the range 0 to 3, because Update resets it once the
                // fourth point is recorded.
                mSpriteBatch.Draw(mCalibrationTexture, new Microsoft.Xna.Framework.Vector2(mCalibrationPoints[mCalibrationPointIndex].TexturePosition.X, mCalibrationPoints[mCalibrationPointIndex].TexturePosition.Y), Color.White);
                mSpriteBatch.End();
            }
            else
            {
                // render cool tracking effects
                switch (mDisplayMode)
                {
                    case DisplayModes.ShowOriginalFrame:
                    case DisplayModes.ShowBackgroundSubtractedFrame:
                    case DisplayModes.ShowFilteredFrame:
                        if (mVideoTexture != null)
                        {
                            // The video is stretched to the full-screen rectangle captured in
                            // Initialize.
                            mSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                            mSpriteBatch.Draw(mVideoTexture, mFullScreenRectangle, Color.White);
                            mSpriteBatch.End();
                        }
                        break;

                    case DisplayModes.ShowHitTestTracking:
                    case DisplayModes.ShowPointTracking:
                        mCurrentFtirPoints = this.CurrentFtirPoints;
                        // if there are no points, no need to loop and do nothing, 
                        // so put it in a separate condition.
                        if (mCurrentFtirPoints.Count > 0)
                        {
                            foreach (FtirPoint ftirPoint in mCurrentFtirPoints)
                            {
                                // All points are drawn in red, and any label follows the current
                                // display mode.
                                this.DrawRectangle(ftirPoint, Color.Red);
                            }
                        }
                        break;
                }
            }

            base.Draw(gameTime);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Calibrate the FTIR surface.
        /// </summary>
        public void Calibrate()
        {
            // This toggles calibration, so a second press cancels a run that is under way. With a
            // gateway receiver the flag always stays false, so calibration only ever runs against
            // a local surface.
            mCalibrating = !mCalibrating && mUseLocalSurface;
            // if we're calibrating then clear the background and erase the current calibration table
            if (mCalibrating)
            {
                // Both the background set and the calibration table are reset before the markers
                // are recorded.
                mFtirSurface.BackgroundImageSourceSet.Clear();
                mFtirSurface.CalibrationTable = null;
            }
        }

        /// <summary>
        /// Toggles the video display modes.
        /// </summary>
        private void ToggleDisplayMode()
        {
            int displayMode = (int)mDisplayMode + 1;
            // ShowPointTracking is the last mode, so the cycle wraps back to Normal.
            // A new enum member would also need this bound changed.
            if (displayMode > (int)DisplayModes.ShowPointTracking)
            {
                displayMode = (int)DisplayModes.Normal;
            }
            mDisplayMode = (DisplayModes)displayMode;
        }

        /// <summary>
        /// Display's the PointOfContact's bounding rectangle.
        /// </summary>
        /// <param name="ftirPoint">The contact point being displayed.</param>
        /// <param name="color">The color of the rectangle.</param>
        private void DrawRectangle(FtirPoint ftirPoint, Color color)
        {
            Rectangle rectangle = Converter.ToXnaRectangle(ftirPoint.Rectangle);
            if(mShowTrackingLabels)
            {
                switch (mDisplayMode)
                {
                    case DisplayModes.ShowHitTestTracking:
                        // The label sits one font line above the rectangle's top edge.
                        SpriteManager.DrawString(String.Format("X:{0}, Y:{1}, Width:{2}, Height:{3}", rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height), rectangle.X, rectangle.Y - SpriteManager.DefaultFont.LineSpacing, color);
                        break;

                    case DisplayModes.ShowPointTracking:
                        SpriteManager.DrawString(String.Format("X:{0}, Y:{1}, ID:{2}", rectangle.X, rectangle.Y, ftirPoint.ID), rectangle.X, rectangle.Y - SpriteManager.DefaultFont.LineSpacing, color);
                        break;
                }
            }
            // Each rectangle gets its own Begin/End pair.
            mSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            mSpriteBatch.Draw(mRectangleTexture, rectangle, color);
            mSpriteBatch.End();
        }
        #endregion

    }
}
