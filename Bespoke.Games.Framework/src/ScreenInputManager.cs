/*
 * The input the screens read: the keyboard and the first game pad, this frame and the previous
 * one, turned into the menu and pause actions. Escape or the pad's Start or Back pauses; the menus
 * move with Up and Down (arrows or D-pad), choose with Space, Enter or A, and cancel with Escape
 * or B/Back. ScreenManager updates it once per frame before the screens handle input.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Bespoke.Games.Framework
{
    /// <summary>
    /// Keyboard and game pad state with the actions the screens use.
    /// </summary>
    public class ScreenInputManager
    {
        #region Fields

        private KeyboardState mCurrentKeyboardState;
        private KeyboardState mLastKeyboardState;
        private GamePadState mCurrentGamePadState;
        private GamePadState mLastGamePadState;

        #endregion

        #region Properties

        /// <summary>
        /// Gets whether the player asked for the pause menu this frame.
        /// </summary>
        public bool PauseGame
        {
            get
            {
                return IsNewKeyPress(Keys.Escape) ||
                       IsNewButtonPress(Buttons.Back) ||
                       IsNewButtonPress(Buttons.Start);
            }
        }

        /// <summary>
        /// Gets whether the menu selection moves up.
        /// </summary>
        public bool MenuUp
        {
            get
            {
                return IsNewKeyPress(Keys.Up) ||
                       IsNewButtonPress(Buttons.DPadUp) ||
                       IsNewButtonPress(Buttons.LeftThumbstickUp);
            }
        }

        /// <summary>
        /// Gets whether the menu selection moves down.
        /// </summary>
        public bool MenuDown
        {
            get
            {
                return IsNewKeyPress(Keys.Down) ||
                       IsNewButtonPress(Buttons.DPadDown) ||
                       IsNewButtonPress(Buttons.LeftThumbstickDown);
            }
        }

        /// <summary>
        /// Gets whether the selected menu entry is chosen.
        /// </summary>
        public bool MenuSelect
        {
            get
            {
                return IsNewKeyPress(Keys.Space) ||
                       IsNewKeyPress(Keys.Enter) ||
                       IsNewButtonPress(Buttons.A) ||
                       IsNewButtonPress(Buttons.Start);
            }
        }

        /// <summary>
        /// Gets whether the menu is cancelled.
        /// </summary>
        public bool MenuCancel
        {
            get
            {
                return IsNewKeyPress(Keys.Escape) ||
                       IsNewButtonPress(Buttons.B) ||
                       IsNewButtonPress(Buttons.Back);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reads the keyboard and the first game pad.
        /// </summary>
        public void Update()
        {
            Update(Keyboard.GetState(), GamePad.GetState(PlayerIndex.One));
        }

        #endregion

        /// <summary>
        /// Gets whether the key went down this frame.
        /// </summary>
        private bool IsNewKeyPress(Keys key)
        {
            return mCurrentKeyboardState.IsKeyDown(key) && mLastKeyboardState.IsKeyUp(key);
        }

        /// <summary>
        /// Gets whether the game pad button went down this frame.
        /// </summary>
        private bool IsNewButtonPress(Buttons button)
        {
            return mCurrentGamePadState.IsButtonDown(button) && mLastGamePadState.IsButtonUp(button);
        }

        /// <summary>
        /// Advances one frame with the given states.
        /// </summary>
        internal void Update(KeyboardState keyboardState, GamePadState gamePadState)
        {
            mLastKeyboardState = mCurrentKeyboardState;
            mLastGamePadState = mCurrentGamePadState;
            mCurrentKeyboardState = keyboardState;
            mCurrentGamePadState = gamePadState;
        }
    }
}
