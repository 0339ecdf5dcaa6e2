/*
 * Game component that keeps the stack of screens: it updates every screen each frame from the top
 * down, telling each whether a screen above has the input focus or covers it, lets the topmost
 * active screen handle input, and draws the screens that are not hidden from the bottom up. It
 * owns the sprite batch, font and blank texture the screens draw with.
 */
using System.Collections.Generic;
using Bespoke.Common;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Manages the screens of a game.
    /// </summary>
    public class ScreenManager : DrawableGameComponent
    {
        #region Fields

        private List<GameScreen> mScreens;
        private List<GameScreen> mScreensToUpdate;
        private ScreenInputManager mInputManager;
        private SpriteBatch mSpriteBatch;
        private SpriteFont mFont;
        private Texture2D mBlankTexture;
        private bool mIsInitialized;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the sprite batch the screens share.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return mSpriteBatch; }
        }

        /// <summary>
        /// Gets the font the screens share.
        /// </summary>
        public SpriteFont Font
        {
            get { return mFont; }
        }

        /// <summary>
        /// Gets the input the screens read.
        /// </summary>
        internal ScreenInputManager InputManager
        {
            get { return mInputManager; }
        }

        /// <summary>
        /// Gets a copy of the screens, bottom first.
        /// </summary>
        public GameScreen[] Screens
        {
            get { return mScreens.ToArray(); }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenManager"/> class.
        /// </summary>
        public ScreenManager(Game game)
            : base(game)
        {
            mScreens = new List<GameScreen>();
            mScreensToUpdate = new List<GameScreen>();
            mInputManager = new ScreenInputManager();
        }

        #region DrawableGameComponent Methods

        /// <summary>
        /// Initializes the component; screens added from now on load their content at once.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            mIsInitialized = true;
        }

        /// <summary>
        /// Loads the shared drawing resources and the content of the screens already added.
        /// </summary>
        protected override void LoadContent()
        {
            mSpriteBatch = new SpriteBatch(GraphicsDevice);
            mFont = (FontManager.Arial18Regular != null) ? FontManager.Arial18Regular : Game.Content.Load<SpriteFont>("Content\\Fonts\\Arial_18_Regular");
            mBlankTexture = new Texture2D(GraphicsDevice, 1, 1);
            mBlankTexture.SetData(new Color[] { Color.White });

            foreach (GameScreen screen in mScreens)
            {
                screen.LoadContent();
            }
        }

        /// <summary>
        /// Unloads the content of the screens.
        /// </summary>
        protected override void UnloadContent()
        {
            foreach (GameScreen screen in mScreens)
            {
                screen.UnloadContent();
            }
        }

        /// <summary>
        /// Updates the screens from the top down; the first active one handles input.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            mInputManager.Update();
            UpdateScreens(gameTime);
        }

        /// <summary>
        /// Draws the screens that are not hidden, bottom first.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            foreach (GameScreen screen in mScreens.ToArray())
            {
                if (screen.ScreenState != ScreenState.Hidden)
                {
                    screen.Draw(gameTime);
                }
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a screen on top; it is initialized and, once the manager is, loads its content.
        /// </summary>
        public void AddScreen(GameScreen screen)
        {
            Assert.ParamIsNotNull("screen", screen);

            screen.ScreenManager = this;
            screen.IsExiting = false;
            screen.Initialize();
            if (mIsInitialized)
            {
                screen.LoadContent();
            }
            mScreens.Add(screen);
        }

        /// <summary>
        /// Removes a screen at once, unloading its content. A screen not held is ignored.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            Assert.ParamIsNotNull("screen", screen);

            if (!mScreens.Contains(screen))
            {
                return;
            }
            if (mIsInitialized)
            {
                screen.UnloadContent();
            }
            mScreens.Remove(screen);
            mScreensToUpdate.Remove(screen);
        }

        /// <summary>
        /// Gets whether the screen is held.
        /// </summary>
        public bool ContainsScreen(GameScreen screen)
        {
            return mScreens.Contains(screen);
        }

        /// <summary>
        /// Darkens the whole screen with black of the given opacity (0 to 255).
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            Viewport viewport = GraphicsDevice.Viewport;
            mSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            mSpriteBatch.Draw(mBlankTexture, new Rectangle(0, 0, viewport.Width, viewport.Height), new Color((byte)0, (byte)0, (byte)0, (byte)MathHelper.Clamp(alpha, 0, 255)));
            mSpriteBatch.End();
        }

        /// <summary>
        /// Draws a rectangle of one colour, such as a message box's background.
        /// </summary>
        internal void DrawRectangle(Rectangle rectangle, Color color)
        {
            mSpriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
            mSpriteBatch.Draw(mBlankTexture, rectangle, color);
            mSpriteBatch.End();
        }

        #endregion

        /// <summary>
        /// Updates the screens from the top down.
        /// </summary>
        internal void UpdateScreens(GameTime gameTime)
        {
            mScreensToUpdate.Clear();
            mScreensToUpdate.AddRange(mScreens);

            bool otherScreenHasFocus = false;
            bool coveredByOtherScreen = false;

            while (mScreensToUpdate.Count > 0)
            {
                GameScreen screen = mScreensToUpdate[mScreensToUpdate.Count - 1];
                mScreensToUpdate.RemoveAt(mScreensToUpdate.Count - 1);

                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                if (screen.ScreenState == ScreenState.TransitionOn || screen.ScreenState == ScreenState.Active)
                {
                    if (!otherScreenHasFocus)
                    {
                        screen.HandleInput(mInputManager);
                        otherScreenHasFocus = true;
                    }
                    if (!screen.IsPopup)
                    {
                        coveredByOtherScreen = true;
                    }
                }
            }
        }
    }
}
