/*
 * Replaces the current screens with new ones in two phases. Load tells every screen to exit and
 * adds this screen. Once Draw has rendered a frame with this as the only screen, the next Update
 * removes it, adds the target screens and resets the game clock so the long frame is not caught
 * up. For a slow load, a background thread is started just before the screens are added. Roughly
 * every 33 ms it redraws a Loading animation and pumps any network session, until Update signals
 * it and joins it.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Bespoke.Games.Framework;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;

namespace Bespoke.MultiTouch.Simon
{
    /// <summary>
    /// The loading screen coordinates transitions between the menu system and the
    /// game itself. 
    /// </summary>
    internal class LoadingScreen : GameScreen
    {
        /// <summary>
        /// When true, a background thread animates during the load and Draw shows the loading text;
        /// when false, this screen draws nothing.
        /// </summary>
        private bool mLoadingIsSlow;
        /// <summary>
        /// Set by Draw and read by Update on the following frame.
        /// </summary>
        private bool otherScreensAreGone;

        private GameScreen[] mScreensToLoad;

        private Thread mBackgroundThread;
        /// <summary>
        /// Manual-reset event that starts unset; the worker waits on it with a timeout and exits
        /// once Update sets it.
        /// </summary>
        private EventWaitHandle mBackgroundThreadExit;

        private GraphicsDevice mGraphicsDevice;
        private NetworkSession mNetworkSession;
        private IMessageDisplay mMessageDisplay;

        /// <summary>
        /// GameTime of the Update that starts the worker; the synthesized times are offset from its
        /// totals.
        /// </summary>
        private GameTime mLoadStartTime;
        /// <summary>
        /// Accumulated drawing time that drives the dot count.
        /// </summary>
        private TimeSpan mLoadAnimationTimer;

        #region Constructor

        /// <summary>
        /// The constructor is private: loading screens should
        /// be activated via the static Load method instead.
        /// </summary>
        private LoadingScreen(ScreenManager screenManager, bool loadingIsSlow,
                              GameScreen[] screensToLoad)
        {
            mLoadingIsSlow = loadingIsSlow;
            mScreensToLoad = screensToLoad;

            TransitionOnTime = TimeSpan.FromSeconds(0.5);

            // The thread, event and services are set up only for slow loads, so mBackgroundThread
            // stays null otherwise and Update skips starting and joining it.
            if (mLoadingIsSlow)
            {
                mBackgroundThread = new Thread(BackgroundWorkerThread);
                mBackgroundThreadExit = new ManualResetEvent(false);

                // The graphics device is captured for the worker's drawing.
                mGraphicsDevice = screenManager.GraphicsDevice;

                // the network session can be accessed from a game component
                IServiceProvider services = screenManager.Game.Services;
                // Either service may be absent; the worker checks both for null.
                mNetworkSession = (NetworkSession)services.GetService(typeof(NetworkSession));
                mMessageDisplay = (IMessageDisplay)services.GetService(typeof(IMessageDisplay));

            }
        }

        #endregion

        #region Static Load Method

        /// <summary>
        /// Activates the loading screen.
        /// </summary>
        public static void Load(ScreenManager screenManager,
                                bool loadingIsSlow, params GameScreen[] screensToLoad)
        {
            // Tell all the current screens to transition off
            foreach (GameScreen screen in screenManager.Screens)
            {
                // Every screen is asked to exit; this screen waits until they are gone before
                // loading.
                screen.ExitScreen();
            }

            // Create and activate the loading screen.
            LoadingScreen loadingScreen = new LoadingScreen(screenManager,
                                                            loadingIsSlow,
                                                            screensToLoad);

            screenManager.AddScreen(loadingScreen);
        }

        #endregion

        #region Update

        /// <summary>
        /// Updates the loading screen.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // If all the previous screens have finished transitioning
            // off, it is time to actually perform the load.
            if (otherScreensAreGone)
            {
                if (mBackgroundThread != null)
                {
                    // Stores the current time so the worker's synthesized times continue from it.
                    mLoadStartTime = gameTime;
                    // The thread starts before the target screens are added, so it draws while
                    // they are being added.
                    mBackgroundThread.Start();
                }

                ScreenManager.RemoveScreen(this);

                // Null entries in the screen list are skipped.
                foreach (GameScreen screen in mScreensToLoad)
                {
                    if (screen != null)
                    {
                        ScreenManager.AddScreen(screen);
                    }
                }

                // Once the load has finished, we use ResetElapsedTime to tell
                // the  game's timing mechanism that we have just finished a very
                // long frame, and that it should not try to catch up.
                if (mBackgroundThread != null)
                {
                    // Setting the event ends the worker's wait loop. Join then blocks until its
                    // current frame finishes, so no background drawing overlaps the normal frames
                    // that follow.
                    mBackgroundThreadExit.Set();
                    mBackgroundThread.Join();
                }

                ScreenManager.Game.ResetElapsedTime();
            }
        }

        #endregion

        #region Draw

        /// <summary>
        /// Draws the loading screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // If we are the only active screen, that means all the previous screens
            // must have finished transitioning off. We check for this in the Draw
            // method, rather than in Update, because it isn't enough just for the
            // screens to be gone: in order for the transition to look good we must
            // have actually drawn a frame without them before we perform the load.
            if ((ScreenState == ScreenState.Active) &&
                (ScreenManager.Screens.Length == 1))
            {
                otherScreensAreGone = true;
            }

            if (mLoadingIsSlow)
            {
                SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
                SpriteFont font = ScreenManager.Font;

                const string message = "Loading";

                Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
                Vector2 viewportSize = new Vector2(viewport.Width, viewport.Height);
                Vector2 textSize = font.MeasureString(message);
                // Centres the text: on a 1024 x 768 viewport with text 120 x 30, it is drawn at
                // (452, 369).
                Vector2 textPosition = (viewportSize - textSize) / 2;

                // White text whose alpha follows the screen's transition.
                Color color = new Color((byte)255, (byte)255, (byte)255, TransitionAlpha);

                mLoadAnimationTimer += gameTime.ElapsedGameTime;
                // Adds five dots per second and wraps every ten: at 1.3 s, 6.5 truncates to 6
                // dots; at 2.0 s the count is back to 0.
                int dotsToShow = ((int)(mLoadAnimationTimer.TotalSeconds * 5.0)) % 10;
                string showMessage = message + new string('.', dotsToShow);

                // Immediate mode with non-premultiplied alpha blending, so the text fades with the
                // alpha of its colour.
                spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.NonPremultiplied);
                spriteBatch.DrawString(font, showMessage, textPosition, color);
                spriteBatch.End();
            }
        }

        #endregion

        #region Private Methods

        private void BackgroundWorkerThread()
        {
            // This game runs at 30 fps by default, so we want to 
            // try to draw the load animation at a similar rate.
            const int targetElapsedTimeInMs = 33;

            long lastTime = Stopwatch.GetTimestamp();
            // WaitOne returns false after each 33 ms timeout, so one frame is drawn per timeout;
            // it returns true once the exit event is set, and the loop ends.
            while (!mBackgroundThreadExit.WaitOne(targetElapsedTimeInMs, false))
            {
                // lastTime is updated by reference, so each frame measures the interval since the
                // previous one.
                GameTime gameTime = GetGameTime(ref lastTime);

                DrawLoadAnimation(gameTime);
                UpdateNetworkSession();
            }
        }

        /// <summary>
        /// This is called from the background thread, and returns a newly
        /// synthesized set of timing values that will let us draw the load
        /// animation on the whim of our background thread.
        /// </summary>
        private GameTime GetGameTime(ref long lastTime)
        {
            long currentTime = Stopwatch.GetTimestamp();
            long elapsedSystemTime = currentTime - lastTime;
            lastTime = currentTime;

            // Converts Stopwatch counts to TimeSpan ticks. At a frequency of 3,000,000 counts per
            // second, 100,000 counts become 100,000 * 10,000,000 / 3,000,000 = 333,333 ticks,
            // about 33 ms.
            TimeSpan elapsedRealTime = TimeSpan.FromTicks(elapsedSystemTime * TimeSpan.TicksPerSecond / Stopwatch.Frequency);

            // The game time advances by the measured interval.
            return new GameTime(mLoadStartTime.TotalGameTime + elapsedRealTime,
                                elapsedRealTime);
        }

        /// <summary>
        /// This is called from the background thread, and triggers a single frame
        /// to draw our loading animation. This method is the same as the one in the
        /// standard Game class, except that it draws the loading animation instead
        /// of normal whatever would normally be drawn.
        /// </summary>
        private void DrawLoadAnimation(GameTime gameTime)
        {
            // Make sure the graphics device was not disposed when we were exiting.
            if (mGraphicsDevice == null || mGraphicsDevice.IsDisposed)
                return;

            try
            {
                // Clears to black and calls this screen's own Draw, so only the loading text
                // appears in these frames.
                mGraphicsDevice.Clear(Color.Black);

                // Draw also advances mLoadAnimationTimer by the synthesized elapsed time, which
                // keeps the dots moving.
                Draw(gameTime);

                if (mMessageDisplay != null)
                {
                    mMessageDisplay.Update(gameTime);
                    mMessageDisplay.Draw(gameTime);
                }

                // Present is called here because these frames bypass the game's normal drawing.
                mGraphicsDevice.Present();
            }
            catch
            {
                // Any drawing failure drops the device reference, so every later frame returns
                // early at the check above.
                mGraphicsDevice = null;
            }
        }

        /// <summary>
        /// Pumps the underlying Xbox LIVE network session, without doing any other
        /// game logic. This is necessary to keep the network connection alive and
        /// processing the numerous messages involved in the process of joining a
        /// network session, while the main thread is busy loading resources.
        ///
        /// Normally this work is done by NetworkSessionComponent.Update.
        /// That component cannot be used while loading, because the regular
        /// GameScreen updating mechanism is busy doing its own work. If we tried to
        /// update two sets of screens at once, relations between them would quickly
        /// get confused, and the game would crash.
        ///
        /// To avoid this problem, we do only the minimum work necessary to keep
        /// the network layer ticking over. We do still run at a non-zero framerate
        /// during the load, so not only do we avoid being dropped from a
        /// multiplayer session, but in fact you can usually even manage to join one
        /// (assuming loading does not take too long).
        /// </summary>
        private void UpdateNetworkSession()
        {
            // Early out if there is no network session.
            if (mNetworkSession == null)
                return;

            // Early out if we have been disconnected, to prevent further errors.
            if (mNetworkSession.SessionState == NetworkSessionState.Ended)
                return;

            try
            {
                // A failed update drops the session, so later calls return at the null check.
                mNetworkSession.Update();
            }
            catch
            {
                mNetworkSession = null;
            }
        }

        #endregion
    }
}
