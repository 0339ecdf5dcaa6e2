/*
 * Game host that builds the camera, input, screen, touch-surface, UI and audio components, and
 * registers most of them as services so other code can look them up by type. LoadContent puts a
 * single gameplay screen on the screen manager. Each Update then adds or removes that same
 * instance, depending on the surface's display mode. UnloadContent removes the registered services
 * and then the components.
 */
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Bespoke.Games.Framework.SceneLoading;
using Bespoke.Games.Framework.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Bespoke.MultiTouch.SurfaceCommand
{
    public class SurfaceCommandGame : Game
    {
        public SurfaceCommandGame()
        {
            // The XNA graphics device manager is created in the constructor so that it exists
            // before Initialize and LoadContent run.
            mGraphicsDeviceManager = new GraphicsDeviceManager(this);
            
        }

        protected override void Initialize()
        {
            IsMouseVisible = false;
            var sceneLoader = new SceneLoader(this, GameplayScreen.SceneFile);
            // Graphics device settings come from the gameplay scene file and are loaded before any
            // component is created.
            sceneLoader.LoadGraphicsDeviceSettings();
            
            mCamera = new CameraComponent(this);
            Services.AddService(typeof(ICamera), mCamera);
            Components.Add(mCamera);

            mKeyboardComponent = new KeyboardComponent(this);
            Services.AddService(typeof (KeyboardComponent), mKeyboardComponent);
            Components.Add(mKeyboardComponent);

            mMouseComponent = new MouseComponent(this);
            Services.AddService(typeof(MouseComponent), mMouseComponent);
            Components.Add(mMouseComponent);

            mGamePadComponent = new GamePadComponent(this, PlayerIndex.One);
            Services.AddService(typeof(GamePadComponent), mGamePadComponent);
            Components.Add(mGamePadComponent);

            // The screen manager and sound manager are added as components but not as services,
            // which is why UnloadContent removes only six services.
            mScreenManagerComponent = new ScreenManager(this);
            Components.Add(mScreenManagerComponent);

            mFtirSurfaceComponent = new FtirSurfaceComponent(this);
            // The loupe (touches boxed and labelled with position and size) is one of the three modes
            // in which Update keeps the gameplay screen, so the game starts with that screen shown.
            mFtirSurfaceComponent.DisplayMode = FtirSurfaceComponent.DisplayModes.ShowHitTestTracking;
            Services.AddService(typeof(FtirSurfaceComponent), mFtirSurfaceComponent);
            Components.Add(mFtirSurfaceComponent);

            mSoundManagerComponent = new SoundManagerComponent(this);
            Components.Add(mSoundManagerComponent);

            mUIManager = new UIManager(this);
            Services.AddService(typeof (UIManager), mUIManager);
            Components.Add(mUIManager);

            SpriteManager.Initialize(this);
            FontManager.Initialize(this);

            const string XGS = @"Content\Audio\SurfaceCommand.xgs";
            const string XWB = @"Content\Audio\Wave Bank.xwb";
            const string XSB = @"Content\Audio\Sound Bank.xsb";
            // The paths name the XACT global settings, wave bank and sound bank files, relative to
            // the working directory.
            SoundManager.Initialize(XGS, XWB, XSB);

            // Called last so that the framework initializes the components added above.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            // This one instance is kept in a field, and Update re-adds it whenever the display
            // mode allows.
            mGameplayScreen = new GameplayScreen();
            mScreenManagerComponent.AddScreen(mGameplayScreen);

            base.LoadContent();
        }

        protected override void UnloadContent()
        {
            Services.RemoveService(typeof(ICamera));
            Services.RemoveService(typeof(KeyboardComponent));
            Services.RemoveService(typeof(MouseComponent));
            Services.RemoveService(typeof(GamePadComponent));
            Services.RemoveService(typeof(FtirSurfaceComponent));
            Services.RemoveService(typeof(UIManager));

            Components.Remove(mCamera);
            Components.Remove(mKeyboardComponent);
            Components.Remove(mMouseComponent);
            Components.Remove(mGamePadComponent);
            Components.Remove(mFtirSurfaceComponent);
            Components.Remove(mSoundManagerComponent);
            Components.Remove(mScreenManagerComponent);
            Components.Remove(mUIManager);
            base.UnloadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            // True for any display mode other than the point squares, the loupe or the plain display
            // (ShowPointTracking, ShowHitTestTracking, Normal), that is, for the video modes.
            bool gameplayScreenShouldBeRemoved =
                (mFtirSurfaceComponent.DisplayMode != FtirSurfaceComponent.DisplayModes.ShowPointTracking
                 && mFtirSurfaceComponent.DisplayMode != FtirSurfaceComponent.DisplayModes.ShowHitTestTracking
                 && mFtirSurfaceComponent.DisplayMode != FtirSurfaceComponent.DisplayModes.Normal);
            if (gameplayScreenShouldBeRemoved == false)
            {
                // Checking first stops the same screen from being added twice; for example,
                // switching from another mode back to ShowHitTestTracking re-adds it once, and later frames find
                // it already present.
                bool gameplayScreenActive = mScreenManagerComponent.ContainsScreen(mGameplayScreen);
                if (!gameplayScreenActive)
                {
                    mScreenManagerComponent.AddScreen(mGameplayScreen);
                }
            }
            else
            {
                mScreenManagerComponent.RemoveScreen(mGameplayScreen);
            }
            
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clearing before base.Draw lets the components draw over a freshly cleared back
            // buffer.
            mGraphicsDeviceManager.GraphicsDevice.Clear(Color.CornflowerBlue);
            
            base.Draw(gameTime);
        }

        private GraphicsDeviceManager mGraphicsDeviceManager;
        private CameraComponent mCamera;
        private KeyboardComponent mKeyboardComponent;
        private MouseComponent mMouseComponent;
        private GamePadComponent mGamePadComponent;
        private FtirSurfaceComponent mFtirSurfaceComponent;
        private ScreenManager mScreenManagerComponent;
        private GameplayScreen mGameplayScreen;
        private UIManager mUIManager;
        private SoundManagerComponent mSoundManagerComponent;
    }
}
