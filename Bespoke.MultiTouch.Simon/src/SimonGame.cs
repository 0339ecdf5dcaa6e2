using System.Collections.Generic;
using Bespoke.Games.Framework;
using Bespoke.Games.Framework.Input;
using Bespoke.Games.Framework.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace Bespoke.MultiTouch.Simon
{
    /// <summary>
    /// Named sounds the game can play. The members run from zero upward in declaration order, so
    /// inserting one shifts the value of every member after it.
    /// </summary>
    public enum AvailableSounds
    {
        /// <summary>
        /// Explicit zero start, so Beep1 through Beep4 take the values 0 to 3 and can be picked by
        /// a zero-based index.
        /// </summary>
        Beep1=0,
        Beep2,
        Beep3,
        Beep4,
        Go,
        Lose,
        Reward,
        Win       
    }

    /// <summary>
    /// Sets up input, screen, UI and sound components, and adds or removes the gameplay screen each
    /// frame according to the touch-surface display mode.
    /// </summary>
    public class SimonGame : Game
    {
        /// <summary>
        /// Represents the graphics device manager.
        /// </summary>
        private GraphicsDeviceManager mGraphicsDeviceManager;

        /// <summary>
        /// Represents the keyboard manager.
        /// </summary>
        private KeyboardComponent mKeyboardComponent;

        /// <summary>
        /// Represents the mouse manager.
        /// </summary>
        private MouseComponent mMouseComponent;

        /// <summary>
        /// Represents the game pad manager.
        /// </summary>
        private GamePadComponent mGamePadComponent;

        /// <summary>
        /// Represents the multi-touch surface input device.
        /// </summary>
        private FtirSurfaceComponent mFtirSurfaceComponent;

        /// <summary>
        /// Represents the screen manager.
        /// </summary>
        private ScreenManager mScreenManagerComponent;

        /// <summary>
        /// The gameplay screen.
        /// </summary>
        private GameplayScreen mGameplayScreen;

        /// <summary>
        /// Represents the UI manager.
        /// </summary>
        private UIManager mUIManager;

        /// <summary>
        /// Represents the sound manager.
        /// </summary>
        private SoundManagerComponent mSoundManagerComponent;

        /// <summary>
        /// Constructor for SimonGame
        /// </summary>
        public SimonGame()
            : base()
        {
            // XNA expects the graphics device manager to be created in the constructor so that the
            // device exists before Initialize and LoadContent run.
            mGraphicsDeviceManager = new GraphicsDeviceManager(this);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            this.IsMouseVisible = false;

            // Sprite and sound helpers are set up before any component is created, in case
            // components use them while initializing.
            SpriteManager.Initialize(this);

            // Load sound bank
            SoundManager.Initialize(@"Content\Audio\Simon.xgs",
                                    @"Content\Audio\Wave Bank.xwb",
                                    @"Content\Audio\Sound Bank.xsb");

            // Load graphics device settings
            Bespoke.Games.Framework.SceneLoading.SceneLoader sceneLoader = new Bespoke.Games.Framework.SceneLoading.SceneLoader(
                this, GameplayScreen.SceneFile);
            // Graphics device settings come from the gameplay scene file, so they are applied
            // before the components are built.
            sceneLoader.LoadGraphicsDeviceSettings();         

            mKeyboardComponent = new KeyboardComponent(this);
            // Registered as a service so other parts can look the keyboard up by type. Adding the
            // same type twice would throw.
            this.Services.AddService(typeof(KeyboardComponent), mKeyboardComponent);
            this.Components.Add(mKeyboardComponent);

            mMouseComponent = new MouseComponent(this);
            this.Services.AddService(typeof(MouseComponent), mMouseComponent);
            this.Components.Add(mMouseComponent);

            mGamePadComponent = new GamePadComponent(this, PlayerIndex.One);
            this.Services.AddService(typeof(GamePadComponent), mGamePadComponent);
            this.Components.Add(mGamePadComponent);

            mScreenManagerComponent = new ScreenManager(this);
            this.Components.Add(mScreenManagerComponent);

            mUIManager = new UIManager(this);
            this.Services.AddService(typeof(UIManager), mUIManager);
            this.Components.Add(mUIManager);

            mSoundManagerComponent = new SoundManagerComponent(this);
            this.Components.Add(mSoundManagerComponent);

            mFtirSurfaceComponent = new FtirSurfaceComponent(this);
            // The surface starts in point-tracking mode, so Update keeps the gameplay screen
            // present from the first frame.
            mFtirSurfaceComponent.DisplayMode = FtirSurfaceComponent.DisplayModes.ShowPointTracking;
            this.Services.AddService(typeof(FtirSurfaceComponent), mFtirSurfaceComponent);
            this.Components.Add(mFtirSurfaceComponent);

            // base.Initialize initializes every component added above, so all components must be
            // added before this call.
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // LoadContent runs after Initialize, so the screen manager already exists here.
            mGameplayScreen = new GameplayScreen();
            mScreenManagerComponent.AddScreen(mGameplayScreen);

            base.LoadContent();
        }        

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
            // Each service removed here matches one registered in Initialize. The screen and sound
            // managers were never registered, so only their components are removed below.
            this.Services.RemoveService(typeof(KeyboardComponent));
            this.Services.RemoveService(typeof(MouseComponent));
            this.Services.RemoveService(typeof(GamePadComponent));
            this.Services.RemoveService(typeof(FtirSurfaceComponent));
            this.Services.RemoveService(typeof(UIManager));

            this.Components.Remove(mKeyboardComponent);
            this.Components.Remove(mMouseComponent);
            this.Components.Remove(mGamePadComponent);
            this.Components.Remove(mFtirSurfaceComponent);
            this.Components.Remove(mSoundManagerComponent);
            this.Components.Remove(mScreenManagerComponent);
            this.Components.Remove(mUIManager);
            base.UnloadContent();
        }

        /// <summary>
        /// Game logic.
        /// </summary>
        /// <param name="gameTime"></param>
        protected override void Update(GameTime gameTime)
        {
            // The variable is true only when the mode is none of Normal, ShowPointTracking or
            // ShowHitTestTracking, the modes that show no video over the game.
            bool gameplayScreenShouldBeRemoved = mFtirSurfaceComponent.DisplayMode != FtirSurfaceComponent.DisplayModes.Normal;
            gameplayScreenShouldBeRemoved = gameplayScreenShouldBeRemoved && mFtirSurfaceComponent.DisplayMode != FtirSurfaceComponent.DisplayModes.ShowPointTracking;
            gameplayScreenShouldBeRemoved = gameplayScreenShouldBeRemoved && mFtirSurfaceComponent.DisplayMode != FtirSurfaceComponent.DisplayModes.ShowHitTestTracking;

            // In Normal, ShowPointTracking or ShowHitTestTracking mode, the gameplay screen is added
            // back if it is missing. In any other mode (the video modes) it is removed.
            if (!gameplayScreenShouldBeRemoved)
            {
                // Add the game play screen to the screen manager component (should already exist)
                bool gameplayScreenActive = mScreenManagerComponent.ContainsScreen(mGameplayScreen);
                // The check avoids adding the same screen a second time on each frame.
                if (!gameplayScreenActive)
                {
                    mScreenManagerComponent.AddScreen(mGameplayScreen);
                }
            }
            else
            {
                // Remove gameplay screen from screen manager component.  Prevents contact events from firing
                mScreenManagerComponent.RemoveScreen(mGameplayScreen);
            }
           

            // Components, including the screen manager, update only after the screen list has been
            // adjusted for this frame.
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            mGraphicsDeviceManager.GraphicsDevice.Clear(Color.CornflowerBlue);

            base.Draw(gameTime);
        }
    }
}
