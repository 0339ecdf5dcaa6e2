/*
 * One layer of the screen stack (a menu, the gameplay, a message box). A screen transitions on
 * when added and off when it exits or another screen covers it; TransitionPosition runs from 1
 * (off) to 0 (fully on) over the transition times, and TransitionAlpha is its opacity. Only the
 * topmost active screen handles input. Initialize and LoadContent run when ScreenManager adds
 * the screen, UnloadContent when it removes it.
 */
using System;
using Microsoft.Xna.Framework;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Base class of the screens.
    /// </summary>
    public abstract class GameScreen
    {
        #region Fields

        private bool mIsPopup;
        private TimeSpan mTransitionOnTime;
        private TimeSpan mTransitionOffTime;
        private float mTransitionPosition;
        private ScreenState mScreenState;
        private bool mIsExiting;
        private bool mOtherScreenHasFocus;
        private ScreenManager mScreenManager;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets whether the screen is a popup, which leaves the screens beneath visible.
        /// </summary>
        public bool IsPopup
        {
            get { return mIsPopup; }
            protected set { mIsPopup = value; }
        }

        /// <summary>
        /// Gets or sets how long the screen takes to transition on.
        /// </summary>
        public TimeSpan TransitionOnTime
        {
            get { return mTransitionOnTime; }
            protected set { mTransitionOnTime = value; }
        }

        /// <summary>
        /// Gets or sets how long the screen takes to transition off.
        /// </summary>
        public TimeSpan TransitionOffTime
        {
            get { return mTransitionOffTime; }
            protected set { mTransitionOffTime = value; }
        }

        /// <summary>
        /// Gets the position of the transition, from 0 (fully on) to 1 (fully off).
        /// </summary>
        public float TransitionPosition
        {
            get { return mTransitionPosition; }
            protected set { mTransitionPosition = value; }
        }

        /// <summary>
        /// Gets the opacity of the screen from its transition: 255 fully on, 0 fully off.
        /// </summary>
        public byte TransitionAlpha
        {
            get { return (byte)(255 - mTransitionPosition * 255); }
        }

        /// <summary>
        /// Gets the transition state of the screen.
        /// </summary>
        public ScreenState ScreenState
        {
            get { return mScreenState; }
            protected set { mScreenState = value; }
        }

        /// <summary>
        /// Gets whether the screen is transitioning off to be removed.
        /// </summary>
        public bool IsExiting
        {
            get { return mIsExiting; }
            protected internal set { mIsExiting = value; }
        }

        /// <summary>
        /// Gets whether the screen is on (or coming on) and has the input focus.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return !mOtherScreenHasFocus &&
                       (mScreenState == ScreenState.TransitionOn || mScreenState == ScreenState.Active);
            }
        }

        /// <summary>
        /// Gets the screen manager the screen belongs to.
        /// </summary>
        public ScreenManager ScreenManager
        {
            get { return mScreenManager; }
            internal set { mScreenManager = value; }
        }

        #endregion

        /// <summary>
        /// Initializes a screen that starts transitioning on, fully off.
        /// </summary>
        protected GameScreen()
        {
            mTransitionOnTime = TimeSpan.Zero;
            mTransitionOffTime = TimeSpan.Zero;
            mTransitionPosition = 1.0f;
            mScreenState = ScreenState.TransitionOn;
        }

        #region Public Methods

        /// <summary>
        /// Called when the screen is added, before LoadContent.
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// Loads the screen's content.
        /// </summary>
        public virtual void LoadContent()
        {
        }

        /// <summary>
        /// Unloads the screen's content.
        /// </summary>
        public virtual void UnloadContent()
        {
        }

        /// <summary>
        /// Advances the transition. Runs whether or not the screen is active.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        /// <param name="otherScreenHasFocus">Whether a screen above has the input focus.</param>
        /// <param name="coveredByOtherScreen">Whether a non-popup screen lies above.</param>
        public virtual void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            mOtherScreenHasFocus = otherScreenHasFocus;

            if (mIsExiting)
            {
                mScreenState = ScreenState.TransitionOff;
                if (!UpdateTransition(gameTime, mTransitionOffTime, 1))
                {
                    mScreenManager.RemoveScreen(this);
                }
            }
            else if (coveredByOtherScreen)
            {
                mScreenState = UpdateTransition(gameTime, mTransitionOffTime, 1) ? ScreenState.TransitionOff : ScreenState.Hidden;
            }
            else
            {
                mScreenState = UpdateTransition(gameTime, mTransitionOnTime, -1) ? ScreenState.TransitionOn : ScreenState.Active;
            }
        }

        /// <summary>
        /// Handles input; only called for the topmost active screen.
        /// </summary>
        public virtual void HandleInput(ScreenInputManager inputManager)
        {
        }

        /// <summary>
        /// Draws the screen.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
        }

        /// <summary>
        /// Makes the screen transition off and then be removed; without an off transition it is
        /// removed at once.
        /// </summary>
        public void ExitScreen()
        {
            OnExit();
            if (mTransitionOffTime == TimeSpan.Zero)
            {
                mScreenManager.RemoveScreen(this);
            }
            else
            {
                mIsExiting = true;
            }
        }

        /// <summary>
        /// Called when the screen starts to exit.
        /// </summary>
        public virtual void OnExit()
        {
        }

        #endregion

        /// <summary>
        /// Moves the transition position towards on (-1) or off (+1); returns false once it is
        /// there.
        /// </summary>
        private bool UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float transitionDelta = (time == TimeSpan.Zero) ? 1.0f :
                (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds);

            mTransitionPosition += transitionDelta * direction;

            if ((direction < 0 && mTransitionPosition <= 0) || (direction > 0 && mTransitionPosition >= 1))
            {
                mTransitionPosition = MathHelper.Clamp(mTransitionPosition, 0, 1);
                return false;
            }
            return true;
        }
    }
}
