/*
 * Runs an XNA game that takes its graphics device settings from a scene file, registers a keyboard
 * component and a touch-surface component as both services and game components, and clears the
 * screen to gray before the components draw. Update polls the keyboard component each frame:
 * Escape exits and R reloads the scene through the same loader.
 */
#region Using Statements

using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Bespoke.Games.Framework.SceneLoading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#endregion

namespace Bespoke.MultiTouch.CalibrationDemo
{
    internal class CalibrationDemoGame : Game
    {
        private readonly GraphicsDeviceManager mGraphicsDeviceManager;
        private KeyboardComponent mKeyboardComponent;
        private FtirSurfaceComponent mFtirSurfaceComponent;
        private SceneLoader mSceneLoader;

        /// <summary>
        /// Relative file name given to the scene loader, used for the first load and for every
        /// reload.
        /// </summary>
        private static readonly string SceneFile = "CalibrationDemo.scene";

        public CalibrationDemoGame()
        {
            mGraphicsDeviceManager = new GraphicsDeviceManager(this);
        }


        protected override void Initialize()
        {
            IsMouseVisible = false;

            SpriteManager.Initialize(this);

            mSceneLoader = new SceneLoader(this, SceneFile);
            // Called before base.Initialize, which initializes the components added below.
            mSceneLoader.LoadGraphicsDeviceSettings();


            mKeyboardComponent = new KeyboardComponent(this);
            // Registered as a service so other code can look it up by type; UnloadContent removes
            // it again.
            Services.AddService(typeof (KeyboardComponent), mKeyboardComponent);
            Components.Add(mKeyboardComponent);

            mFtirSurfaceComponent = new FtirSurfaceComponent(this);
            // Limits the surface component to showing touch input.
            mFtirSurfaceComponent.DisplayMode = FtirSurfaceComponent.DisplayModes.ShowPointTracking;
            Services.AddService(typeof (FtirSurfaceComponent), mFtirSurfaceComponent);
            Components.Add(mFtirSurfaceComponent);

            base.Initialize();
        }

        protected override void UnloadContent()
        {
            Services.RemoveService(typeof (KeyboardComponent));
            Services.RemoveService(typeof (FtirSurfaceComponent));
            Components.Remove(mKeyboardComponent);
            Components.Remove(mFtirSurfaceComponent);

            base.UnloadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            // Allows the game to exit
            if(mKeyboardComponent.WasKeyPressedThisFrame(Keys.Escape))
            {
                this.Exit();
            }
            if (mKeyboardComponent.WasKeyPressedThisFrame(Keys.R))
            {
                mSceneLoader.ReloadScene();
            }
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clear first, so the components drawn by base.Draw appear over the gray.
            mGraphicsDeviceManager.GraphicsDevice.Clear(Color.Gray);
            base.Draw(gameTime);
        }
    }
}
