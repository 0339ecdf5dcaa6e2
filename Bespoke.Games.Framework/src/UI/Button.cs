/*
 * An image button. PerformClick is a click from any source (the mouse through UIManager, a key or
 * a touch that the game routes, or the game itself): the button shows its pressed image for a
 * moment and plays its click sound, then raises PreviewClick, and raises Click unless a
 * PreviewClick handler cancelled it. The pressed image also shows while State is Pushed. The
 * images are loaded through the game's content manager when first drawn, and drawn tinted with
 * the button's colour.
 */
using System;
using System.ComponentModel;
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.Games.Framework.UI
{
    /// <summary>
    /// An image button.
    /// </summary>
    public class Button
    {
        /// <summary>
        /// How the button is shown.
        /// </summary>
        public enum ButtonState
        {
            /// <summary>
            /// Shows the normal image.
            /// </summary>
            Normal,

            /// <summary>
            /// Shows the pressed image.
            /// </summary>
            Pushed
        }

        /// <summary>
        /// How long the pressed image shows after a click.
        /// </summary>
        public static readonly TimeSpan PressedDisplayTime = TimeSpan.FromSeconds(0.3);

        #region Fields

        /// <summary>The UI manager the button belongs to.</summary>
        private UIManager mUIManager;
        /// <summary>The name of the button.</summary>
        private string mName;
        /// <summary>Asset name of the normal image.</summary>
        private string mImageName;
        /// <summary>Asset name of the pressed image (empty for none).</summary>
        private string mPressedImageName;
        /// <summary>The normal image.</summary>
        private Texture2D mImage;
        /// <summary>The pressed image.</summary>
        private Texture2D mPressedImage;
        /// <summary>Top left corner on screen.</summary>
        private Point mPosition;
        /// <summary>Width on screen.</summary>
        private int mWidth;
        /// <summary>Height on screen.</summary>
        private int mHeight;
        /// <summary>Tint of the images.</summary>
        protected Color mColor;
        /// <summary>Cue played on a click (empty for none).</summary>
        protected string mClickSound;
        /// <summary>Key the game binds to the button.</summary>
        protected Keys mKeyBinding;
        /// <summary>How the button is shown.</summary>
        private ButtonState mState;
        /// <summary>How much longer the pressed image shows after a click.</summary>
        private TimeSpan mPressedTimeRemaining;

        private object mTag;

        #endregion

        #region Events

        /// <summary>
        /// Raised on every click before Click; a handler can cancel the Click.
        /// </summary>
        public event CancelEventHandler PreviewClick;

        /// <summary>
        /// Raised on a click that no PreviewClick handler cancelled.
        /// </summary>
        public event EventHandler Click;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name of the button.
        /// </summary>
        public string Name
        {
            get { return mName; }
        }

        /// <summary>
        /// Gets or sets the top left corner on screen.
        /// </summary>
        public Point Position
        {
            get { return mPosition; }
            set { mPosition = value; }
        }

        /// <summary>
        /// Gets or sets the width on screen.
        /// </summary>
        public int Width
        {
            get { return mWidth; }
            set { mWidth = value; }
        }

        /// <summary>
        /// Gets or sets the height on screen.
        /// </summary>
        public int Height
        {
            get { return mHeight; }
            set { mHeight = value; }
        }

        /// <summary>
        /// Gets the screen rectangle of the button.
        /// </summary>
        private Rectangle Bounds
        {
            get { return new Rectangle(mPosition.X, mPosition.Y, mWidth, mHeight); }
        }

        /// <summary>
        /// Gets or sets the key the game binds to the button (Keys.None for none).
        /// </summary>
        public Keys KeyBinding
        {
            get { return mKeyBinding; }
            set { mKeyBinding = value; }
        }

        /// <summary>
        /// Gets or sets data the game keeps with the button.
        /// </summary>
        public object Tag
        {
            get { return mTag; }
            set { mTag = value; }
        }

        /// <summary>
        /// Gets or sets how the button is shown.
        /// </summary>
        public ButtonState State
        {
            get { return mState; }
            set { mState = value; }
        }

        /// <summary>
        /// Gets whether the pressed image shows.
        /// </summary>
        private bool IsShownPressed
        {
            get { return mState == ButtonState.Pushed || mPressedTimeRemaining > TimeSpan.Zero; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a button without click sound or pressed image.
        /// </summary>
        public Button(UIManager uiManager, string name, string image, int width, int height, Point position)
            : this(uiManager, name, image, width, height, position, String.Empty, String.Empty)
        {
        }

        /// <summary>
        /// Initializes a button.
        /// </summary>
        /// <param name="uiManager">The UI manager the button belongs to.</param>
        /// <param name="name">The name of the button.</param>
        /// <param name="image">Asset name of the normal image.</param>
        /// <param name="width">Width on screen.</param>
        /// <param name="height">Height on screen.</param>
        /// <param name="position">Top left corner on screen.</param>
        /// <param name="clickSound">Cue played on a click (empty for none).</param>
        /// <param name="pressedImage">Asset name of the pressed image (empty for none).</param>
        public Button(UIManager uiManager, string name, string image, int width, int height, Point position, string clickSound, string pressedImage)
        {
            Assert.ParamIsNotNull("uiManager", uiManager);
            Assert.ParamIsNotNull("name", name);
            Assert.ParamIsNotNull("image", image);

            mUIManager = uiManager;
            mName = name;
            mImageName = image;
            mPressedImageName = pressedImage ?? String.Empty;
            mWidth = width;
            mHeight = height;
            mPosition = position;
            mClickSound = clickSound ?? String.Empty;
            mColor = Color.White;
            mKeyBinding = Keys.None;
            mState = ButtonState.Normal;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clicks the button: shows the pressed image, plays the click sound, raises PreviewClick
        /// and, unless that was cancelled, Click.
        /// </summary>
        public void PerformClick()
        {
            mPressedTimeRemaining = PressedDisplayTime;
            if (!String.IsNullOrEmpty(mClickSound))
            {
                SoundManager.Play(mClickSound, true);
            }

            CancelEventArgs previewArgs = new CancelEventArgs();
            if (PreviewClick != null)
            {
                PreviewClick(this, previewArgs);
            }

            if (!previewArgs.Cancel && Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets whether the screen point lies on the button.
        /// </summary>
        public bool HitTest(int x, int y)
        {
            return Bounds.Contains(x, y);
        }

        /// <summary>
        /// Counts down the time the pressed image still shows.
        /// </summary>
        public virtual void Update(GameTime gameTime)
        {
            if (mPressedTimeRemaining > TimeSpan.Zero)
            {
                mPressedTimeRemaining -= gameTime.ElapsedGameTime;
            }
        }

        /// <summary>
        /// Draws the normal or pressed image into the button's rectangle.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            LoadImages();

            Texture2D image = (IsShownPressed && mPressedImage != null) ? mPressedImage : mImage;
            SpriteBatch spriteBatch = mUIManager.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            spriteBatch.Draw(image, Bounds, mColor);
            spriteBatch.End();
        }

        #endregion

        /// <summary>
        /// Loads the images the first time they are needed.
        /// </summary>
        private void LoadImages()
        {
            if (mImage == null)
            {
                mImage = mUIManager.Game.Content.Load<Texture2D>(mImageName);
            }
            if (mPressedImage == null && !String.IsNullOrEmpty(mPressedImageName))
            {
                mPressedImage = mUIManager.Game.Content.Load<Texture2D>(mPressedImageName);
            }
        }
    }
}
