/*
 * Hosts the game as a screen. It loads a scene file and a full-screen background, creates the
 * Simon component at a position derived from the viewport, and registers it with the game so it
 * updates on its own. Each frame it enables Simon only while the screen is active and draws the
 * background, then the lenses. It opens the pause menu on request.
 */
using System;
using Bespoke.Common.Osc;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Bespoke.Games.Framework.SceneLoading;
using Bespoke.Games.Framework.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.MultiTouch.Simon
{
    public class GameplayScreen : GameScreen
    {
        #region Fields

        public static readonly string SceneFile = "Simon.scene";
        private ContentManager mContentManager;
        private UIManager mUIManager;
        private SceneLoader mSceneLoader;
        private Sprite mBackgroundSprite;
        private Texture2D mBackgroundTexture;
        private Simon mSimon;

        #endregion

        #region Constructor

        public GameplayScreen()
        {
            // Both transitions take 1.5 seconds; Draw fades the screen to black while they run.
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(1.5);
        }

        #endregion

        #region Initialize

        public override void Initialize()
        {
            mUIManager = (UIManager)ScreenManager.Game.Services.GetService(typeof(UIManager));
            mSceneLoader = new SceneLoader(ScreenManager.Game, SceneFile);

            base.Initialize();
        }

        #endregion

        #region Load/Unload Content

        public override void LoadContent()
        {
            // The content manager is created once and reused if content is loaded again.
            if (mContentManager == null)
            {
                mContentManager = new ContentManager(ScreenManager.Game.Services);
            }

            mSceneLoader.LoadScene(null);

            mBackgroundTexture = mContentManager.Load<Texture2D>("Content\\Textures\\Screens\\BackgroundMenu");
            Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
            // The background is stretched to the whole viewport.
            Rectangle imageRect = new Rectangle(0, 0, viewport.Width, viewport.Height);
            mBackgroundSprite = new Sprite(ScreenManager.Game.GraphicsDevice, null, "Background", mBackgroundTexture, imageRect);
            SpriteManager.AddSprite(mBackgroundSprite);

            // Subtracts the full game width and height from the centre. On a 1024 x 768 viewport
            // that gives (212, 84), putting the lens cross between x 312 and 612 and y 184 and
            // 484.
            Point simonPosition = new Point((viewport.Width / 2) - Simon.Width, (viewport.Height / 2) - Simon.Height);
            mSimon = new Simon(ScreenManager.Game, simonPosition);
            // Initialize is called directly before the component is added, so Simon fetches its
            // services here.
            mSimon.Initialize();
            ScreenManager.Game.Components.Add(mSimon);
        }

        public override void UnloadContent()
        {
            SpriteManager.RemoveSprite(mBackgroundSprite);
            // The component is removed before it is disposed, so the game stops updating it.
            ScreenManager.Game.Components.Remove(mSimon);
            mSimon.Dispose();
            mContentManager.Unload();
        }

        #endregion

        #region Update and Draw

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Simon's updates, and with them its timers and input polling, stop whenever IsActive
            // is false; so do the UIManager's, which route clicks to the lenses and buttons.
            if (IsActive)
            {
                mSimon.Enabled = true;
                mUIManager.Enabled = true;
            }
            else
            {
                mSimon.Enabled = false;
                mUIManager.Enabled = false;
            }

            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteManager.Draw();
            // Lenses are drawn after the sprites so they appear over the background.
            mSimon.Draw(gameTime);

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
            {
                // Fades by the inverse of TransitionAlpha, so a higher alpha gives a lighter fade.
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
            }
        }

        public override void HandleInput(ScreenInputManager inputManager)
        {
            if (inputManager.PauseGame)
            {
                // A new pause menu is pushed on each pause request.
                ScreenManager.AddScreen(new PauseMenuScreen());
            }
        }

        public override void OnExit()
        {
            // All sounds stop when the screen exits, including any reward or result sound still
            // playing.
            SoundManager.StopAll();

            base.OnExit();
        }

        #endregion
    }
}
